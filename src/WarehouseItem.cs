/*
 * Shows one UserEquipment as a row: icon by equipmentid, name, and count as "x" plus the number,
 * so 5 reads "x5"; the stored userEquipment tells click handlers which entry was picked.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarehouseItem : MonoBehaviour
{
    public Image ImageIcon;
    public Text TextName;
    public Text TextCount;
    public Button BtnClick;

    [HideInInspector]
    public UserEquipment userEquipment;

    public void SetUI(UserEquipment userEquipment)
    {
        this.userEquipment = userEquipment;

        ImageIcon.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg,userEquipment.equipmentid);
        TextName.text = userEquipment.equipmentData.equipmentname;
        TextCount.text = string.Format("x{0}", userEquipment.countnumber);
    }
}
