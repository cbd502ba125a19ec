using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 符卡页：the skin's three spell cards (attack, defence, aid) with name and content; the lock mark
/// shows while the card's level is below the spell's need_level, or when the skin has no such spell.
/// </summary>
public class CharDetailFKController : MonoBehaviour
{
    public Text TextAtkName;
    public Text TextAtkContent;
    public Text TextAtkNeed;
    public Image ImageAtk;
    public Text TextDefName;
    public Text TextDefContent;
    public Text TextDefNeed;
    public Image ImageDef;
    public Text TextAidName;
    public Text TextAidContent;
    public Text TextAidNeed;
    public Image ImageAid;

    public void updataData(UserCardData userCardData)
    {
        CardSkin skin = userCardData.skin;
        SetSpell(skin.spellCardAtk, userCardData.level, TextAtkName, TextAtkContent, TextAtkNeed, ImageAtk);
        SetSpell(skin.spellCardDef, userCardData.level, TextDefName, TextDefContent, TextDefNeed, ImageDef);
        SetSpell(skin.spellCardAid, userCardData.level, TextAidName, TextAidContent, TextAidNeed, ImageAid);
    }

    private void SetSpell(SpellCard spell, int level, Text name, Text content, Text need, Image imageLock)
    {
        if (spell == null)
        {
            name.text = string.Empty;
            content.text = string.Empty;
            need.text = string.Empty;
            imageLock.gameObject.SetActive(true);
            return;
        }
        name.text = spell.name;
        content.text = spell.content;
        // e.g. "需要等级10" under a spell that opens at level 10.
        need.text = GobleMessage.need_level + spell.need_level;
        imageLock.gameObject.SetActive(spell.need_level > level);
    }
}
