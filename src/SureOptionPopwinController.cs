/*
 * One-button notice. OpenView replaces the message, stores an optional callback and fades in. The
 * confirm button runs the callback, then fades out and deactivates the popup.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SureOptionPopwinController : MonoBehaviour
{
    public Text Content;
    private Action OnConfirm;

    private void Awake()
    {
        this.gameObject.SetActive(false);
        this.transform.GetComponent<CanvasGroup>().alpha = 0;
    }


    public void OpenView(string content)
    {
        OpenView(content, null);
    }

    public void OpenView(string content, Action onconfirm)
    {
        this.transform.gameObject.SetActive(true);
        this.OnConfirm = null;
        // Replaces the text on each call, unlike the log popup, which appends.
        Content.text = content;
        this.OnConfirm = onconfirm;
        this.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
    }

    public void OnConfirmClick()
    {
        if (this.OnConfirm != null)
            OnConfirm();

        // The callback runs before the 0.3 second fade-out that ends with deactivation.
        this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
        {
            this.transform.gameObject.SetActive(false);
        });
    }
}
