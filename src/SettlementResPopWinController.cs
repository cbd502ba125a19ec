/*
 * Short floating notice of gained resources. OpenView skips a settlement whose gold, faith and
 * food are all zero. Otherwise it shows a row for each non-zero amount, resets the panel position,
 * slides it up while it fades in, and calls CloseView when the slide ends. CloseView hides the
 * rows and the panel. Tween1 and Tween2 hold the running animations so the next OpenView can
 * finish them first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 资源显示提示
/// </summary>
public class SettlementResPopWinController : MonoBehaviour {
    public Text TextGold;
    public Text TextFoot;
    public Text TextFaith;


    public Transform TrfResGold;
    public Transform TrfResFoot;
    public Transform TrfResFaith;


    /// <summary>
    /// Tween1 is the upward slide, whose completion closes the view. Tween2 is the fade-in.
    /// </summary>
    public DG.Tweening.Tween Tween1;
    public DG.Tweening.Tween Tween2;

    public RectTransform RectRoot;
    public CanvasGroup CGRoot;


    private void Awake() {
        this.gameObject.SetActive(false);

        TrfResGold.gameObject.SetActive(false);
        TrfResFoot.gameObject.SetActive(false);
        TrfResFaith.gameObject.SetActive(false);
    }

    public void OpenView(Settlement settlement) {
        // Nothing is shown when all three amounts are zero, and any notice already on screen is
        // left running.
        if (settlement.gold == 0 && settlement.faith == 0 && settlement.food == 0) {
            return;
        }

        if (Tween1 != null) {
            // Completing the previous slide runs its OnComplete, which calls CloseView. That hides
            // the old rows before this call turns on its own rows, so stale amounts do not stay
            // visible.
            Tween1.Complete();
        }

        if (Tween2 != null) {
            Tween2.Complete();
        }

        // Each row is turned on only for a non-zero amount, so a settlement with only gold shows
        // just the gold row.
        if (settlement.gold != 0) {
            TrfResGold.gameObject.SetActive(true);
            TextGold.text = settlement.gold.ToString();

        }
        if (settlement.food != 0) {
            TrfResFoot.gameObject.SetActive(true);
            TextFoot.text = settlement.food.ToString();
              
        }
        if (settlement.faith != 0) {
            TrfResFaith.gameObject.SetActive(true);
            TextFaith.text = settlement.faith.ToString();
              
        }


        this.gameObject.SetActive(true);
        CGRoot.alpha = 0;
        // Reset before each slide so every notice starts from the same spot.
        RectRoot.localPosition = new Vector3(19, 75, 0);
        Sequence mySequence = DOTween.Sequence();
  
        // Moves the anchored Y to 180 over 2 seconds, then closes. The 0.3 second fade-in runs
        // alongside.
        Tween1 = RectRoot.DOAnchorPosY(180, 2).OnComplete(()=>CloseView());
        Tween2 = CGRoot.DOFade(1, 0.3f);
    }

    public void CloseView() {
        TrfResGold.gameObject.SetActive(false);
        TrfResFoot.gameObject.SetActive(false);
        TrfResFaith.gameObject.SetActive(false);

        this.gameObject.SetActive(false);
    }
}
