/*
 * A log popup whose text grows with each OpenView: every call appends a new line to Content,
 * stores an optional callback and fades the popup in. The confirm button runs the callback and
 * fades the popup out, keeping the accumulated text.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LogPopwinController : MonoBehaviour
{
    public Text Content;
    private Action OnConfirm;

    private void Awake()
    {
        this.gameObject.SetActive(false);
        this.transform.GetComponent<CanvasGroup>().alpha = 0;
    }


    /// <summary>
    /// 就是和输出日志一样在聊天窗口自上而下添加
    /// </summary>
    /// <param name="content"></param>
    public void OpenView(string content)
    {
        OpenView(content, null);
    }

    public void OpenView(string content, Action onconfirm)
    {
        this.transform.gameObject.SetActive(true);
        this.OnConfirm = null;
        // Appends rather than replaces, so the text starts with a line break and nothing in this
        // class clears it.
        Content.text += "\r\n" + content;//每次都是增加
        this.OnConfirm = onconfirm;
        this.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
    }

    public void OnConfirmClick()
    {
        if (this.OnConfirm != null)
            OnConfirm();

        // The callback runs first, then the popup fades over 0.3 seconds and is deactivated.
        this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
        {
            this.transform.gameObject.SetActive(false);
        });
    }
}
