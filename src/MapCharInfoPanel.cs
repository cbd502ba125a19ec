/*
 * Fills a character info panel from a UserCardData: portrait, name, loyalty, level, and computed
 * melee attack, ranged attack, HP and defense. A null card hides the panel. Each of the attack,
 * defense and aid spell-card images is shown when the skin lacks that card or its need_level is
 * above the character's level, and hidden otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapCharInfoPanel : MonoBehaviour
{
    public Transform TrfInfo;
    public Image ImageChar;
    public Text TextName;
    public Text TxtX;
    public Text TxtLv;
    public Text TxtP;
    public Text TxtL;
    public Text TxtHp;
    public Text TxtDef;
    public Image ImageAtk;
    public Image ImageDef;
    public Image ImageAid;

    public UserCardData userCardData;
    public void SetUI(UserCardData userCardData)
    {
        // Stored even when null, so the field matches what the panel shows.
        this.userCardData = userCardData;
        if (userCardData == null)
        {
            TrfInfo.gameObject.SetActive(false);
            return;
        }

        TrfInfo.gameObject.SetActive(true);
        ImageChar.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharHead, userCardData.skinid);
        TextName.text = userCardData.baseData.cardname;
        TxtX.text = userCardData.loyalty.ToString();
        TxtLv.text = userCardData.level.ToString();
        TxtP.text = userCardData.c_atk_mel().ToString();
        TxtL.text = userCardData.c_atk_rang().ToString();
        TxtHp.text = userCardData.c_hp().ToString();
        TxtDef.text = userCardData.c_def().ToString();

        // Example: with need_level 10, level 8 shows the image and level 10 hides it.
        if (userCardData.skin.spellCardAtk != null)
        {
            SpellCard spellAtk = userCardData.skin.spellCardAtk;
            if (spellAtk.need_level > userCardData.level)
                ImageAtk.gameObject.SetActive(true);
            else
                ImageAtk.gameObject.SetActive(false);
        }
        else
        {
            ImageAtk.gameObject.SetActive(true);
        }
        if (userCardData.skin.spellCardDef != null)
        {
            SpellCard spellDef = userCardData.skin.spellCardDef;
            if (spellDef.need_level > userCardData.level)
                ImageDef.gameObject.SetActive(true);
            else
                ImageDef.gameObject.SetActive(false);
        }else
        {
            ImageDef.gameObject.SetActive(true);
        }

        if (userCardData.skin.spellCardAid != null)
        {
            SpellCard spellAid = userCardData.skin.spellCardAid;
            if (spellAid.need_level > userCardData.level)
                ImageAid.gameObject.SetActive(true);
            else
                ImageAid.gameObject.SetActive(false);
        }
        else
        {
            ImageAid.gameObject.SetActive(true);
        }
    }
}
