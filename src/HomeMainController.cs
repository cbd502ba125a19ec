/*
 * Drives the home screen. DoAwake picks the character to show, which is the first actor of team 1
 * or, without that team, the first owned card. It then shows a first-login dialog, sets the news
 * badge, requests a player data refresh and starts the home music. The scene methods play the menu
 * sound and load a scene; some first show a hint once, stored as a PlayerPrefs flag, or block
 * until quest 1001 is accepted. OnBtnSQXClick shakes an icon, then sends a request that is limited
 * to one per 300 seconds after a success.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeMainController : MonoBehaviour
{
    public HomeCharController HomeCharController;
    public PopShopController PopShopController;
    public RectTransform ReectSQX;
    public Image NewIcon;
    /// <summary>
    /// Realtime of the last successful request; 0 means none yet in this session.
    /// </summary>
    float lastFengnaTime;

    public void DoAwake()
    {
        UserGroup firstGroup = PlayerData.Instance.getUserGroupById(1);
        if (firstGroup != null)
        {
            // The card is fetched again by the cardId of the group's first actor, so team 1's
            // actorList is expected to be non-empty.
            HomeCharController.init(PlayerData.Instance.getUserCardDataById(firstGroup.actorList[0].userCardData.cardId));
        }
        else
        {
            HomeCharController.init(PlayerData.Instance.getUserCardData()[0]);
        }
        // The flag is written only inside the dialog callback, so the dialog keeps appearing until
        // that callback has run.
        if(PlayerPrefs.GetInt("firstLogin", 0) == 0)
        {
            GameManager.Instance.ShowDialog("firstlogin",() =>
            {
                PlayerPrefs.SetInt("firstLogin",1);
            });
        }
        // PopNewController saves newsid when news is read; any mismatch, including the empty
        // default when news was never read, shows the badge.
        string newsid = PlayerPrefs.GetString("newsid");
        if (PlayerData.Instance.newsid != newsid)
        {
            NewIcon.gameObject.SetActive(true);
        }
        else
        {
            NewIcon.gameObject.SetActive(false);
        }
        // Nothing is read from the refresh reply; its callback only closes the wait popup.
        PlayerCommand.Instance.Execute(UpdateDataCallBack);
        GameManager.Instance.SoundManage.playMusic("Home", true);
    }

    private void UpdateDataCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
    }

    public void ActorListScene()
    {
        
        // The first press only shows a hint and sets the flag, and a later press enters the scene;
        // DevelopScene and QuestScene follow the same pattern.
        if (PlayerPrefs.GetInt("firstZB",0) == 0)
        {
            HomeCharController.ShowMessage(GobleMessage.loginfirst_zb);
            PlayerPrefs.SetInt("firstZB",1);
            return;
        }
        GameManager.Instance.SoundManage.playEffect("Menu");
        GameManager.Instance.LoadScene("ActorListScene");
    }

    public void BanquetScene()
    {
        
        GameManager.Instance.SoundManage.playEffect("Menu");
        // Entry is blocked only when quest 1001 exists and is not accepted; with no quest record
        // the player goes through.
        UserQuests userQuests = PlayerData.Instance.getUserQuest("1001");
        if (userQuests != null && userQuests.acceptflag == 0)
        {
            HomeCharController.ShowMessage(GobleMessage.loginfirst_yh);
            return;
        }
        GameManager.Instance.LoadScene("BanquetScene");
    }

    public void DevelopScene()
    {
        if (PlayerPrefs.GetInt("firstDevelop", 0) == 0)
        {
            HomeCharController.ShowMessage(GobleMessage.loginfirst_zz);
            PlayerPrefs.SetInt("firstDevelop", 1);
            return;
        }
        GameManager.Instance.SoundManage.playEffect("Menu");
        GameManager.Instance.LoadScene("DevelopScene");
    }

    public void WarehouseScene()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        GameManager.Instance.LoadScene("WarehouseScene");
    }

    public void QuestScene()
    {
        if (PlayerPrefs.GetInt("firstQuest", 0) == 0)
        {
            HomeCharController.ShowMessage(GobleMessage.loginfirst_qy);
            PlayerPrefs.SetInt("firstQuest", 1);
            return;
        }
        GameManager.Instance.SoundManage.playEffect("Menu");
        GameManager.Instance.LoadScene("QuestScene");
    }

    public void MapScene()
    {
        UserQuests userQuests = PlayerData.Instance.getUserQuest("1001");
        if(userQuests != null && userQuests.acceptflag == 0)
        {
            HomeCharController.ShowMessage(GobleMessage.loginfirst_cj);
            return;
        }
        GameManager.Instance.SoundManage.playEffect("Menu");
        GameManager.Instance.LoadScene("MapScene");
    }

    public void PastureScene()
    {
        GameManager.Instance.SoundManage.playEffect("Menu");
        GameManager.Instance.LoadScene("PastureScene");
    }
    //功能按钮
    public void OnBtnSQXClick()
    {
        // Four 0.1-second rotations of +10 and -10 degrees make a 0.4-second shake, and the
        // request is sent only once it completes.
        DG.Tweening.Sequence MySequence = DOTween.Sequence();
        MySequence.Append(ReectSQX.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.1f))
        .Append(ReectSQX.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.1f))
        .Append(ReectSQX.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.1f))
        .Append(ReectSQX.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.1f))
        .OnComplete(() =>
        {
            ReectSQX.localRotation = Quaternion.identity;
            // Example: a success at 100 s and a shake ending at 250 s give 150 < 300, so only the
            // message shows; at 401 s the request is sent.
            if (lastFengnaTime != 0 && Time.realtimeSinceStartup - lastFengnaTime < 300)
            {
                GameManager.Instance.ShowSystemPoin(GobleMessage.home_sqx_null);
                return;
            }
            FengnaCommand.Instance.Execute(SQXClickCallBack);
        });
    }
    private void SQXClickCallBack(string code, object[] objects)
    {
        // Codes 2 to 4 show shop messages, and only "1" starts the cooldown and opens the
        // settlement popup. The wait popup closes whatever the code.
        if (code == "2")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_2);
        }
        if (code == "3")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_3);
        }
        if (code == "4")
        {
            GameManager.Instance.SureOptionPopwinController.OpenView(GobleMessage.shop_code_4);
        }
        if (code == "1")
        {
            lastFengnaTime = Time.realtimeSinceStartup;
            GameManager.Instance.SettlementResPopWinController.OpenView((Settlement)objects[0]);
        }
        GameManager.Instance.WaitPopwinController.CloseView();
    }
}
