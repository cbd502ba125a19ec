using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 角色列表中的一个头像：shows the card as the picker's CharHeadMiniController does; the click hands
/// this head to the list, which reads cardId and index from it.
/// </summary>
public class CharHeadController : MonoBehaviour
{
    public Image ImageCharHead;
    public Text Loyalty;
    public Text Level;
    public Text Name;

    [HideInInspector]
    public string cardId;
    /// <summary>
    /// The flat index in the list's cards; ActorListController sets it after initData.
    /// </summary>
    [HideInInspector]
    public int index;

    private Action<CharHeadController> action;

    public void initData(string cardId, Action<CharHeadController> action)
    {
        this.cardId = cardId;
        this.action = action;
        UserCardData userCardData = PlayerData.Instance.getUserCardDataById(cardId);
        ImageCharHead.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharHead, userCardData.skinid);
        ImageCharHead.SetNativeSize();
        Name.text = userCardData.baseData.cardname;
        Loyalty.text = userCardData.loyalty.ToString();
        Level.text = userCardData.level.ToString();
    }

    /// <summary>
    /// Redraws from PlayerData, e.g. after the detail view changed the skin.
    /// </summary>
    public void reload()
    {
        initData(cardId, action);
    }

    public void ButtonClick()
    {
        action(this);
    }
}
