/*
 * Shows the warehouse equipment list one type tab at a time. OpenView rebuilds rows from
 * PlayerData for a type, marks that tab and remembers it so ReUpdate can rebuild the same tab; a
 * row click opens WarehouseUsePop for that equipment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class WarehouseController : MonoBehaviour
{
    public Transform[] TrfBtnSelectedArray;
    public Transform TrfGroup;

    public WarehouseItem WarehouseItem;
    public WarehouseUsePop WarehouseUsePop;

    private List<WarehouseItem> TempItemList = new List<WarehouseItem>();

    private int currType;

    void Awake()
    {
   
    }

    public void DoAwake()
    {
        // The screen opens on type 1.
        OpenView(1);
    }

    public void onBtClick(int type)
    {
        GameManager.Instance.SoundManage.playEffect("Select");
        // Resets the list's anchored position before switching tabs.
        TrfGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(362.5f, 0);
        OpenView(type);
    }

    public void OpenView(int type)
    {
        currType = type;
        for (int i = 0; i < TempItemList.Count; i++)
        {
            Destroy(TempItemList[i].gameObject);
        }
        TempItemList.Clear();

        for (int i = 0; i < TrfBtnSelectedArray.Length; i++)
        {
            // Marker i belongs to type i + 1, e.g. type 1 shows marker 0 and hides the rest.
            if (type == i + 1)
            {
                TrfBtnSelectedArray[i].gameObject.SetActive(true);
            }
            else
            {
                TrfBtnSelectedArray[i].gameObject.SetActive(false);
            }
        }

        List<UserEquipment> list = PlayerData.Instance.getUserEquipmentByType(type);

        for (int i = 0; i < list.Count; i++)
        {
            // Entries with a count of zero or less get no row.
            if (list[i].countnumber <= 0)
            {
                continue;
            }
            GameObject item = Instantiate(WarehouseItem.gameObject, TrfGroup, false);
            WarehouseItem warehouseItem = item.GetComponent<WarehouseItem>();
            warehouseItem.SetUI(list[i]);

            // Each listener captures its own row, so the popup gets that row's equipment.
            warehouseItem.BtnClick.onClick.AddListener(() =>
            {
                GameManager.Instance.SoundManage.playEffect("Menu");
                WarehouseUsePop.SetUI(warehouseItem.userEquipment);
            });

            item.SetActive(true);

            TempItemList.Add(warehouseItem);
        }
    }

    public void ReUpdate()
    {
        OpenView(currType);
    }
}
