/*
 * Reads and writes files, replacing any existing file when writing byte buffers and writing text
 * as UTF-8. ReadStringFromFile expects the file to hold Base64 text of GZip data and passes it
 * through UnZip, which decodes it, decompresses it and returns the UTF-8 string.
 */
using System.IO;
using System.Text;
using UnityEngine;
using ICSharpCode.SharpZipLib.GZip;
internal class FileTool
{
	/// <summary>
	/// 保存文件
	/// </summary>
	public static string SaveFile(string FileDic, string FileName, byte[] Buffer,int Length)
	{
		// The path is plain concatenation, so FileDic must end with a separator.
		string Path = FileDic + FileName;
		try
		{
			FileInfo _FileInfo = new FileInfo(Path);
			if (_FileInfo.Exists)
			{
				_FileInfo.Delete();
			}
			using (Stream _Stream = _FileInfo.Create())
			{
				_Stream.Write(Buffer, 0, Length);
			}
		}
		catch (System.Exception)
		{
			// Any failure, including a Length larger than Buffer, returns an empty string instead
			// of the path.
			return string.Empty;
		}
		return Path;
	}

	/// <summary>
	/// 将文本文件中的内容读入字符串
	/// </summary>
	public static string ReadStringFromFile(string filepath)
	{
		FileInfo _FileInfo = new FileInfo(filepath);
		if (!_FileInfo.Exists)//文件不存在
		{
			Debug.LogError("找不到文件,Path=" + filepath);
			// "NOFILE" marks a missing file, while a failed read returns an empty string.
			return "NOFILE";
		}
		string Contents = string.Empty;

		try
		{
			Contents = File.ReadAllText(filepath, Encoding.UTF8);
		}
		catch (System.Exception e)
		{
			Debug.LogError("文件异常," + e.ToString());
			return string.Empty;
		}
		//解压数据
		return UnZip(Contents);
	}

	/// <summary>
	/// 保存到文件,如果文件不存在，将自动创建
	/// </summary>
	public static void SaveStringToFile(string path, string contents)
	{
		try
		{
			// Contents are written as given, uncompressed, so ReadStringFromFile can read them
			// back only if they are already Base64 GZip text.
			File.WriteAllText(path, contents, Encoding.UTF8);
		}
		catch (System.Exception e)
		{
			Debug.LogError("文件异常," + e.ToString());
		}
	}


	/// <summary>
	/// 保存数据文件
	/// </summary>
	public static string SaveDataFile(string path,string name, byte[] Buffer,int Length)
	{
		Stream _Stream;
		string Path = path +"//" +name;
		FileInfo _FileInfo = new FileInfo(Path);
		if (!_FileInfo.Exists)
		{
			_Stream = _FileInfo.Create();
		}
		else
		{
			_FileInfo.Delete();
			FileInfo newFileInfo = new FileInfo(Path);
			_Stream = newFileInfo.Create();
		}
		// Unlike SaveFile, exceptions here reach the caller.
		using (_Stream)
		{
			_Stream.Write(Buffer, 0, Length);
		}
		return Path;
	}


	public static string UnZip(string value)
	{
		// 将字符串转换为Byte[]数组  
		byte[] bytes = System.Convert.FromBase64String(value);
		
		// 解压  
		GZipInputStream zis = new GZipInputStream(new MemoryStream(bytes));
		MemoryStream ms = new MemoryStream();

		int len = 0;
		byte[] buffer = new byte[4096];
		while ((len = zis.Read(buffer, 0, buffer.Length)) != 0)
		{
			ms.Write(buffer, 0, len);
		}
		byte[] decompressed = ms.ToArray();
		string result = Encoding.UTF8.GetString(decompressed);
		return result;
	}
}
