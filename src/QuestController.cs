/*
 * Shows the player's quests filtered by cycle and sends accept, cancel or submit requests for a
 * clicked quest. DoAwake restores the filters from PlayerPrefs and fetches quests from the server;
 * a "1" reply leads to OpenView, which rebuilds rows from PlayerData. Filter toggles rebuild from
 * cached data without a server call. A click stores its row in TempQuestItem so the matching
 * callback can update that row.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class QuestController : MonoBehaviour
{
    /// <summary>
    /// Indexed by quest cycle; entries 0 and 2 have no toggle and stay true, so those cycles always
    /// show.
    /// </summary>
    private bool[] toggleTypes = { true, true, true, true, true, true };
    public Transform TrfGroup;
    public QuestItem QuestItem;
    public Toggle toggle1;
    public Toggle toggle3;
    public Toggle toggle4;
    public Toggle toggle5;
    private QuestItem TempQuestItem;

    private List<QuestItem> TempQuestItemList;

    void Awake()
    {
        TempQuestItemList = new List<QuestItem>();
    }

    public void DoAwake()
    {
        TrfGroup.localPosition = new Vector3(0, TrfGroup.localPosition.y, TrfGroup.localPosition.z);

        // Each filter has its own key ("qt1", "qt3", ...); a missing key reads as 1, so the cycle
        // is shown by default.
        toggleTypes[1] = PlayerPrefs.GetInt("qt1", 1) == 1;
        toggle1.isOn = toggleTypes[1];
        toggle1.onValueChanged.AddListener(onToggleChange1);

            toggleTypes[3] = PlayerPrefs.GetInt("qt3", 1) == 1;
        toggle3.isOn = toggleTypes[3];
        toggle3.onValueChanged.AddListener(onToggleChange3);


        toggleTypes[4] = PlayerPrefs.GetInt("qt4", 1) == 1;
        toggle4.isOn = toggleTypes[4];
        toggle4.onValueChanged.AddListener(onToggleChange4);

        toggleTypes[5] = PlayerPrefs.GetInt("qt5", 1) == 1;
        toggle5.isOn = toggleTypes[5];
        toggle5.onValueChanged.AddListener(onToggleChange5);


        UpdateQuest();
    }

    /// <summary>
    /// Each toggle handler stores the new state, saves it as 1 or 0 and rebuilds the rows.
    /// </summary>
    private void onToggleChange1(bool b)
    { 
        toggleTypes[1] = b;

        PlayerPrefs.SetInt("qt1", b ? 1 : 0);
        OpenView();     
    }


    private void onToggleChange3(bool b)
    {
        toggleTypes[3] = b;

        PlayerPrefs.SetInt("qt3", b ? 1 : 0);
        OpenView();
    }

    private void onToggleChange4(bool b)
    {
        toggleTypes[4] = b;

        PlayerPrefs.SetInt("qt4", b ? 1 : 0);
        OpenView();
    }

    private void onToggleChange5(bool b)
    {
        toggleTypes[5] = b;

        PlayerPrefs.SetInt("qt5", b ? 1 : 0);
        OpenView();
    }

    public void UpdateQuest()
    {
        UpdateQuestsDataCommand.Instance.Execute(UpdateQuestCallBack);
    }

    /// <summary>
    /// The wait popup closes whatever the code; only "1" rebuilds the list.
    /// </summary>
    private void UpdateQuestCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code.Equals("1"))
        {
            OpenView();
        }
    }

    public void OpenView()
    {
        for (int i = 0; i < TempQuestItemList.Count; i++)
        {
            Destroy(TempQuestItemList[i].gameObject);
        }
        TempQuestItemList.Clear();

        List<UserQuests> list = PlayerData.Instance.getUserQuestList();
        // Rows are sorted by orderid(), and a quest shows only when toggleTypes[quests.cycle] is
        // true, so cycle must lie in 0 to 5.
        list = list.OrderBy(u => u.orderid()).ToList();
        for (int i = 0; i < list.Count; i++)
        {
            UserQuests userQuests = list[i];
            if (toggleTypes[userQuests.quests.cycle])
            {
                GameObject item = Instantiate(QuestItem.gameObject, TrfGroup, false);
                QuestItem questItem = item.GetComponent<QuestItem>();
                questItem.SetUI(userQuests);

                // The lambda captures this row's own questItem, so each button reports its own
                // row.
                questItem.BtnClick.onClick.AddListener(() =>
                {
                    OnBtnQuestClick(questItem);
                });

                item.SetActive(true);

                TempQuestItemList.Add(questItem);
            }
        }
    }

    private void OnBtnQuestClick(QuestItem item)
    {
        GameManager.Instance.SoundManage.playEffect("Menu");

        TempQuestItem = item;
        // Completed quests are submitted, unaccepted ones (acceptflag 0) accepted, any other
        // cancelled. TempQuestItem holds only the last clicked row, so a reply arriving after a
        // later click applies to that later row.
        if (item.userQuests.complete)
        {
            SubmitUserQuestsCommand.Instance.Execute(item.userQuests, SubmitQuestCallBack);
        }
        else if (item.userQuests.acceptflag == 0)
        {
            AcceptUserQuestsCommand.Instance.Execute(item.userQuests, AcceptQuestCallBack);
        }
        else
        {
            CancelUserQuestsCommand.Instance.Execute(item.userQuests, CancelQuestCallBack);
        }
    }

    private void CancelQuestCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code.Equals("1"))
        {
            if (TempQuestItem != null)
            {
                TempQuestItem.UpdateState();
            }
        }
    }

    private void AcceptQuestCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code.Equals("1"))
        {
            if (TempQuestItem != null)
            {
                // The dialog key is questsid plus "_0", e.g. quest 12 gives "12_0"; the row's icon
                // is refreshed in the dialog's callback.
                GameManager.Instance.ShowDialog(TempQuestItem.userQuests.questsid + "_0",
                    () =>
                    {
                        TempQuestItem.UpdateState();
                    });
            }
         }
    }

    private void SubmitQuestCallBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();
        if (code.Equals("1"))
        {
            if (TempQuestItem != null)
            {
                // After the "_1" dialog, objects[0] is read as the Settlement; UpdateQuest is
                // handed on so the list is fetched again from the server.
                GameManager.Instance.ShowDialog(TempQuestItem.userQuests.questsid + "_1",
                    () =>
                    {
                        Settlement settlement = (Settlement)objects[0];
                        GameManager.Instance.SettlementPopwinController.OpenView(settlement,
                        UpdateQuest);
                    });
            }
        }
    }
}
