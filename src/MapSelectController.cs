/*
 * Stage and team selection screen. DoAwake rebuilds the stage list from PlayerData.CurrMapData,
 * sorted by orderid, with each stage's unlock state, and restores the saved team index. The team
 * buttons load a team's card ids into MapCharIdList, and the slot panels and the totals panel are
 * redrawn from that list. A tapped slot opens the mini actor list, whose select callback places or
 * swaps a card and whose move callback removes the card shown in the slot. MapCharIdList is the
 * shared state. The slot panels and the totals are always redrawn from it, so the list order is
 * the slot order.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class MapSelectController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so the last instance to wake wins.
    /// </summary>
    public static MapSelectController Instance;

    public Text TextCharCount;
    public Text TextPower;
    public Text TextD;
    public Text TextF;

    public MapCharInfoPanel[] MapCharInfoPanelArray;

    public Transform[] BtnTeamOnArray;

    /// <summary>
    /// One-based team number, persisted in PlayerPrefs under "userGroupIndex".
    /// </summary>
    public int CurrTeamIndx = 1;

    private List<MapDataItem> MapDataItemList;
    /// <summary>
    /// Card ids in slot order. Slot i shows entry i, and slots past the end are empty.
    /// </summary>
    public List<string> MapCharIdList;

    public Transform TrfGroup;
    public MapDataItem MapDataItem;

    /// <summary>
    /// Zero-based slot tapped last, read by the select and move callbacks.
    /// </summary>
    int CurrIndex;

    public ActorListMiniController ActorListMiniController;
    public DifficultyChoicePop DifficultyChoicePop;


    private void Awake() {
        Instance = this;

        MapCharIdList = new List<string>();
        MapDataItemList = new List<MapDataItem>();
    }

    public void DoAwake() {
        ActorListMiniController.ResetPage();

        //清空子节点
        for (int i = 0; i < MapDataItemList.Count; i++) {
            // Destroys the items from an earlier DoAwake so repeated calls do not stack copies.
            Destroy(MapDataItemList[i].gameObject);
        }
        MapDataItemList.Clear();

        DifficultyChoicePop.CloseView();

        //显示关卡详情
        MapGroupData data = PlayerData.Instance.CurrMapData;
        //1.需要先排序
        data.mapDatas.Sort((MapData info1, MapData info2) =>
        {
            // Sorts the shared mapDatas list in place, ascending by orderid. Equal ids compare as
            // 0, so their order is not fixed.
            if (info1.orderid < info2.orderid) return -1;
            else return info1.orderid > info2.orderid ? 1 : 0;
        });
        //2.检查是否解锁了
        for (int i = 0; i < data.mapDatas.Count; i++) {
            MapData md = data.mapDatas[i];

            // unlocked stays true when there is no required stage or when that stage is cleared. It
            // only turns false when the required stage is missing or not cleared, and it is passed
            // to SetUI as it stands.
            bool unlocked = true;
            if (md.needmapid != string.Empty) {
                UserMap userMap = PlayerData.Instance.getMapData(md.needmapid);
                if (userMap == null || !userMap.isClear()) {
                    unlocked = false;
                }
            }

            // MapDataItem is a template that is cloned under TrfGroup. Each clone is activated
            // after setup.
            GameObject go = Instantiate(MapDataItem.gameObject, TrfGroup, false);
            MapDataItem item = go.GetComponent<MapDataItem>();
            item.SetUI(md, unlocked);
            // item is declared inside the loop, so each listener captures its own item.
            item.BtnClick.onClick.AddListener(() =>
            {
                OnBtnMapDataItemClick(item);
            });
            go.SetActive(true);
            MapDataItemList.Add(item);
        }

        //设置
        CurrTeamIndx = PlayerPrefs.GetInt("userGroupIndex", 1);
        // Defaults to team 1 when nothing is saved.
        OnBtnChangeTeamClick(CurrTeamIndx);
    }

    private void OnBtnMapDataItemClick(MapDataItem item) {
        DifficultyChoicePop.OpenView(item.data);
    }


    public void OnBtnChangeTeamClick(int index) {
        CurrTeamIndx = index;

        for (int i = 0; i < BtnTeamOnArray.Length; i++) {
            // index is one-based, so team 1 lights BtnTeamOnArray[0] and every other marker is
            // hidden.
            if (i == index - 1) {
                BtnTeamOnArray[i].gameObject.SetActive(true);
            } else {
                BtnTeamOnArray[i].gameObject.SetActive(false);
            }
        }

        UserGroup userGroup = PlayerData.Instance.getUserGroupById(index);
        PlayerPrefs.SetInt("userGroupIndex", index);

        MapCharIdList.Clear();
        if (userGroup != null) {
            // Sorts the team's actor list in place by tag, so the slot order follows tag order.
            userGroup.actorList.Sort((UserActor actor1, UserActor actor2) =>
            {
                if (actor1.tag < actor2.tag) return -1;
                else return actor1.tag > actor2.tag ? 1 : 0;
            });

            for (int i = 0; i < userGroup.actorList.Count; i++) {
                MapCharIdList.Add(userGroup.actorList[i].userCardData.cardId);
            }
        }

        // With no group for the index, the list stays empty and every slot is cleared.
        UpdateCharPanel();

    }

    public void OnBtnPanelClick(int index) {
        CurrIndex = index;
        // Shows the remove button so moveAction can clear the tapped slot.
        ActorListMiniController.MoveButton.gameObject.SetActive(true);
        ActorListMiniController.show(onSelect, moveAction);
    }

    private void moveAction() {
        UserCardData userCardData = MapCharInfoPanelArray[CurrIndex].userCardData;
        if (userCardData != null) {
            if (MapCharIdList.Contains(userCardData.cardId)) {
                // Removing shifts the later ids forward, so after the redraw the remaining cards
                // close the gap. For example, [A,B,C] with slot 1 removed shows A,C.
                MapCharIdList.Remove(userCardData.cardId);
            }
        }

        UpdateCharPanel();
    }

    private void onSelect(UserCardData userCardData) {
        //已经上阵了
        if (MapCharIdList.Contains(userCardData.cardId)) {
            // Selecting a card that is already placed swaps it with the tapped slot. An empty
            // slot stands for the last placed card, since the placed cards fill the first slots.
            if (CurrIndex >= MapCharIdList.Count) CurrIndex = MapCharIdList.Count - 1;
            int index = MapCharIdList.IndexOf(userCardData.cardId);
            var curdata = PlayerData.Instance.getUserCardDataById(MapCharIdList[CurrIndex]);

            // Worked case: the list is [A,B] and slot 3 is tapped. Picking A clamps CurrIndex to
            // 1, finds A at 0, and writes A to slot 1 and B to slot 0.
            MapCharIdList[CurrIndex] = userCardData.cardId;
            MapCharInfoPanelArray[CurrIndex].SetUI(userCardData);

            //交换位置
            MapCharIdList[index] = curdata.cardId;
            MapCharInfoPanelArray[index].SetUI(curdata);

            UpdateInfoPanel();
        } else {

            //原来位置有单位
            if (MapCharInfoPanelArray[CurrIndex].userCardData != null) {
                // Replaces the card in an occupied slot. The replaced card simply leaves the team.
                MapCharIdList[CurrIndex] = userCardData.cardId;
                MapCharInfoPanelArray[CurrIndex].SetUI(userCardData);
                UpdateInfoPanel();
            }
            else {
                //原来位置无单位
                MapCharIdList.Add(userCardData.cardId);
                UpdateCharPanel();
            }

        }
    }

    /// <summary>
    /// 刷新面板
    /// </summary>
    private void UpdateCharPanel() {
        // Ends as MapCharIdList.Count, so the second loop clears only the unused slots. The list
        // must not be longer than MapCharInfoPanelArray.
        int max = 0;

        //设置UI
        for (int i = 0; i < MapCharIdList.Count; i++) {
            max = i + 1;

            Debug.Log("设置位置:" + i + "   单位:" + MapCharIdList[i]);

            MapCharInfoPanelArray[i].SetUI(PlayerData.Instance.getUserCardDataById(MapCharIdList[i]));
        }

        for (int i = max; i < MapCharInfoPanelArray.Length; i++) {
            MapCharInfoPanelArray[i].SetUI(null);
        }

        UpdateInfoPanel();
    }

    /// <summary>
    /// 右侧面板
    /// </summary>
    private void UpdateInfoPanel() {
        // The count comes from the id list, while the sums below come from the panels' card data.
        TextCharCount.text = MapCharIdList.Count.ToString();

        var power = 0;
        var D = 0;
        var F = 0;
        for (int i = 0; i < MapCharInfoPanelArray.Length; i++) {
            if (MapCharInfoPanelArray[i].userCardData != null) {
                // Power sums melee plus ranged attack over the filled slots. For example, cards
                // with 10+5 and 8+0 give 23. D and F sum each skin's faith and food costs.
                power += MapCharInfoPanelArray[i].userCardData.atk_mel + MapCharInfoPanelArray[i].userCardData.atk_rang;
                D += MapCharInfoPanelArray[i].userCardData.skin.use_faith;
                F += MapCharInfoPanelArray[i].userCardData.skin.use_food;
            }
        }
        TextPower.text = power.ToString();
        TextD.text = D.ToString();
        TextF.text = F.ToString();
    }


    public void BackToMapScene() {
        // Clears the chosen stage group before returning to the map scene.
        PlayerData.Instance.CurrMapData = null;
        GameManager.Instance.LoadScene("MapScene");
    }



}
