/*
 * Shows one card as a small head icon with its portrait, name, loyalty and level, and sends the
 * card to a stored callback when clicked. The state image turns on when the card's id is in the
 * map-select scene's MapCharIdList. Nothing here turns it off again, so a reused head keeps it on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharHeadMiniController : MonoBehaviour
{
    public Image ImageCharHead;
    public Image ImageState1;
    public Text Loyalty;
    public Text Level;
    public Text Name;
    private Action<UserCardData> action;
    private UserCardData userCardData;

    public void initData(UserCardData userCardData, Action<UserCardData> action)
    {
        ImageCharHead.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharHead, userCardData.skinid);
        // The portrait is resized to the sprite's own pixel size.
        ImageCharHead.SetNativeSize();
        Name.text = userCardData.baseData.cardname;
        Loyalty.text = userCardData.loyalty.ToString();
        Level.text = userCardData.level.ToString();
        this.action = action;
        this.userCardData = userCardData;

        // The null check lets this head be used in scenes where no MapSelectController exists.
        if (MapSelectController.Instance != null && MapSelectController.Instance.MapCharIdList.Contains(userCardData.cardId))
        {
            ImageState1.gameObject.SetActive(true);
        }
    }

    public void ButtonClick()
    {
        action(userCardData);
    }
}
