/*
 * Runs a banquet screen. DoAwake reads the player's banquet record and the count of item "30001",
 * picks the character to show, and opens either the type picker or the detail panel. The startTime
 * coroutine counts a local seconds value down once per second and sets which action buttons are
 * visible. The button handlers send the ready, speed-up and submit commands. Their callbacks close
 * the wait popup and, on code "1", reload readytime or open the settlement view. readytime,
 * banquet, userCardData and the item count are shared across these paths.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class BanquetMainController : MonoBehaviour
{
    public ActorListMiniController actorListMiniController;

    public Text CharName;
    public Image CharImage;

    public GameObject BanquetType;
    public GameObject BanquetDetail;
    public Text GoldText;
    public Text FoodText;
    public Text TimeText;
    public Image ImageType;

    public Button ButtonYHZB;
    public Button ButtonYHKS;
    public Button ButtonKSCB;
    public Text KSCBTextNumber;
    public Button ButtonBack;




    private UserCardData userCardData;
    public List<Button> buttons;
    private UserBanquet userBanquet;
    private Banquet banquet;
    /// <summary>
    /// Number of item "30001" held. It is loaded in DoAwake and reloaded after a successful
    /// speed-up, and each started hour of remaining time needs one.
    /// </summary>
    private int KSCBEEquipmentNumber;
    /// <summary>
    /// Remaining seconds of the countdown. DoAwake, the ready callback and the speed-up callback
    /// set it, and startTime decrements it.
    /// </summary>
    private int readytime;

    /// <summary>
    /// Listeners are added only here, so calling DoAwake again does not stack duplicate handlers.
    /// </summary>
    void Awake()
    {
        ButtonYHZB.onClick.AddListener(onButtonYHZB);
        ButtonYHKS.onClick.AddListener(onButtonYHKS);
        ButtonKSCB.onClick.AddListener(onButtonKSCB);

    }

    void OnEnable()
    {

    }



    /// <summary>
    /// Entry point for showing the screen. It must run before SelectChar or the action buttons,
    /// because it sets userBanquet, the item count, readytime and, in state 2, banquet.
    /// </summary>
    public void DoAwake()
    {
        actorListMiniController.ResetPage();

        userBanquet = PlayerData.Instance.UserBanquet;
        UserEquipment userEquipment = PlayerData.Instance.getUserEquipmentById("30001");
        if (userEquipment != null)
        {
            KSCBEEquipmentNumber = userEquipment.countnumber;
        }
        else
        {
            KSCBEEquipmentNumber = 0;
        }
        // When the banquet record holds no card id, card "ATH0001" is shown as the default.
        if (userBanquet.banquet_cardid.Length > 0)
        {

            userCardData = PlayerData.Instance.getUserCardDataById(userBanquet.banquet_cardid);
            CharImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, userCardData.skinid);
            CharImage.SetNativeSize();
            CharName.text = userCardData.baseData.cardname;
        }
        else
        {
            userCardData = PlayerData.Instance.getUserCardDataById("ATH0001");
            CharImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, userCardData.skinid);
            CharImage.SetNativeSize();
            CharName.text = userCardData.baseData.cardname;
        }
        // Which entries of buttons are visible depends on owning card "ATH0002": without it only
        // the first entry shows, with it entries 1 to 3 show. The list needs at least four
        // entries.
        if (PlayerData.Instance.getUserCardDataById("ATH0002") == null)
        {
            buttons[0].gameObject.SetActive(true);
            buttons[1].gameObject.SetActive(false);
            buttons[2].gameObject.SetActive(false);
            buttons[3].gameObject.SetActive(false);
        }
        else
        {
            buttons[0].gameObject.SetActive(false);
            buttons[1].gameObject.SetActive(true);
            buttons[2].gameObject.SetActive(true);
            buttons[3].gameObject.SetActive(true);
        }

        // State 2 is treated as a banquet in progress. Remaining seconds are readytime - (now -
        // updatetime). For example, readytime 3600, updated at 1000 and now 1600 gives 3000, shown
        // as 00:50:00.
        if (PlayerData.Instance.UserBanquet.banquet_state == 2)
        {
            banquet = GameData.Instance.getBanquet(PlayerData.Instance.UserBanquet.banquet_type.ToString());
            readytime = (int)(PlayerData.Instance.UserBanquet.banquet_readytime - DateUtils.GetTimeStamp(true) + PlayerData.Instance.UserBanquet.banquet_updatetime);

            Debug.Log(DateUtils.GetTimeStamp(true));
            Debug.Log(PlayerData.Instance.UserBanquet.banquet_updatetime);

            // Hours, minutes and seconds come from integer division and remainder, so 3661 seconds
            // shows as 01:01:01.
            TimeText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", readytime / 3600, (readytime % 3600) / 60, readytime % 60);
            GoldText.text = banquet.gold.ToString();
            FoodText.text = banquet.food.ToString();

            BanquetType.transform.gameObject.SetActive(false);
            BanquetDetail.transform.gameObject.SetActive(true);
            BanquetDetail.transform.GetComponent<CanvasGroup>().alpha=1;
        }
        else
        {
            BanquetType.transform.gameObject.SetActive(true);
            BanquetType.transform.GetComponent<CanvasGroup>().alpha=1;
            BanquetDetail.transform.gameObject.SetActive(false);
        }
        // Started on every DoAwake. The coroutine chooses its branch from the banquet state, not
        // from the panel shown here.
        StartCoroutine(startTime());

        GameManager.Instance.SoundManage.playMusic("Banquet", true);
    }

   

    /// <summary>
    /// The character can be changed only while the state is 1. In any other state the call returns
    /// with no sound or list.
    /// </summary>
    public void SelectChar()
    {
        if (userBanquet.banquet_state != 1)
        {
            return;
        }
        GameManager.Instance.SoundManage.playEffect("Menu");
        actorListMiniController.show(onSelect, null);
    }

    void onSelect(UserCardData userCardData)
    {
        this.userCardData = userCardData;
        CharImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, userCardData.skinid);
        CharImage.SetNativeSize();
        CharName.text = userCardData.baseData.cardname;
    }

    /// <summary>
    /// typeid both selects the banquet and forms the sprite name "banquet_name_type" + typeid. An
    /// unknown type, or food or gold below the cost, opens a popup and changes nothing. Resources
    /// are only compared here, not deducted.
    /// </summary>
    public void onBanquetTypeClick(string typeid)
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        banquet = GameData.Instance.getBanquet(typeid);

        if (banquet == null || PlayerData.Instance.UserResources.food < banquet.food || PlayerData.Instance.UserResources.gold < banquet.gold)
        {


            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.banquet_no_foodmoney);
            return;
        }
        // Here the time text shows the banquet's readytime value as given, not the formatted
        // countdown.
        TimeText.text = banquet.readytime;
        GoldText.text = banquet.gold.ToString();
        FoodText.text = banquet.food.ToString();
        ImageType.sprite = ResourcesManager.Instance.getSprite(SpriteType.BanquetSprite, "banquet_name_type" + typeid);

        ButtonKSCB.gameObject.SetActive(false);
        ButtonYHZB.gameObject.SetActive(true);
        ButtonYHKS.gameObject.SetActive(false);
        ButtonBack.gameObject.SetActive(true);
        // Both fades take 0.2 s and run together. The detail panel is activated, and the type
        // panel deactivated, only when its own fade completes.
        BanquetDetail.transform.GetComponent<CanvasGroup>().DOFade(1, 0.2f).OnComplete(delegate ()
        {
            BanquetDetail.transform.gameObject.SetActive(true);
        });
        BanquetType.transform.GetComponent<CanvasGroup>().DOFade(0, 0.2f).OnComplete(delegate ()
        {
            BanquetType.transform.gameObject.SetActive(false);

        });
    }

    /// <summary>
    /// Reverses the panel switch from onBanquetTypeClick with 0.3 s fades. It is also passed as the
    /// close callback of the settlement view.
    /// </summary>
    public void onBanquetDetailBack()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        BanquetDetail.transform.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(delegate ()
        {
            BanquetDetail.transform.gameObject.SetActive(false);
        });
        BanquetType.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f).OnComplete(delegate ()
        {
            BanquetType.transform.gameObject.SetActive(true);
        });
    }


    public IEnumerator startTime()
    {
        if (PlayerData.Instance.UserBanquet.banquet_state == 2)
        {

            while (readytime > 0)
            {

                TimeText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", readytime / 3600, (readytime % 3600) / 60, readytime % 60);
                // Hours needed is readytime / 3600 rounded up: 3600 gives 1 and 3601 gives 2. The
                // text turns red when the item count is below it.
                int hours= ((readytime-1) / 3600)+1;
                if (hours > KSCBEEquipmentNumber)
                {
                    KSCBTextNumber.text = string.Format("<color=red>{0:D}/{1:D}</color> ",hours,KSCBEEquipmentNumber);
                }
                else
                {
                    KSCBTextNumber.text =  string.Format("<color=green>{0:D}/{1:D}</color> ", hours, KSCBEEquipmentNumber);
                }
                ButtonKSCB.gameObject.SetActive(true);
                ButtonYHZB.gameObject.SetActive(false);
                ButtonYHKS.gameObject.SetActive(false);
                ButtonBack.gameObject.SetActive(false);
                // readytime is decremented after the wait, so the first tick shows the starting
                // value.
                yield return new WaitForSeconds(1f);

                readytime--;
            }
            // Once the countdown reaches zero, or was already at or below zero, only the YHKS
            // button stays visible.
            TimeText.text = "00:00:00";

            ButtonKSCB.gameObject.SetActive(false);
            ButtonYHZB.gameObject.SetActive(false);
            ButtonYHKS.gameObject.SetActive(true);
            ButtonBack.gameObject.SetActive(false);
        }
        else
        {

            // With no banquet in progress, only the YHZB button is visible.
            ButtonKSCB.gameObject.SetActive(false);
            ButtonYHZB.gameObject.SetActive(true);
            ButtonYHKS.gameObject.SetActive(false);
            ButtonBack.gameObject.SetActive(false);

        }
    }

    public void onButtonYHZB()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");

        // Sends the currently shown card and the last chosen banquet. Both must have been set by
        // DoAwake, onSelect or onBanquetTypeClick.
        BanquetReadyCommand.Instance.Execute(userCardData, banquet, onButtonYHZBCallBack);
    }
    /// <summary>
    /// On code "1", readytime is reloaded from the record and the coroutine restarted. The
    /// countdown runs only if the record's state is now 2.
    /// </summary>
    public void onButtonYHZBCallBack(string code, object[] objsets)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code.Equals("1"))
        {


            ButtonKSCB.gameObject.SetActive(false);
            ButtonYHZB.gameObject.SetActive(false);
            ButtonBack.gameObject.SetActive(false);
            ButtonYHKS.gameObject.SetActive(true);
            readytime = PlayerData.Instance.UserBanquet.banquet_readytime;
            StartCoroutine(startTime());
        }
    }

    public void onButtonKSCB()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        // Uses the same rounding-up as startTime. For example, 5400 seconds needs 2 items, and
        // with fewer the message is shown and no command is sent.
        int hours = ((readytime - 1) / 3600) + 1;
        if (hours > KSCBEEquipmentNumber)
        {
            GameManager.Instance.ShowSystemPoin( GobleMessage.banquet_qy_bugou);
            return;
        }
        BanquetFastCommand.Instance.Execute( onButtonKSCBCallBack);
    }

    /// <summary>
    /// On success the item count is re-read and readytime reset from the record. A running
    /// startTime loop uses the new value on its next tick.
    /// </summary>
    public void onButtonKSCBCallBack(string code, object[] objsets)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code.Equals("1"))
        {
            UserEquipment userEquipment = PlayerData.Instance.getUserEquipmentById("30001");
            if (userEquipment != null)
            {
                KSCBEEquipmentNumber = userEquipment.countnumber;
            }
            else
            {
                KSCBEEquipmentNumber = 0;
            }
            readytime = PlayerData.Instance.UserBanquet.banquet_readytime;
        }
    }

    public void onButtonYHKS()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");

        BanquetSubmitCommand.Instance.Execute(onButtonYHKSCallBack);
    }
    /// <summary>
    /// On success objsets[0] is read as a Settlement. Closing that view calls onBanquetDetailBack,
    /// which returns to the type picker.
    /// </summary>
    public void onButtonYHKSCallBack(string code,object[] objsets)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code.Equals("1"))
        {
            Settlement settlement = (Settlement)objsets[0];

            GameManager.Instance.SettlementPopwinController.OpenView(settlement, onBanquetDetailBack);
        }
    }
    void Update()
    {

    }
}
