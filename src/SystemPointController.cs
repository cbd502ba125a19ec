/*
 * Shows a short floating notice that destroys itself. show sets the text, moves the notice up 50
 * units over 0.2 s, holds it for 0.5 s, then fades it over 0.2 s and destroys the object. The
 * object needs a RectTransform and a CanvasGroup, and each instance can only be shown once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class SystemPointController : MonoBehaviour
{
    public Text Text;
    // Use this for initialization
    void Awake()
    {

    }

    public void show(string text)
    {
        Text.text = text;

        Sequence sequence = DOTween.Sequence();
        RectTransform rect = transform as RectTransform;
        sequence.Append(rect.DOAnchorPosY(rect.anchoredPosition.y + 50, 0.2f));
        sequence.AppendInterval(0.5f);
        sequence.Append(transform.GetComponent<CanvasGroup>().DOFade(0, 0.2f).OnComplete(() => {
            Destroy(transform.gameObject);
        }));
    }
}
