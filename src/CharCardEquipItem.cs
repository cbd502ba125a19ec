/*
 * Shows one equipment entry: SetUI stores the equipment, then fills the icon, name and description
 * from its id and equipment data.
 */
using UnityEngine;
using UnityEngine.UI;
using unity.pass.lee;

public class CharCardEquipItem : MonoBehaviour {

    public Image ImageIcon;
    public Text TextName;
    public Text TextDes;
    public Button BtnClick;
    public UserCardEquipment equip;

    public void SetUI(UserCardEquipment equip) {
        this.equip = equip;
        ImageIcon.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg, equip.equipmentid);
        TextName.text = equip.equipmentData.equipmentname;
        TextDes.text = equip.equipmentData.property;
    }

}
