/*
 * Shows a popup for one warehouse equipment entry, switching between normal, sell and gift panels
 * according to currState. SetUI must run first: it stores the entry that every other method reads,
 * fills the texts and shows the popup in the normal state. Sell and gift quantities live only as
 * the text of TextCurrSellCount and TextCurrGiftCount, edited digit by digit through
 * OnBtnNumberClick. Each action passes through a confirmation popup before SellCommand or
 * GiftCommand runs. Their callbacks close the wait popup, reset the counts and refresh the
 * warehouse list. Gifting first picks a character through actorListMiniController, which reports
 * the choice to onSelect.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// 道具使用操作弹框
/// </summary>
public class WarehouseUsePop : MonoBehaviour
{

    /// <summary>
    /// ReUpdate is called on this after every successful sell or gift.
    /// </summary>
    public WarehouseController WarehouseController;

    public Image ImageIcon;
    public Text TextName;
    public Text TextPrice;
    public Text TextDes;
    public Text TextSX;
    public Text TextCount;


    /// <summary>
    /// The displayed text is the quantity itself; it is parsed with int.Parse whenever it is
    /// needed.
    /// </summary>
    public Text TextCurrSellCount;
    public Text TextCurrGiftCount;


    public Transform TrfNoamal;
    public Transform TrfSell;
    public Transform TrfGift;

    public Button BtnNormalSell;
    public Button BtnNormalGift;

    public ActorListMiniController actorListMiniController;
    private UserEquipment userEquipment;
    /// <summary>
    /// 0正常 1 出售 2 赠礼
    /// </summary>
    private int currState;

    /// <summary>
    /// The character chosen in onSelect, kept so GiftCallBack can name it in its messages.
    /// </summary>
    private UserCardData userCardData;

    /// <summary>
    /// The quantity confirmed for the latest gift, reported in the success message.
    /// </summary>
    private int giftNumber;
    public void SetUI(UserEquipment userEquipment)
    {
        this.userEquipment = userEquipment;
        // Resets to the normal panel so a reopened popup does not keep the previous sell or gift
        // panel.
        currState = 0;
        ChangeState();

        ImageIcon.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg, userEquipment.equipmentid);
        TextName.text = userEquipment.equipmentData.equipmentname;
        TextCount.text = string.Format("x{0}",userEquipment.countnumber);
        TextDes.text = userEquipment.equipmentData.description;
        TextPrice.text = userEquipment.equipmentData.sellgold.ToString();
        TextSX.text = userEquipment.equipmentData.property;

        gameObject.SetActive(true);
    }

    public void CloseView()
    {
        gameObject.SetActive(false);
    }

    public void ChangeState()
    {
        if (currState == 0)
        {
            TrfNoamal.gameObject.SetActive(true);
            TrfSell.gameObject.SetActive(false);
            TrfGift.gameObject.SetActive(false);
            // In the normal panel, the gift and sell buttons appear only when the matching flag
            // equals 1.
            if (userEquipment.equipmentData.giftflag == 1)
            {
                BtnNormalGift.gameObject.SetActive(true);
            }
            else
            {
                BtnNormalGift.gameObject.SetActive(false);
            }
            if(userEquipment.equipmentData.sellflag == 1)
            {
                BtnNormalSell.gameObject.SetActive(true);
            }
            else
            {
                BtnNormalSell.gameObject.SetActive(false);
            }

        } else if (currState == 1)
        {
            TrfNoamal.gameObject.SetActive(false);
            TrfSell.gameObject.SetActive(true);
            TrfGift.gameObject.SetActive(false);

            // Entering a panel always starts its quantity at "0".
            TextCurrSellCount.text = "0";
        }
        else if (currState == 2)
        {
            TrfNoamal.gameObject.SetActive(false);
            TrfSell.gameObject.SetActive(false);
            TrfGift.gameObject.SetActive(true);

            TextCurrGiftCount.text = "0";
        }

    }
    /// <summary>
    /// 点击出售
    /// </summary>
    public void OnBtnNormalSellClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        if (currState == 0)
        {
            // With exactly one item owned, the quantity panel is skipped and a quantity of 1 is
            // confirmed directly.
            if (userEquipment.countnumber == 1)
            {
                GameManager.Instance.GeneralOptionPopwinController.OpenView(string.Format("是否出售[{0}x{1}]", userEquipment.equipmentData.equipmentname, 1), () =>
                {
                    SellCommand.Instance.Execute(userEquipment, 1, EnterSellCallBack);
                }, null);
            }
            else
            {
                currState = 1;
                ChangeState();
            }
        }
    }

    public void OnBtnSellClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        // A quantity of zero does nothing.
        if (TextCurrSellCount.text == "0")
        {
            return;
        }
        GameManager.Instance.GeneralOptionPopwinController.OpenView(string.Format("是否出售[{0}x{1}]", userEquipment.equipmentData.equipmentname, int.Parse(TextCurrSellCount.text)), () =>
        {
            // The text is parsed again when the user confirms, so the sold amount is whatever the
            // field holds at that moment.
            SellCommand.Instance.Execute(userEquipment, int.Parse(TextCurrSellCount.text), EnterSellCallBack);
        }, null);
    }
    /// <summary>
    /// 增加，减少
    /// </summary>
    /// <param name="num"></param>
    public void OnBtnNumberClick(int num)
    {
        // Any state other than 1 edits the gift quantity instead.
        if (currState == 1)
        {
            // A value of -1 acts as backspace: integer division by 10 drops the last digit, so 125
            // becomes 12 and 7 becomes 0.
            if (num == -1)
            {
                int number = int.Parse(TextCurrSellCount.text);
                int nextNumber = number / 10;
                TextCurrSellCount.text = nextNumber.ToString();
                return;
            }
            // Other values are appended as a digit and the result is clamped to the owned count.
            // Example: "0" plus 5 gives "05", which parses to 5 and is written back as "5". With 8
            // owned, "1" plus 2 gives 12, which is clamped to "8".
            TextCurrSellCount.text += num;
            int currNumber = int.Parse(TextCurrSellCount.text);
            if(currNumber > userEquipment.countnumber)
            {
                TextCurrSellCount.text = userEquipment.countnumber.ToString();
            }else if(currNumber < 0)
            {
                TextCurrSellCount.text = "0";
            }
            else
            {
                TextCurrSellCount.text = currNumber.ToString();
            }
        }
        else
        {
            if (num == -1)
            {
                int number = int.Parse(TextCurrGiftCount.text);
                int nextNumber = number / 10;
                TextCurrGiftCount.text = nextNumber.ToString();
                return;
            }
            TextCurrGiftCount.text += num;
            int currNumber = int.Parse(TextCurrGiftCount.text);
            if (currNumber > userEquipment.countnumber)
            {
                TextCurrGiftCount.text = userEquipment.countnumber.ToString();
            }
            else if (currNumber < 0)
            {
                TextCurrGiftCount.text = "0";
            }
            else
            {
                TextCurrGiftCount.text = currNumber.ToString();
            }

        }
    }


    public void OnBtnNoamalGiftClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        // Items of type 2 or lower are gifted one at a time, so character selection opens at once.
        // Other types first show the gift quantity panel.
        if (userEquipment.equipmentData.type <= 2)
        {
            OpenSelectedCharPop();
        }
        else
        {
            currState = 2;
            ChangeState();
        }
    }

    public void OnBtnGiftClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        // A gift quantity of zero is ignored.
        if (TextCurrGiftCount.text == "0")
        {
            return;
        }
        OpenSelectedCharPop();
    }

    private void EnterSellCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        // Only code "1" updates the view; any other code just closes the wait popup.
        if (code == "1")
        {
            TextCurrSellCount.text = "0";
            TextCount.text = string.Format("x{0}", userEquipment.countnumber);
            // The count is read again after the command, and the popup closes once it reaches zero
            // or less.
            if (userEquipment.countnumber <= 0)
            {
                this.CloseView();
            }
            // objects[0] carries the Settlement shown in the result popup.
            GameManager.Instance.SettlementResPopWinController.OpenView((Settlement)objects[0]);
            WarehouseController.ReUpdate();
        }
    }


    public void OpenSelectedCharPop()
    {
        actorListMiniController.show(this.onSelect ,null);
    }


    private void GiftCallBack(string code,object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if(code == "1")
        {
            // objects[1] holds the loyalty gain as an int.
            int loyaltyGain = (int)objects[1];
            TextCurrGiftCount.text = "0";
            TextCount.text = string.Format("x{0}", userEquipment.countnumber);
            // Unlike selling, a successful gift always closes the popup.
            this.CloseView();
            string loyalty = string.Empty;
            // The loyalty text is appended to the message only when the gain is positive.
            if(loyaltyGain> 0)
            {
                loyalty = string.Format(GobleMessage.loyalty_add, userCardData.baseData.cardname, loyaltyGain);
            }
            GameManager.Instance.ShowSystemPoin(string.Format(GobleMessage.get, userCardData.baseData.cardname,userEquipment.equipmentData.equipmentname, giftNumber) + loyalty);
            WarehouseController.ReUpdate();
        }
    }
   /// <summary>
   /// 赠送
   /// </summary>
   /// <param name="userCardData"></param>
    private void onSelect(UserCardData userCardData)
    {
        this.userCardData = userCardData;
        // A non-empty cardids string is a comma-separated list of allowed recipients. If the
        // chosen cardId is not in it, the not_gift message with cardnames is shown and nothing is
        // gifted.
        if(userEquipment.equipmentData.cardids.Length > 0 && System.Array.IndexOf(userEquipment.equipmentData.cardids.Split(','), userCardData.cardId) == -1)
        {
            GameManager.Instance.ShowSystemPoin(string.Format(GobleMessage.not_gift,userEquipment.equipmentData.cardnames));
            return;
        }
        // Types 2 and lower gift exactly one unit; other types use the typed gift quantity.
        if (userEquipment.equipmentData.type <= 2)
        {
            GameManager.Instance.GeneralOptionPopwinController.OpenView(string.Format("是否要赠送[{0}][{1}x{2}]", userCardData.baseData.cardname, userEquipment.equipmentData.equipmentname, 1), () =>
            {
                // giftNumber is set before the command runs so GiftCallBack can report the amount.
                giftNumber = 1;
                GiftCommand.Instance.Execute(userEquipment, userCardData, 1, GiftCallBack);
            },
            () => {
                // Cancelling shows the character list again so another character can be picked.
                actorListMiniController.gameObject.SetActive(true);
            });
        }
        else
        {
            GameManager.Instance.GeneralOptionPopwinController.OpenView(string.Format("是否要赠送[{0}][{1}x{2}]", userCardData.baseData.cardname, userEquipment.equipmentData.equipmentname, TextCurrGiftCount.text), () =>
            {
                giftNumber = int.Parse(TextCurrGiftCount.text);
                GiftCommand.Instance.Execute(userEquipment, userCardData, int.Parse(TextCurrGiftCount.text), GiftCallBack);
            },
            () => {
                // The same cancel behaviour applies to the quantity-based gift.
                actorListMiniController.gameObject.SetActive(true);
            });
        }
        
    }
}
