/*
 * Starts a coroutine that downloads a URL with WWW and, once finished, passes the WWW object to
 * the caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Security.Cryptography;
using System.Collections;

/// <summary>
/// 资源管理-下载服务器的东西
/// </summary>

public class Solsavik_Downloader : MonoBehaviour
{
    public delegate void WWWDone(WWW www);
    public void DownloadFile(string URL,WWWDone tAfterDone)
    {
        StartCoroutine(DownloadFileFromNet(URL,tAfterDone));
    }
    IEnumerator DownloadFileFromNet(string URL,WWWDone tAfterDone)
    {
        Debug.Log(URL);
        WWW m_File = new WWW(URL);
        yield return m_File;
        if (m_File.error!=null)
        {
            Debug.LogError(m_File.error);
        }
        if (m_File.isDone && tAfterDone!=null)
        {
            tAfterDone(m_File);
        }
    }

}
