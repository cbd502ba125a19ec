/*
 * Provides DES encryption to an uppercase hex string, SHA-1 as lowercase hex, and three MD5
 * variants returning 16 or 32 hex characters or Base64. strEncryptDES takes its key from the first
 * eight characters of the key string, uses the static keyIV as the initialization vector, and
 * hands the ciphertext to byteToHexStr. The hash methods share no state and each creates its own
 * hash object per call.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

/*********************************************************
功能：DES加密算法及哈希工具
**********************************************************/

internal static class DES
{
    //定义一个字节数组,作为密钥
    static byte[] keyIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, };//这个字节数组的数必须与key的长度一致。

    /// <summary>
    /// 加密
    /// </summary>
    /// <param name="encryptString">要加密的内容</param>
    /// <param name="encryptKey">加密的密钥</param>
    /// <returns></returns>
    public static string strEncryptDES(string encryptString, string encryptKey)
    {
        try
        {
            // DES needs a key of exactly 8 bytes. A key string shorter than 8 characters makes
            // Substring throw, and non-ASCII characters can push the UTF-8 bytes past 8, which
            // makes CreateEncryptor throw. Both failures land in the catch below.
            byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
            byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
            using (DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider())
            using (MemoryStream mStream = new MemoryStream())
            using (CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, keyIV), CryptoStreamMode.Write))
            {
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock pads and writes the last block, so it must run before
                // mStream.ToArray. With the default PKCS7 padding, the 3-byte input "abc" becomes
                // one 8-byte block, which is 16 hex characters.
                cStream.FlushFinalBlock();
                return byteToHexStr(mStream.ToArray());
            }
        }
        catch
        {
            // Any failure returns the input text unchanged instead of throwing.
            return encryptString;
        }
    }

    /// <summary>
    /// 字符串转16进制字节数组
    /// </summary>
    /// <param name="hexString"></param>
    /// <returns></returns>
    private static byte[] strToToHexByte(string hexString)
    {
        // Spaces are dropped first, so "0A 1F" and "0A1F" both parse to {0x0A, 0x1F}.
        hexString = hexString.Replace(" ", "");
        if ((hexString.Length % 2) != 0)
        {
            hexString += " ";
        }
        byte[] returnBytes = new byte[hexString.Length / 2];
        for (int i = 0; i < returnBytes.Length; i++)
        {
            returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
        }
        return returnBytes;
    }
    /// <summary>
    /// 字节数组转16进制字符串
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static string byteToHexStr(byte[] bytes)
    {
        string returnStr = "";
        if (bytes != null)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                // X2 gives two uppercase digits per byte; a null array yields an empty string.
                returnStr += bytes[i].ToString("X2");
            }
        }
        return returnStr;
    }




	/// <summary>
	///  SHA1 函数
	/// </summary>
	/// <param name="str">原始字符串</param>
	/// <returns>SHA1结果(小写十六进制字符串)</returns>
	public static string Sha1(this string str)
	{
		byte[] SHA1Data = Encoding.UTF8.GetBytes(str);
		byte[] retVal = SHA1.Create().ComputeHash(SHA1Data);
		StringBuilder sb = new StringBuilder();
		foreach (byte t in retVal)
		{
			sb.Append(t.ToString("X2"));
		}
		// The 20-byte SHA-1 digest becomes 40 hex characters, lowered here, unlike the uppercase
		// MD5 helpers.
		return sb.ToString().ToLower();
	}

	/// <summary>  
	/// MD5 16位加密,加密后只有16位  
	/// </summary>  
	/// <param name="password"></param>  
	/// <returns></returns>  
	public static string MD5Encrypt16(string password)
	{
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		// Takes bytes 4 to 11 of the 16-byte digest as dash-separated uppercase hex. Once the
		// dashes are removed this is 16 characters, and for ASCII text it equals characters 8 to
		// 23 of MD5Encrypt32's result.
		string hex = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(password)), 4, 8);
		hex = hex.Replace("-", "");
		return hex;
	}

	/// <summary>
	/// MD5 32位加密
	/// </summary>
	/// <param name="password"></param>
	/// <returns></returns>
	public static string MD5Encrypt32(string password)
	{
		string hex = "";
		MD5 md5 = MD5.Create(); //实例化一个md5对像
		// 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
		byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
		// "X2" pads each byte to two digits, so 0x0A gives "0A" and the result is 32 characters.
		for (int i = 0; i < s.Length; i++)
		{
			// 将得到的字节使用十六进制类型格式，格式后的字符是大写字符 
			hex = hex + s[i].ToString("X2");

		}
		return hex;
	}

	/// <summary>  
	/// MD5 64位加密  
	/// </summary>  
	/// <param name="password"></param>  
	/// <returns></returns>  
	public static string MD5Encrypt64(string password)
	{
		MD5 md5 = MD5.Create(); //实例化一个md5对像  
		// 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择  
		byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
		// The 16-byte digest encodes to 24 Base64 characters, the last two always "==".
		return Convert.ToBase64String(s);
	}


}
