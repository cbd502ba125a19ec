/*
 * Shows a character portrait on the home screen with a speech bubble that each click toggles.
 * showFlag tracks whether the bubble is open, and ShowMessage can open it with any text. When a
 * click opens the bubble, it picks a fixed message or a greeting that depends on the time of day
 * from the card's skin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class HomeCharController : MonoBehaviour
{
    public Image CharImage;

    public Image TextBg;
    public Text Text;
    public Button ButtonChar;
    private UserCardData userCardData;
    public bool showFlag;

    public void init(UserCardData userCardData)
    {
        this.userCardData = userCardData;
        CharImage.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharImg, userCardData.skinid);
        CharImage.SetNativeSize();
        TextBg.gameObject.SetActive(false);
        showFlag = false;
    }

    public void ShowMessage(string message)
    {
        Text.text = message;
        TextBg.gameObject.SetActive(true);
        showFlag = true;
    }

    public void OnButtonCharClick()
    {
        if (showFlag)
        {
            TextBg.gameObject.SetActive(false);
            showFlag = false;
        }
        else
        {
            UserQuests userQuest = PlayerData.Instance.getUserQuest("1001");
            // While quest "1001" exists and its acceptflag is 0, the fixed message replaces the
            // time-of-day greeting.
            if(userQuest != null && userQuest.acceptflag == 0)
            {
                Text.text = GobleMessage.loginfirst_over;
            }
            else
            {
                // Uses the device's local clock. Hours 6–11 pick dialog1, 12–17 dialog2, 18–22
                // dialog3, and 23 or 0–5 pick dialog4.
                int hour = DateTime.Now.Hour;
                if (hour > 5 && hour < 12)
                {
                    Text.text = userCardData.skin.dialog1;
                }
                else if (hour > 11 && hour < 18)
                {
                    Text.text = userCardData.skin.dialog2;
                }
                else if (hour > 17 && hour < 23)
                {
                    Text.text = userCardData.skin.dialog3;
                }
                else
                {
                    Text.text = userCardData.skin.dialog4;
                }
            }
            
            TextBg.gameObject.SetActive(true);
            showFlag = true;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
