using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 装备页：the weapon slot (type 1, equipment_wq) and the armour slot (type 2, equipment_fj). A slot
/// opens the list of the card's items of that type; choosing one equips it, choosing the equipped
/// one takes it off.
/// </summary>
public class CharDetailZbController : MonoBehaviour
{
    public Image ImageWq;
    public Text TextWq;
    public Image ImageFj;
    public Text TextFj;
    /// <summary>
    /// The same list object as CharDetailController.charDetailFKListController.
    /// </summary>
    public CharDetailFKListController CharDetailFKListController;

    private string cardId;

    public void updataData(UserCardData userCardData)
    {
        cardId = userCardData.cardId;
        SetSlot(userCardData.equipment_wq, ImageWq, TextWq);
        SetSlot(userCardData.equipment_fj, ImageFj, TextFj);
    }

    private void SetSlot(UserCardEquipment equip, Image image, Text text)
    {
        // An empty slot has the id String.Empty and no item.
        if (equip == null)
        {
            image.gameObject.SetActive(false);
            text.text = string.Empty;
            return;
        }
        image.gameObject.SetActive(true);
        image.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg, equip.equipmentid);
        text.text = equip.equipmentData.equipmentname;
    }

    /// <summary>
    /// Opens the item list for a slot: 1 weapon, 2 armour.
    /// </summary>
    public void OnBtnSlotClick(int type)
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        List<UserCardEquipment> list = PlayerData.Instance.getUserCardEquipmentListById(cardId, type);
        CharDetailFKListController.OpenView(list, OnEquipSelect);
    }

    private void OnEquipSelect(UserCardEquipment equip)
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        // The stored card is fetched again: a stat change or a skin change replaces it in
        // PlayerData, and the command changes the slots of the object it is given.
        UserCardData userCardData = PlayerData.Instance.getUserCardDataById(cardId);
        string usedId = equip.equipmentData.type == 1 ? userCardData.equipment_id_wq : userCardData.equipment_id_fj;
        ChangeUserEquipmentCommand.Instance.Execute(equip, userCardData, equip.equipmentid != usedId, ChangeCallBack);
    }

    private void ChangeCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code == "1")
        {
            // The computed stats read the slots, so the stats tab shows the change when it is
            // opened again (it fetches the stored card).
            CharDetailFKListController.CloseView();
            updataData((UserCardData)objects[0]);
        }
        else
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_4);
        }
    }
}
