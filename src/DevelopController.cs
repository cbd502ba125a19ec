/*
 * Shows the crafting screen for one of seven categories, chosen by index. Each view shows the
 * category's sprite, a character portrait and one DevelopItem per blueprint. OpenView rebuilds the
 * whole list each time. It runs on open, when the category changes and after a craft succeeds, so
 * owned counts are always re-read. A craft is only sent when the item's canDevelop is true. The
 * result comes back through CallBack, which closes the wait popup and shows the settlement popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DevelopController : MonoBehaviour
{
    public Image ImageChar;

    public Image ImageType;
    public Transform TrfGroup;
    public DevelopItem DevelopItem;
    /// <summary>
    /// SpriteArray and UserCardIdArray are both read at index, which runs from 0 to 6, so each
    /// needs at least 7 entries.
    /// </summary>
    public Sprite[] SpriteArray;
    public string[] UserCardIdArray;
    List<DevelopItem> TempDevelopItemList;
    private int index;


    void Awake()
    {
        TempDevelopItemList = new List<DevelopItem>();
    }

    public void DoAwake()
    {
        index = 0;
        OpenView();
    }

    public void OpenView()
    {
        for (int i = 0; i < TempDevelopItemList.Count; i++)
        {
            GameObject.Destroy(TempDevelopItemList[i].gameObject);
        }
        TempDevelopItemList.Clear();

        ImageType.sprite = SpriteArray[index];

        UserCardData userCardData = PlayerData.Instance.getUserCardDataById(UserCardIdArray[index]);
        if(userCardData != null)
        {
            ImageChar.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, userCardData.skinid);
        }
        else
        {
            // If the player does not own the card, the portrait falls back to the card id with
            // "01" appended.
            ImageChar.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, UserCardIdArray[index] + "01");
        }
       

        List<BluePrint> bluePrintList = GameData.Instance.getBluePrint(index);
        if (bluePrintList != null)
        {
            for (int i = 0; i < bluePrintList.Count; i++)
            {
                GameObject item = GameObject.Instantiate(DevelopItem.gameObject, TrfGroup, false);
                DevelopItem developItem = item.GetComponent<DevelopItem>();
                developItem.SetUI(bluePrintList[i]);
                // developItem is declared inside the loop, so each button's closure captures its
                // own item.
                developItem.BtnDevelop.onClick.AddListener(() =>
                {
                    OnBtnDevelopClick(developItem);
                });
                item.SetActive(true);
                TempDevelopItemList.Add(developItem);
            }
        }
    }

    private void OnBtnDevelopClick(DevelopItem developItem)
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        // Clicks on items with missing materials only play the sound.
        if (developItem.canDevelop)
        {
            DevelopCommand.Instance.Execute(developItem.bluePrint, CallBack);
        }
    }

    private void CallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        // Any code other than "1" only closes the wait popup. On "1", objects[0] must be a
        // Settlement.
        if (code == "1")
        {
            Settlement settlement = (Settlement)objects[0];
            OpenView();
            GameManager.Instance.SettlementPopwinController.OpenView(settlement, null);
        }
    }

    public void BtnLeftClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        index--;
        // Wraps around, so going left from 0 moves to 6 and going right from 6 moves to 0.
        if(index <= -1)
        {
            index = 6;
        }
        OpenView();
    }

    public void BtnRightClick()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        index++;
        if (index >= 7)
        {
            index = 0;
        }
        OpenView();
    }
}
