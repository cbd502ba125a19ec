/*
 * Fills one quest row from a UserQuests entry and keeps that entry for click handling. SetUI
 * writes the texts, colour and state icon; UpdateState redraws only the icon from the same fields.
 */
using UnityEngine;
using UnityEngine.UI;
public class QuestItem : MonoBehaviour
{
    public Text TextType;
    public Text TextName;
    public Text TextDes;
    public Text TextTag;
    public Text TextPlace;

    public Text TextResGold;
    public Text TextResFood;
    public Text TextResFaith;

    public Button BtnClick;
    public Image ImageState;
    public Sprite[] SpriteArray;

    [HideInInspector]
    public UserQuests userQuests;

    public void SetUI(UserQuests userQuests)
    {
        this.userQuests = userQuests;

        // Types 0 and 1 colour the type label red; any other type blue.
        if (userQuests.quests.type == 0)
        {
            TextType.color = Color.red;
        }
        else if (userQuests.quests.type == 1)
        {
            TextType.color = Color.red;
        }
        else
        {
            TextType.color = Color.blue;
        }

        // SpriteArray needs at least three sprites: 2 for complete, 1 for accepted (acceptflag 1),
        // 0 otherwise; complete wins over acceptflag.
        if (userQuests.complete)
        {
            ImageState.sprite = SpriteArray[2];
        }
        else if (userQuests.acceptflag == 1)
        {
            ImageState.sprite = SpriteArray[1];
        }
        else
        {
            ImageState.sprite = SpriteArray[0];
        }

        TextType.text = userQuests.quests.cyclename;
        TextName.text = userQuests.quests.name;
        TextDes.text = userQuests.quests.true_content;
        TextTag.text = userQuests.quests.content;
        TextPlace.text = userQuests.quests.cardname;

        TextResGold.text = userQuests.quests.gold.ToString();
        TextResFood.text = userQuests.quests.food.ToString();
        TextResFaith.text = userQuests.quests.faith.ToString();
    }

    /// <summary>
    /// Same rule as SetUI, applied to the current field values; the texts are left untouched.
    /// </summary>
    public void UpdateState()
    {
        if (userQuests.complete)
        {
            ImageState.sprite = SpriteArray[2];
        }
        else if (userQuests.acceptflag == 1)
        {
            ImageState.sprite = SpriteArray[1];
        }
        else
        {
            ImageState.sprite = SpriteArray[0];
        }
    }
}
