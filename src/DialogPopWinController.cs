/*
 * Plays a DialogGroup one entry per step, and closes when the entries run out or Skip is pressed.
 * Awake hides the window and wires both buttons. OpenView resets the index, click time and
 * callback, fades the window in and shows the first entry straight away. Each OnActionButtonClick
 * call draws the background, the left and right portraits, the speaker's name box and the message
 * for dialogIndex, then advances the index. Both ways out go through closed, which hands off to
 * OnConfirm and fades the window out.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogPopWinController : MonoBehaviour
{
    public Image CharNameBoxL;
    public Image CharImageL;
    public Text CharNameL;

    public Image CharNameBoxR;
    public Image CharImageR;
    public Text CharNameR;


    public Image BgDialog;
    public Text TextDialog;

    public Button SkipButton;//跳过
    public Button ActionButton;//下一步,


    /// <summary>
    /// Set by OpenView and read on every step; dialogIndex points at the next entry to show, not
    /// the one on screen.
    /// </summary>
    private DialogGroup dialogGroup;
    private int dialogIndex = 0;

    private Action OnConfirm;

    /// <summary>
    /// Timestamp from DateUtils.GetTimeStamp of the last accepted step. OpenView resets it to 0 so
    /// the step it triggers itself passes the debounce.
    /// </summary>
    private long lastClickTime = 0;


    private void Awake()
    {
        //动画
        this.gameObject.SetActive(false);
        // The window starts inactive and fully transparent, so OpenView's fade always starts from
        // 0.
        this.transform.GetComponent<CanvasGroup>().alpha = 0;


        this.ActionButton.onClick.AddListener(OnActionButtonClick);
        // Skip jumps straight to closed without walking the remaining entries.
        this.SkipButton.onClick.AddListener(closed);
    }

    public void OpenView(DialogGroup dialogGroup,Action onconfirm)
    {
        // A null group leaves the window closed and keeps the previous group and callback.
        if (dialogGroup == null)
            return;
        this.dialogGroup = dialogGroup;
        this.OnConfirm = null;
        if (onconfirm != null)
            this.OnConfirm = onconfirm;

        dialogIndex = 0;
        lastClickTime = 0;

        this.transform.gameObject.SetActive(true);
        // Kills a fade-out still running from closed, so its OnComplete cannot deactivate the
        // window after it has been reopened.
        this.transform.GetComponent<CanvasGroup>().DOKill();
        this.transform.GetComponent<CanvasGroup>().DOFade(1, 0.1f);

        // Shows entry 0 at once, so the player never sees an empty window.
        OnActionButtonClick();
    }

    /// <summary>
    /// 下一步
    /// </summary>
	public void OnActionButtonClick()
	{
        long current = DateUtils.GetTimeStamp();
        long dif = current - lastClickTime;
        // Drops a second step that comes less than 200 timestamp units after the last accepted
        // one, so a double tap cannot skip a line. A zero or negative difference is not dropped.
        if (dif > 0 && dif < 200)
            return;
        lastClickTime = current;
        //------------

        if (dialogGroup.dialogList.Count > dialogIndex)
        {
            Dialog d = dialogGroup.dialogList[dialogIndex];

            //--隐藏对话框
            this.CharNameBoxL.enabled = false;
            this.CharNameL.enabled = false;
            this.CharNameBoxR.enabled = false;
            this.CharNameR.enabled = false;

            //----背景图
            if ( d.bgid.Length>0 )
            {
                this.BgDialog.sprite = ResourcesManager.Instance.getSprite(SpriteType.DialogBg, d.bgid);
                this.BgDialog.SetNativeSize();
                this.BgDialog.enabled = true;
            }
            else
            {
                this.BgDialog.enabled = false;
            }

            //--左侧角色图
            if (d.lchar != string.Empty)
            {
                this.CharImageL.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, d.lchar);
                this.CharImageL.SetNativeSize();
                this.CharImageL.enabled = true;
            }
            else
            {
                this.CharImageL.enabled = false;
            }

            if (d.lcharn != string.Empty)
            {
                // The name "P" is replaced by the player's own name. For example, lcharn "P" with
                // talker "L" shows the player's name in the left box.
                this.CharNameL.text = d.lcharn=="P" ?PlayerData.Instance.UserResources.name : d.lcharn;
                if (d.talker == "L")
                {
                    this.CharNameBoxL.enabled = true;
                    this.CharNameL.enabled = true;

                    this.CharNameBoxR.enabled = false;
                    this.CharNameR.enabled = false;
                }
                   
            }



            //---右侧角色图
            if (d.rchar != string.Empty)
            {
                this.CharImageR.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, d.rchar);
                this.CharImageR.SetNativeSize();
                this.CharImageR.enabled = true;
            }
            else
            {
                this.CharImageR.enabled = false;
            }

            //右侧角色名
            if (d.rcharn != string.Empty)
            {
                this.CharNameR.text = d.rcharn == "P" ? PlayerData.Instance.UserResources.name : d.rcharn;

                if (d.talker == "R")
                {
                    this.CharNameBoxR.enabled = true;
                    this.CharNameR.enabled = true;
                    this.CharNameBoxL.enabled = false;
                    this.CharNameL.enabled = false;
                }
                
            }






            this.TextDialog.text = d.message;


            // Advanced after drawing, so with 3 entries the fourth step finds Count equal to
            // dialogIndex and closes.
            dialogIndex++;
        }
        else
        {
            closed();
        }

    }


    /// <summary>
    /// Skip also goes through here, so OnConfirm runs whether the dialogue was skipped or read to
    /// the end, once. The callback runs before the fade-out begins.
    /// </summary>
    private void closed()
    {
        Action onConfirm = this.OnConfirm;
        this.OnConfirm = null;
        if (onConfirm != null)
            onConfirm();

        // The window is deactivated only after the 0.3 second fade-out finishes.
        this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
        {
            this.transform.gameObject.SetActive(false);
        });
    }












    private void Start()
    {

    }

    private void Update()
    {

    }

}
