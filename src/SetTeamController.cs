/*
 * Runs the pre-battle team setup screen. DoAwake clears items from an earlier run, writes the
 * stage label, shows the leader (the actor at (1, 2)) in RectLeader and spawns one DragCharItem
 * per other actor under the slot matching its coordinate, then plays entry jumps or snaps
 * everything into place. DragCharItem instances call Moveing to lock dragging during swaps and
 * keep their coordinate in mappoint. OpenEquipPop picks at most one equipment. BtnSubmitClick
 * rebuilds the group from the leader and each item's mappoint, checks faith and food, and sends
 * BattleCommand; a "1" reply saves the toggle and loads the battle scene.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class SetTeamController : MonoBehaviour
{
    public Transform TrfItemRoot;

    public WarehouseItem TempWarehouseItem;

    public Transform TrfUserItemPop;

    public Text TextBattleInfo;

    public Transform[] TrfPointArray;

    public RectTransform RectLeader;
    public Image ImageLeaderChar;
    public Image ImageHpSlider;
    public Image ImageEquipIcon;
    public Text TextHpValue;

    public DragCharItem TempDragCharItem;

    private List<DragCharItem> DragCharItemList;

    private List<WarehouseItem> WarehouseItemList;
    private UserEquipment CurrUserEquipment;

    private UserActor LeaderUserActor;

    public SpriteRenderer BgSpriteB;
    public SpriteRenderer BgSpriteT;
    public SpriteRenderer BgSpriteE;
    public Button[] CJButtons;
    public Toggle KszdToggle;

    private Vector3 tempDragLocalPosition;

    /// <summary>
    /// True for 0.32 s after a DragCharItem starts a move; DragCharItem's drag handlers return
    /// early while it is set.
    /// </summary>
    public bool moveing = false;

    void Awake()
    {
        WarehouseItemList = new List<WarehouseItem>();
        DragCharItemList = new List<DragCharItem>();
        // Keeps RectLeader's starting position so each DoAwake can restore it before animating or
        // snapping it.
        tempDragLocalPosition = RectLeader.localPosition;
    }

    public void DoAwake()
    {
        RectLeader.localPosition = tempDragLocalPosition;
        // Rows from an earlier DoAwake are destroyed before new ones are made.
        for (int i = 0; i < DragCharItemList.Count; i++)
        {
            Destroy(DragCharItemList[i].gameObject);
        }
        DragCharItemList.Clear();

        for (int i = 0; i < WarehouseItemList.Count; i++)
        {
            Destroy(WarehouseItemList[i].gameObject);
        }
        WarehouseItemList.Clear();

        CurrUserEquipment = null;
        ImageEquipIcon.gameObject.SetActive(false);
        MapData mapData = PlayerData.Instance.CurrQQMap;
        TextBattleInfo.text = mapData.mapname;
        // Difficulties 1 to 4 add a suffix, other values none; with mapname "M", CurrDiff 2,
        // itemcountnow 3 and itemcount 5 the label reads "M(N)3/5".
        if (PlayerData.Instance.CurrDiff == 1)
        {
            TextBattleInfo.text += "(E)";
        }
        else if (PlayerData.Instance.CurrDiff == 2)
        {
            TextBattleInfo.text += "(N)";
        }
        else if (PlayerData.Instance.CurrDiff == 3)
        {
            TextBattleInfo.text += "(H)";
        }
        else if (PlayerData.Instance.CurrDiff == 4)
        {
            TextBattleInfo.text += "(L)";
        }

        TextBattleInfo.text += mapData.itemcountnow + "/" + mapData.itemcount;


        UserGroup userGroup = PlayerData.Instance.CurrUserGroup;

        for (int i = 0; i < userGroup.actorList.Count; i++)
        {
            UserActor userActor = userGroup.actorList[i];

            // The actor at (1, 2) is the leader and gets no DragCharItem; the HP bar fills hp /
            // c_hp(), e.g. 30 of 120 gives 0.25.
            if (userActor.mappointx == 1 && userActor.mappointy == 2)
            {
                LeaderUserActor = userActor;
                TextHpValue.text = string.Format("{0}/{1}", userActor.hp, userActor.userCardData.c_hp());
                ImageHpSlider.fillAmount = (float)userActor.hp / userActor.userCardData.c_hp();
                ImageLeaderChar.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharCute, userActor.userCardData.skinid);
                ImageLeaderChar.SetNativeSize();
            }
            else
            {
                DragCharItem dragCharItem = null;
                // The six other coordinates map to TrfPointArray slots 0 to 5, the same six pairs
                // DragCharItem.MoveTo writes into mappoint.
                if (userActor.mappointx == 1 && userActor.mappointy == 4)
                {
                    GameObject item = Instantiate(TempDragCharItem.gameObject, TrfPointArray[0], false);
                    dragCharItem = item.GetComponent<DragCharItem>();
                }
                else if (userActor.mappointx == 1 && userActor.mappointy == 0)
                {
                    GameObject item = Instantiate(TempDragCharItem.gameObject, TrfPointArray[1], false);
                    dragCharItem = item.GetComponent<DragCharItem>();
                }
                else if (userActor.mappointx == 2 && userActor.mappointy == 3)
                {
                    GameObject item = Instantiate(TempDragCharItem.gameObject, TrfPointArray[2], false);
                    dragCharItem = item.GetComponent<DragCharItem>();
                }
                else if (userActor.mappointx == 2 && userActor.mappointy == 1)
                {
                    GameObject item = Instantiate(TempDragCharItem.gameObject, TrfPointArray[3], false);
                    dragCharItem = item.GetComponent<DragCharItem>();
                }
                else if (userActor.mappointx == 0 && userActor.mappointy == 3)
                {
                    GameObject item = Instantiate(TempDragCharItem.gameObject, TrfPointArray[4], false);
                    dragCharItem = item.GetComponent<DragCharItem>();
                }
                else if (userActor.mappointx == 0 && userActor.mappointy == 1)
                {
                    GameObject item = Instantiate(TempDragCharItem.gameObject, TrfPointArray[5], false);
                    dragCharItem = item.GetComponent<DragCharItem>();
                }

                dragCharItem.gameObject.SetActive(true);
                dragCharItem.ImageChar.sprite = ResourcesManager.Instance.getSprite(SpriteType.CharCute, userActor.userCardData.skinid);
                dragCharItem.ImageChar.SetNativeSize();
                // The item starts 800 units left of its slot; JumpToPoint or the snap below brings
                // Body to zero.
                dragCharItem.transform.localPosition = new Vector3(-800f,0f,0f);
                dragCharItem.userCardData = userActor.userCardData;
                dragCharItem.mappoint = new Vector2(userActor.mappointx, userActor.mappointy);
                DragCharItemList.Add(dragCharItem);
            }
        }

        // itemcountnow 1 plays the entry animation with the ready backgrounds and hides
        // CJButtons[1]; later stages show that button only when flowids is above 1 and snap the
        // leader and items into place at once.
        if (mapData.itemcountnow == 1)
        {
            StartCoroutine(JumpToPoint());
            CJButtons[1].gameObject.SetActive(false);
            BgSpriteB.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg, "battle_b_ready");
            BgSpriteT.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg,  "battle_t_ready");
            BgSpriteE.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg,  "battle_e_ready");
        }
        else
        {
            MapItemData mapItemData = PlayerData.Instance.BattleData.mapItem;

            if (mapItemData.flowids > 1)
            {
                CJButtons[1].gameObject.SetActive(true);
            }
            else
            {
                CJButtons[1].gameObject.SetActive(false);
            }

            BgSpriteB.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg, mapItemData.battle_b);
            BgSpriteT.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg, mapItemData.battle_t);
            BgSpriteE.sprite = ResourcesManager.Instance.getSprite(SpriteType.BattleBg, mapItemData.battle_e);
            RectLeader.localPosition = new Vector3(0, 0f, 0f);

            for (int i = 0; i < DragCharItemList.Count; i++)
            {
                DragCharItemList[i].Body.localPosition = new Vector3(0, 0f, 0f);
            }
        }

        if (GameManager.Instance.MainServer)
        {
            KszdToggle.gameObject.SetActive(false);
            KszdToggle.isOn = false;
        }
        else
        {
            // A stored 1 turns the toggle on; a stored 0 or no key leaves it as it is.
            int iskszd = PlayerPrefs.GetInt("iskszd", 0);
            if (iskszd == 1)
            {
                KszdToggle.isOn = true;
            }
        }

        GameManager.Instance.SoundManage.playMusic("BattleReady",true);
    }

    /// <summary>
    /// Waits 0.5 s, jumps the leader home, then each item with a 0.1 s gap, so with three items the
    /// last starts about 0.8 s in.
    /// </summary>
    IEnumerator JumpToPoint()
    {
        yield return new WaitForSeconds(0.5f);
        RectLeader.DOJumpAnchorPos(Vector2.zero, 150, 1, 0.5f, true);
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < DragCharItemList.Count; i++)
        {
            DragCharItemList[i].Body.DOJumpAnchorPos(Vector2.zero, 150, 1, 0.5f, true);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Runs on the caller's MonoBehaviour; 0.32 s outlasts DragCharItem's 0.3 s jump so the lock
    /// covers the whole tween. When two moves overlap, the first coroutine to finish clears the
    /// flag.
    /// </summary>
    public IEnumerator Moveing()
    {
        moveing = true;
        yield return new WaitForSeconds(0.32f);
        moveing = false;
    }

    public void BackToMap()
    {
        GameManager.Instance.LoadScene("MapScene");
    }

    public void BtnSubmitClick(int orderid)
    {
        // A new group with the same groupid: the leader is fixed at (1, 2), the others follow
        // DragCharItemList order with tags 1, 2, 3 and coordinates cast from mappoint.
        // LeaderUserActor must have been set by DoAwake.
        UserGroup userGroup = new UserGroup();
        userGroup.groupid = PlayerData.Instance.CurrUserGroup.groupid;
        userGroup.actorList = new List<UserActor>();

        userGroup.actorList.Add(new UserActor
        {
            mappointx = 1,
            mappointy = 2,
            userCardData = LeaderUserActor.userCardData
        });

        for (int i = 0; i < DragCharItemList.Count; i++)
        {
            userGroup.actorList.Add(new UserActor
            {
                tag = i + 1,
                mappointx = (int)DragCharItemList[i].mappoint.x,
                mappointy = (int)DragCharItemList[i].mappoint.y,
                userCardData = DragCharItemList[i].userCardData
            });
        }

        int[] expend = userGroup.GetExpend();
        UserResources userResources = PlayerData.Instance.UserResources;
        // expend[0] is checked against faith and expend[1] against food; the server can still reject with
        // code 101.
        if (expend[0] > userResources.faith || expend[1] > userResources.food)
        {
            GameManager.Instance.ShowSystemPoin(GobleMessage.qjziyuanbugou);
            return;
        }

      
        // CurrUserEquipment is null when no equipment is chosen; orderid and the toggle state pass
        // through unchanged.
        BattleCommand.Instance.Execute(userGroup, CurrUserEquipment, orderid,KszdToggle.isOn, SubmitBacllBack);
    }

    private void SubmitBacllBack(string code, object[] objects)
    {
        GameManager.Instance.WaitPopwinController.CloseView();

        // Codes 101 and 300 show a message and keep the screen; only "1" saves the toggle and
        // loads BattleScene, and any other code just closes the wait popup.
        if (code.Equals("101"))
        {
            GameManager.Instance.ShowSystemPoin(GobleMessage.qjziyuanbugou);
        }

        if (code.Equals("300"))
        {
            GameManager.Instance.ShowSystemPoin(GobleMessage.qjduiwubudui);
        }

        if (code.Equals("1"))
        {
            PlayerPrefs.SetInt("iskszd", KszdToggle.isOn?1:0);
            GameManager.Instance.LoadScene("BattleScene");
        }
    }


    /// <summary>
    /// Rows are rebuilt from getUserEquipmentCanUse() on every open.
    /// </summary>
    public void OpenEquipPop()
    {
        for (int i = 0; i < WarehouseItemList.Count; i++)
        {
            Destroy(WarehouseItemList[i].gameObject);
        }
        WarehouseItemList.Clear();

        TrfUserItemPop.gameObject.SetActive(true);

        List<UserEquipment> list = PlayerData.Instance.getUserEquipmentCanUse();

        for (int i = 0; i < list.Count; i++)
        {
            GameObject item = Instantiate(TempWarehouseItem.gameObject, TrfItemRoot, false);
            WarehouseItem warehouseItem = item.GetComponent<WarehouseItem>();
            warehouseItem.SetUI(list[i]);

            warehouseItem.BtnClick.onClick.AddListener(() =>
            {
                OnBtnItemClick(warehouseItem);
            });

            item.SetActive(true);

            WarehouseItemList.Add(warehouseItem);
        }
    }

    private void OnBtnItemClick(WarehouseItem item)
    {
        // Clicking the equipment already chosen (same reference) clears the choice; any other row
        // replaces it. The popup closes either way.
        if (CurrUserEquipment == null || CurrUserEquipment != item.userEquipment)
        {
            CurrUserEquipment = item.userEquipment;
            ImageEquipIcon.sprite = ResourcesManager.Instance.getSprite(SpriteType.EquipmentImg, item.userEquipment.equipmentid);
            ImageEquipIcon.gameObject.SetActive(true);
        }
        else
        {
            CurrUserEquipment = null;
            ImageEquipIcon.gameObject.SetActive(false);
        }

        CloseEquipPop();
    }

    public void CloseEquipPop()
    {
        TrfUserItemPop.gameObject.SetActive(false);
    }
}
