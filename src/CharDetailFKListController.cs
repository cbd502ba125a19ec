using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item list that the equipment tab opens: one CharCardEquipItem row per item of the card;
/// a row's button hands its item to the tab.
/// </summary>
public class CharDetailFKListController : MonoBehaviour
{
    public Transform TrfGroup;
    /// <summary>
    /// Row template, kept hidden; rows are copies of it under TrfGroup.
    /// </summary>
    public CharCardEquipItem CharCardEquipItem;

    private List<CharCardEquipItem> TempItemList = new List<CharCardEquipItem>();

    public void OpenView(List<UserCardEquipment> list, Action<UserCardEquipment> onSelect)
    {
        for (int i = 0; i < TempItemList.Count; i++)
        {
            // Hidden at once: Destroy only takes effect at the end of the frame.
            TempItemList[i].gameObject.SetActive(false);
            Destroy(TempItemList[i].gameObject);
        }
        TempItemList.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            GameObject item = Instantiate(CharCardEquipItem.gameObject, TrfGroup, false);
            CharCardEquipItem equipItem = item.GetComponent<CharCardEquipItem>();
            equipItem.SetUI(list[i]);
            equipItem.BtnClick.onClick.AddListener(() =>
            {
                onSelect(equipItem.equip);
            });
            item.SetActive(true);
            TempItemList.Add(equipItem);
        }
        this.gameObject.SetActive(true);
    }

    public void CloseView()
    {
        this.gameObject.SetActive(false);
    }
}
