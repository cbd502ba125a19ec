/*
 * A confirm/cancel prompt. OpenView sets the message, stores both callbacks and fades the prompt
 * in. Each button plays the "Menu" sound, runs its own callback if one was given, then fades the
 * prompt out and deactivates it. Each OpenView replaces both callbacks.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GeneralOptionPopwinController : MonoBehaviour
{
    public Text Content;
    private Action OnConfirm;
    private Action OnCancel;

    private void Awake()
    {
        this.gameObject.SetActive(false);
        // The prompt starts inactive and transparent, so OpenView's fade-in starts from 0.
        this.transform.GetComponent<CanvasGroup>().alpha = 0;
    }

    public void OpenView(string content, Action onconfirm,Action oncancel)
    {
        this.transform.gameObject.SetActive(true);
        // The confirm callback is overwritten on the next line anyway. A null callback makes the
        // matching button only close the prompt.
        this.OnConfirm = null;
        Content.text = content;
        this.OnConfirm = onconfirm;
        this.OnCancel = oncancel;
        this.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
    }

    public void OnConfirmClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        if (this.OnConfirm != null)
            OnConfirm();

        // The callback runs before the fade starts, so it sees the prompt still active.
        this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
        {
            this.transform.gameObject.SetActive(false);
        });
    }

    public void OnCancelClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        if (this.OnCancel != null)
            OnCancel();

        this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
        {
            this.transform.gameObject.SetActive(false);
        });
    }
}
