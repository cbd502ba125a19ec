/*
 * Keeps local resource files in step with a list held on a server, using one coroutine that moves
 * through fixed stages. Inst must run first: it sets the persistent data folder, the MonoBehaviour
 * that hosts coroutines and the downloader component. StartUpdate then stores the list URL and
 * callbacks and starts DoUpdateRun. That coroutine reads the saved list, fetches the server list
 * and writes it over the saved one, hashes the files on disk to decide what to fetch, downloads
 * those files one at a time, reports progress and finally calls the end callback. UpdateStep holds
 * the current stage, and the coroutine waits on it while the list download is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// 更新进度回调 progress 0-1
/// </summary>
public delegate void LoadCallBackAction(float progress);

/// <summary>
/// 资源更热新工具
/// </summary>
internal class Solsavik_ResUpdater
{
    //下载器的父节点
    private Transform DownLoader;

    //更新回调
    private Action endupdater;

    //更新进度 回调
    private LoadCallBackAction updataProgress;

    private Dictionary<string, GameResInfo> LocalResInfoDic;

    private Dictionary<string, GameResInfo> ServerResInfotDic;

    public Solsavik_Downloader mDownloader;

    private float MainResProgressElu, MainResProgress;

    private static Solsavik_ResUpdater _instance;

    private string m_Path = string.Empty;

    private string resfilelisturl;

    private string LocalResInfoFileName = "ResInfo";

    private string ServerResinfoTxt;

    private WWW m_TempWWW;

    private MonoBehaviour NetHolder;

    /// <summary>
    /// 下载列表
    /// </summary>
    private List<GameResInfo> DownLoadList = new List<GameResInfo>();

    /// <summary>
    /// 步骤 -1 免输入 0检查更新 1 读取文件 2 读取服务器文件 3 下载并比较 4下载进度 5下载完成
    /// </summary>
    private int UpdateStep = -1;

    /// <summary>
    /// Creates the shared instance on the first call; later calls return the same object, so these
    /// fields persist from one update to the next.
    /// </summary>
    public static Solsavik_ResUpdater Instance()
    {
        if (_instance == null)
        {
            _instance = new Solsavik_ResUpdater();
        }
        return _instance;
    }

    public void Inst(Transform downloader, MonoBehaviour mb)
    {
        m_Path = Application.persistentDataPath + "/";
        NetHolder = mb;
        MountDownloader(downloader);
    }

    /// <summary>
    /// 挂载下载器
    /// </summary>
    /// <param name="downloader">The down loader.</param>
    private Solsavik_Downloader MountDownloader(Transform downloader)
    {
        // Returns the downloader that is already mounted, so the component is added to a
        // GameObject at most once. A null transform leaves mDownloader null.
        if (mDownloader != null)
        {
            return mDownloader;
        }
        if (downloader != null)
        {
            mDownloader = downloader.gameObject.AddComponent<Solsavik_Downloader>();
            return mDownloader;
        }
        return null;
    }

    public void StartUpdate(string downlisturl,LoadCallBackAction updataProgress,Action endfunc)
    {
        UpdateStep = 0;
        resfilelisturl = downlisturl;
        endupdater = endfunc;
        this.updataProgress = updataProgress;
        NetHolder.StartCoroutine(DoUpdateRun());
    }

    private IEnumerator DoUpdateRun()
    {
        //第一步 读取本地的资源版本[有则读，无则初始化]
        UpdateStep = 1;
        ReadLocalResInfo();
        yield return 0;
        //第二步 从服务器下载资源对比版本文件
        UpdateStep = 2;
        mDownloader.DownloadFile(resfilelisturl, (www) => {
            // A failed request leaves ServerResinfoTxt null. Setting UpdateStep to 3 in either
            // case is what releases the wait below.
            ServerResinfoTxt = www.error == null ? www.text : null;
            UpdateStep = 3;
        });
        //等待第二步 执行下载操作
        yield return new WaitUntil(() => UpdateStep == 3);
        if (ServerResinfoTxt != null)
            FileTool.SaveStringToFile(m_Path + LocalResInfoFileName, ServerResinfoTxt);
        // With no server text the dictionary is empty, so nothing is queued and the saved list is
        // left untouched.
        ServerResInfotDic = ReadResInfoStr(ServerResinfoTxt ?? string.Empty);
        yield return 0;
        //第三步 比较得出文件差异，形成下载列表
        CheckDownLoadList();
        yield return 0;
        //第四步开始下载
        UpdateStep = 4;
        //主进度条步幅
        MainResProgressElu = 1.0f / DownLoadList.Count;
        for (var i = 0; i < DownLoadList.Count; i++)
        {
            WWW www = new WWW(DownLoadList[i].Url);
            m_TempWWW = www;
            yield return www;

            // A failed file is only logged and still advances progress. On a later run it is
            // queued again, because its missing file yields an empty hash that does not match.
            if (www.error != null)
            {
                Debug.LogError(www.error + " 文件名:" + DownLoadList[i].Name);
            }
            else if (www.isDone)
            {
                FileTool.SaveFile(m_Path, DownLoadList[i].Name, www.bytes, www.bytes.Length);
            }
            //更新进度条回调
            MainResProgress = MainResProgressElu * (i + 1);
            updataProgress(MainResProgress);
        }
        Debug.Log("数据下载完成！");
        yield return new WaitForSeconds(0.5f);
        //第七步 全部完成
        UpdateStep = 5;
        if (endupdater != null)
        {
            endupdater();
        }
    }

    /// <summary>
    /// 解析服务器下载的资源更新文件
    /// </summary>
    private Dictionary<string, GameResInfo> ReadResInfoStr(string infostr)
    {
        Dictionary<string, GameResInfo> tempGameResInfo = new Dictionary<string, GameResInfo>();

        // Spaces and line breaks are removed everywhere, so '#' alone separates records and ','
        // separates fields, and no field can keep a space.
        infostr = infostr.Replace(" ", string.Empty);
        infostr = infostr.Replace("\r", string.Empty);
        infostr = infostr.Replace("\n", string.Empty);

        string[] Rows = infostr.Split('#');

        for (int i = 0; i < Rows.Length; i++)
        {
            if (!Rows[i].Equals(string.Empty))
            {
                string[] row_strs = Rows[i].Split(',');
                GameResInfo tempResInfo = new GameResInfo();
                // Fields are read by position: name, URL, MD5, type. A record with fewer than four
                // fields, or a name already added, makes this method throw; ReadLocalResInfo
                // catches that by deleting the file and starting empty.
                tempResInfo.Name = row_strs[0];
                tempResInfo.Url = row_strs[1];
                tempResInfo.Md5 = row_strs[2];
                tempResInfo.type = row_strs[3];
                tempGameResInfo.Add(tempResInfo.Name, tempResInfo);
            }
        }
        return tempGameResInfo;
    }

    /// <summary>
    /// 读取本地资源配置文件
    /// </summary>
    private void ReadLocalResInfo()
    {
        FileInfo LocalResInfoFile = new FileInfo(m_Path + LocalResInfoFileName);
        if (LocalResInfoFile.Exists)
        {
            try
            {
                string resInfoText = System.IO.File.ReadAllText(m_Path + LocalResInfoFileName, System.Text.Encoding.UTF8);
                LocalResInfoDic = ReadResInfoStr(resInfoText);
            }
            catch (Exception)
            {
                Debug.LogError("文件异常," + m_Path + LocalResInfoFileName);
                LocalResInfoFile.Delete();
                LocalResInfoDic = new Dictionary<string, GameResInfo>();
            }
        }
        else
        {
            LocalResInfoDic = new Dictionary<string, GameResInfo>();
        }
    }

    /// <summary>
    /// 检查下载列表
    /// </summary>
    private void CheckDownLoadList()
    {
        DownLoadList.Clear();
        foreach (var key in ServerResInfotDic.Keys)
        {
            if (!IsInsideResPath(ServerResInfotDic[key].Name))
            {
                Debug.LogError("文件名无效:" + ServerResInfotDic[key].Name);
                continue;
            }
            // Only whether the key is in the saved list matters here. The stored hash is replaced
            // by a fresh, uppercased hash of the file on disk and compared ordinally with the
            // server value, so the server list must use uppercase hex or the file is downloaded
            // again.
            if (LocalResInfoDic.ContainsKey(key))
            {
                LocalResInfoDic[key].Md5 = GetMD5Hash(m_Path + ServerResInfotDic[key].Name).ToUpper();
                Debug.Log(LocalResInfoDic[key].Md5);
                Debug.Log(ServerResInfotDic[key].Md5);
                if (LocalResInfoDic[key].Md5.Equals(ServerResInfotDic[key].Md5))
                {
                    FileInfo localFile = new FileInfo(m_Path + ServerResInfotDic[key].Name);
                    if (localFile.Exists)
                    {
                        continue;
                    }
                }
            }
            DownLoadList.Add(ServerResInfotDic[key]);
        }
    }

    /// <summary>
    /// 判断文件名是否位于资源目录内
    /// </summary>
    private bool IsInsideResPath(string name)
    {
        try
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(m_Path) ? "." : m_Path);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, name));
            // Example: with base /data/, the name ../x resolves to /x, which does not start with
            // the base and is rejected. A rooted name outside the folder is rejected too, because
            // Path.Combine keeps a rooted second path.
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// 获取MD5
    /// </summary>
    /// <param name="fileName">File name.</param>
    public static string GetMD5Hash(string fileName)
    {
        try
        {
            FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // Produces 32 lowercase hex characters. A missing or unreadable file yields an
                // empty string, which will not match a non-empty server hash.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
