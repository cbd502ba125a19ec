/*
 * Post-battle reward popup that reveals one reward per click. First come the resource totals, then
 * each equipment item in turn, then each card, and a further click runs OnConfirm and fades out.
 * OpenView resets the two cursors and the click time, rewires the action button and shows the
 * first step at once. Each step plays its own sound and shows only its own panel.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettlementPopwinController : MonoBehaviour
{

    public Button ActionButton;

    [Header("资源")]
    public GameObject ResourcesObject;
    public Text TextGold;
    public Text TextFaith;
    public Text TextFood;

    [Header("道具")]
    public GameObject EquipmentObject;
    public Image EquipmentImage;
    public Text EquipmentName;
    public Text EquipmentCount;

    [Header("角色")]
    public GameObject CharObject;
    public Image CharImage;
    public Image NewImage;
    public Text TextSkinname;
    public Text TextName;
    public Text TextDescription;



    private Settlement settlement;

    /// <summary>
    /// Reset in OpenView but not read anywhere in this class.
    /// </summary>
    private bool Resources;

    /// <summary>
    /// EquipmentIndex and CharIndex point at the next equipment and card to show.
    /// </summary>
    private int EquipmentIndex;
    private int CharIndex;
    

    private Action OnConfirm;

    /// <summary>
    /// Timestamp of the last accepted click, reset in OpenView so the first step is not filtered.
    /// </summary>
    private long lastClickTime = 0;


    private void Awake()
    {
        this.gameObject.SetActive(false);
        this.transform.GetComponent<CanvasGroup>().alpha = 0;
    }

    public void OpenView(Settlement settlement , Action onconfirm)
    {
        this.settlement = settlement;

        this.OnConfirm = null;
        if (onconfirm != null)
            this.OnConfirm = onconfirm;

        Resources = false;
        EquipmentIndex = 0;
        CharIndex = 0;
        lastClickTime = 0;

        this.transform.gameObject.SetActive(true);
        // Kills a pending fade-out so it cannot deactivate the popup after reopening.
        this.transform.GetComponent<CanvasGroup>().DOKill();
        this.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f);

        // Removing before adding keeps repeated OpenView calls from stacking listeners, which
        // would fire several steps per click.
        ActionButton.onClick.RemoveListener(OnActionButtonClick);
        ActionButton.onClick.AddListener(OnActionButtonClick);

        // Shows the first reward step at once.
        OnActionButtonClick();
    }

    public void OnActionButtonClick()
    {

        long current = DateUtils.GetTimeStamp();
        long dif = current - lastClickTime;
        // Clicks less than 300 timestamp units after the last accepted one are ignored.
        if (dif > 0 && dif < 300)
            return;
        lastClickTime = current;
        //------------

        //------------------------------------刷新资源


        //第一步 钱    第二步武将    第三步素材
        if ( settlement.gold + settlement.faith + settlement.food > 0) {
            GameManager.Instance.SoundManage.playEffect("Money");

            TextGold.text = settlement.gold.ToString();
            TextFaith.text = settlement.faith.ToString();
            TextFood.text = settlement.food.ToString();

            ResourcesObject.SetActive(true);
            EquipmentObject.SetActive(false);
            CharObject.SetActive(false);

            // Zeroes the settlement's own fields so the next click moves on to equipment. The
            // caller's Settlement object is changed.
            settlement.gold = 0;
            settlement.faith = 0;
            settlement.food = 0;
        }
        else if (settlement.userEquipments.Count > EquipmentIndex)
        {




            GameManager.Instance.SoundManage.playEffect("DevelopSuccess");
            //装备
            UserEquipment userEquipment = settlement.userEquipments[EquipmentIndex];
            EquipmentImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg,userEquipment.equipmentid);
            EquipmentImage.SetNativeSize();

            EquipmentName.text = userEquipment.equipmentData.equipmentname;
            if (userEquipment.addnumber > 1)
            {
                // The count is shown only for more than one. For example, addnumber 3 shows "x3",
                // and 1 shows nothing.
                EquipmentCount.text = "x" + userEquipment.addnumber;
            }
            else
            {
                EquipmentCount.text = string.Empty;
            }

            EquipmentIndex++;
            ResourcesObject.SetActive(false);
            EquipmentObject.SetActive(true);
            CharObject.SetActive(false);


        }
        else if (settlement.userCardDatas.Count > CharIndex)
        {

            GameManager.Instance.SoundManage.playEffect("BanquetSuccess");
            //角色
            UserCardData userCardData = settlement.userCardDatas[CharIndex];
            CardSkin skin = userCardData.addskin;

            CharImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, skin.skinid);
            CharImage.SetNativeSize();

            TextSkinname.text = skin.skinname;
            TextName.text = userCardData.baseData.cardname;

            // Positive loyalty takes the second description and the loyalty message, with no "new"
            // badge. Otherwise the card counts as new and gets the first description and the
            // badge.
            if (userCardData.loyalty > 0)
            {
                TextDescription.text = skin.description2;
                NewImage.gameObject.SetActive(false);

                GameManager.Instance.ShowSystemPoin(string.Format(GobleMessage.loyalty_add,userCardData.baseData.cardname, 5));
            }
            else
            {

                GameManager.Instance.ShowSystemPoin(string.Format(GobleMessage.card_add, userCardData.baseData.cardname));
                TextDescription.text = skin.description1;
                NewImage.gameObject.SetActive(true);
            }



            CharIndex++;
            ResourcesObject.SetActive(false);
            EquipmentObject.SetActive(false);
            CharObject.SetActive(true);

        }
        else
        {
            // Runs only after every resource, equipment and card step has been shown.
            if (this.OnConfirm != null)
                OnConfirm();
            this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
            {
                this.transform.gameObject.SetActive(false);
            });
        }
    }

}
