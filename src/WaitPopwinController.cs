/*
 * Waiting overlay that fades in on OpenView and fades out on CloseView. OnEnable resets a timer
 * that Update advances each frame, and once 10 seconds pass Update calls CloseView itself. Update
 * runs only while the object is active.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WaitPopwinController : MonoBehaviour
{
    private float timer = 0;

    private void Awake()
    {
        this.gameObject.SetActive(false);
        this.transform.GetComponent<CanvasGroup>().alpha = 0;
    }

    Tween myTween;

    private void OnEnable()
    {
        // Runs each time the object is activated, so every OpenView after a full close starts a
        // fresh 10 seconds.
        timer = 0;
    }

    public void OpenView()
    {
        this.transform.gameObject.SetActive(true);
        // Kills a running fade-out, whose OnComplete would otherwise deactivate the overlay right
        // after it reopens.
        this.transform.GetComponent<CanvasGroup>().DOKill();
        myTween=this.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
    }

    public void CloseView()
    {
        myTween=this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
        {
            this.transform.gameObject.SetActive(false);
        });
    }

    private void Update()
    {
        timer += Time.deltaTime;
        // After 10 seconds CloseView is called on each frame until the fade completes and
        // deactivates the object, which stops Update.
        if (timer >= 10)
        {
            CloseView();
        }
    }

}
