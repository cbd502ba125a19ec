/*
 * Shows one blueprint row: level, gold cost, name, and one material entry per required equipment.
 * For each material it shows owned/needed. SetUI starts canDevelop at true and clears it when any
 * material is short. DevelopController reads canDevelop before sending a craft.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevelopItem : MonoBehaviour
{
    public Text TextLv;
    public Text TextGold;
    public Text TextName;
    public Button BtnDevelop;
    public Transform TrfGroup;
    public bool canDevelop;
    public BluePrint bluePrint;
    public DevelopNeedItem NeedItem;

    public void SetUI(BluePrint bluePrint)
    {
        this.bluePrint = bluePrint;
        // A blueprint with no required equipment keeps canDevelop true.
        canDevelop = true;
        TextLv.text = string.Format("Lv:{0}", bluePrint.typelevel);
        TextGold.text = bluePrint.gold.ToString();
        TextName.text = bluePrint.name;

        for (int i = 0; i < bluePrint.needequipments.Count; i++)
        {
            NeedEquipment needEquipment = bluePrint.needequipments[i];
            GameObject item = GameObject.Instantiate(NeedItem.gameObject, TrfGroup, false);
            DevelopNeedItem developNeedItem = item.GetComponent<DevelopNeedItem>();
            developNeedItem.ImageIcon.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg, needEquipment.equipmentid);

            UserEquipment userEquipment = PlayerData.Instance.getUserEquipmentById(needEquipment.equipmentid);
            if (userEquipment != null)
            {
                // For example, owning 3 of 5 needed shows "3/5" in red and blocks the craft.
                // Owning 5 or more leaves the text at its default colour.
                developNeedItem.TextCount.text = string.Format("{0}/{1}", userEquipment.countnumber, needEquipment.count);
                if (userEquipment.countnumber < needEquipment.count)
                {
                    developNeedItem.TextCount.color = Color.red;
                    canDevelop = false;
                }
            }
            else
            {
                // Equipment the player does not own at all counts as zero, for example "0/5".
                developNeedItem.TextCount.text = string.Format("0/{0}", needEquipment.count);
                developNeedItem.TextCount.color = Color.red;
                canDevelop = false;
            }
            item.SetActive(true);
        }
    }
}
