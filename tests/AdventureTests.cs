using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AdventureTests
{
    private const string ReplayJson = @"{'itemData':{'mapitemid':'10101','mapid':'101','flowids':'1','battle_e':'e','battle_t':'t','battle_b':'b',
'battle_o':'','battle_bgm':'Battle1'},'player':[{'tag':'0','skinid':'ATH000101','cskinid':'ATH000101','atktype':'3','summon':'0','hp':'100',
'hpmax':'140','mappointx':'1','mappointy':'2'},{'tag':'1','skinid':'ATH000201','cskinid':'ATH000201','atktype':'3','summon':'0','hp':'50',
'hpmax':'50','mappointx':'2','mappointy':'3'}],'enemys':[{'tag':'10','skinid':'E004','cskinid':'E004','atktype':'2','summon':'0','hp':'60',
'hpmax':'60','mappointx':'0','mappointy':'2'},{'tag':'11','skinid':'E001','cskinid':'','atktype':'1','summon':'0','hp':'40','hpmax':'40',
'mappointx':'1','mappointy':'3'}],'battleData':[{'cmd':'R','rounds':'1','points':'0000'},{'cmd':'A','actorid':'0','points':'0000'},
{'cmd':'D','attackid':'0','points':'0100','unattack':[{'unattackid':'10','attacktype':'1001','damage':'10','damagetype':'1','vhp':'5','rdamage':'0'}]},
{'cmd':'A','actorid':'10','points':'0100'},{'cmd':'D','attackid':'10','points':'0101','unattack':[{'unattackid':'0','attacktype':'1002',
'damage':'0','damagetype':'0','vhp':'0','rdamage':'0'},{'unattackid':'1','attacktype':'1002','damage':'8','damagetype':'2','vhp':'0','rdamage':'3'}]},
{'cmd':'R','rounds':'12','points':'0101'},{'cmd':'S','attackid':'1','points':'0001','spellid':'SP005','spellname':'星符','spelltype':'1'},
{'cmd':'D','attackid':'1','points':'0001','unattack':[{'unattackid':'10','attacktype':'3001','damage':'12','damagetype':'3','vhp':'0','rdamage':'0'},
{'unattackid':'11','attacktype':'3001','damage':'50','damagetype':'1','vhp':'0','rdamage':'0'}]},{'cmd':'B','attackid':'0','points':'0302',
'targets':[{'target':'0','type':'hp_recover','value':'100'},{'target':'0','type':'hp_recover','value':'-5'},{'target':'1','type':'def','value':'5'},
{'target':'1','type':'atk_mel','value':'-3'},{'target':'1','type':'point_recover','value':'2'}]}],'userMap':{'userid':'tester01','mapid':'101',
'bootyn':'99','en':'0','nn':'0','hn':'0','ln':'0'},'battleResult':{'result':'0','nextFlag':'0','settlement':{'exp':'0','food':'0','faith':'0',
'gold':'0','userCardDatas':[],'userEquipments':[{'equipmentid':'13001','countnumber':'3','addnumber':'2'}]},'userCardDatas':[]},'macgic':'0'}";

    private static Player Start()
    {
        Player p = new Player();
        Time.timeScale = 10;
        p.LogIn();
        p.Do("click GameManager/DialogPopWinController/SkipButton");
        Time.timeScale = 1;
        return p;
    }

    private static void Send(Player p, Action<NetCallBackAction> exec)
    {
        string got = null;
        exec((code, objects) => { got = code; GameManager.Instance.WaitPopwinController.CloseView(); });
        p.WaitFor(() => got != null);
        Assert.Equal("1", got);
    }

    private static string Notices(Player p)
    {
        Transform t = p.GM.SystemPoint.transform;
        return string.Join("|", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<SystemPointController>().Text.text));
    }

    private static List<T> Kids<T>(Transform t) where T : Component
    {
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i)).Where(c => c != null && c.gameObject.activeSelf)
            .Select(c => c.GetComponent<T>()).Where(c => c != null).ToList();
    }

    /// <summary>The number that `show` gives the object (objects with one path counted in order).</summary>
    private static int Num(Player p, Component c)
    {
        Func<Transform, string> path = null;
        path = t => t.parent == null ? t.name : path(t.parent) + "/" + t.name;
        List<Transform> same = new List<Transform>();
        Action<Transform> walk = null;
        walk = t =>
        {
            if (t.gameObject.activeSelf && path(t) == path(c.transform))
            {
                same.Add(t);
            }
            Kids<Transform>(t).ForEach(walk);
        };
        walk(p.GM.transform);
        return p.Do("show").Split('\n').Select(l => l.Split(' ')).Where(w => w.Length > 1 && w[1] == path(c.transform))
            .Select(w => int.Parse(w[0])).ElementAt(same.IndexOf(c.transform));
    }

    private static void Press(Player p, Component c)
    {
        p.Do("click " + Num(p, c));
        p.Idle();
    }

    private static List<string> Rows(QuestController q)
    {
        return Kids<QuestItem>(q.TrfGroup).Select(r => r.TextName.text + ":" + r.ImageState.sprite.name.Last()).ToList();
    }

    private static QuestController Quests(Player p)
    {
        p.Do("call HomeMainController.QuestScene", "call HomeMainController.QuestScene");
        p.Idle();
        return p.Find<QuestController>();
    }

    private static MapSelectController ToMapSelect(Player p)
    {
        Send(p, cb => AcceptUserQuestsCommand.Instance.Execute(PlayerData.Instance.getUserQuest("1001"), cb));
        p.Do("call HomeMainController.MapScene");
        Press(p, Kids<MapItem>(p.Find<MapMainController>().TrfRoot)[0].BtnClick);
        return p.Find<MapSelectController>();
    }

    private static void Pick(Player p, int slot, string cardId)
    {
        p.Do("call MapSelectController.OnBtnPanelClick " + slot);
        ActorListMiniController mini = p.Find<MapSelectController>().ActorListMiniController;
        CharHeadMiniController head = Kids<CharHeadMiniController>(mini.ImageBG.transform).First(h => h.ImageCharHead.sprite.name.StartsWith(cardId));
        p.Do("call " + Num(p, head) + " CharHeadMiniController.ButtonClick");
    }

    private static void Go(Player p, int stage, string difficulty = "Easy")
    {
        Press(p, Kids<MapDataItem>(p.Find<MapSelectController>().TrfGroup)[stage].BtnClick);
        p.Do("call DifficultyChoicePop.OnDifficulty" + difficulty + "Choice", "call DifficultyChoicePop.OnBtnGoClick");
        p.Idle();
    }

    /// <summary>A redeem code (ATH0003 and two contracts) and two fast banquets: ATH0002 and ATH0005 or ATH0006 join.</summary>
    private static string Recruit(Player p)
    {
        Send(p, cb => ShopCommand.Instance.Execute("WELCOME2024", cb));
        foreach (string type in new[] { "1", "3" })
        {
            Send(p, cb => BanquetReadyCommand.Instance.Execute(PlayerData.Instance.getUserCardDataById("ATH0001"), GameData.Instance.getBanquet(type), cb));
            Send(p, cb => BanquetFastCommand.Instance.Execute(cb));
            Send(p, cb => BanquetSubmitCommand.Instance.Execute(cb));
        }
        return PlayerData.Instance.getUserCardDataById("ATH0005") != null ? "ATH0005" : "ATH0006";
    }

    private static BattleController Replay(Player p, int speed)
    {
        BattleData data = BattleData.createByJson(JsonMapper.ToObject(ReplayJson.Replace('\'', '"')));
        data.battleResult.userCardDatas.Add(PlayerData.Instance.getUserCardDataById("ATH0001"));
        PlayerData.Instance.BattleData = data;
        PlayerData.Instance.CurrUserGroup = PlayerData.Instance.getUserGroupById(1);
        PlayerData.Instance.CurrMapData = GameData.Instance.getMapGroupDataList()[0];
        PlayerPrefs.SetInt("gameSpeed", speed);
        p.GM.LoadScene("BattleScene");
        return p.Find<BattleController>();
    }

    private static void SetServerFood(Player p, int food)
    {
        IDictionary players = (IDictionary)typeof(GameServer.Game).GetField("players", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.Server.Game);
        ((GameServer.Player)players["tester01"]).Food = food;
    }

    /// <summary>Job 17: quests listed done, accepted, others with rewards and icons; accept shows <id>_0; a done quest is handed in, paid and the list reloads.</summary>
    [Fact]
    public void QuestsAcceptHandInAndReload()
    {
        using (Player p = Start())
        {
            p.Do("call HomeMainController.MapScene");
            Assert.Equal(GobleMessage.loginfirst_cj, p.Find<HomeMainController>().HomeCharController.Text.text);
            QuestController q = Quests(p);
            Assert.Equal(new[] { "初次委托:0", "每日巡逻:0", "每周讨伐:0", "参拜:0" }, Rows(q));
            QuestItem first = Kids<QuestItem>(q.TrfGroup)[0];
            Assert.Equal(new[] { "主线", "300", "100", "20", "清除神社后山的毛玉。" },
                new[] { first.TextType.text, first.TextResGold.text, first.TextResFood.text, first.TextResFaith.text, first.TextDes.text });
            Press(p, Kids<QuestItem>(q.TrfGroup)[3].BtnClick);
            Press(p, first.BtnClick);
            Assert.Equal("后山出现了很多毛玉，去清理一下吧。", p.GM.DialogPopWinController.TextDialog.text);
            Assert.Equal("初次委托:0", Rows(q)[0]);
            p.Do("click GameManager/DialogPopWinController/SkipButton");
            Assert.Equal(new[] { "初次委托:1", "每日巡逻:0", "每周讨伐:0", "参拜:1" }, Rows(q));
            p.Do("call HomeTopController.OnBtnClick");
            Assert.Equal(new[] { "参拜:2", "初次委托:1", "每日巡逻:0", "每周讨伐:0" }, Rows(Quests(p)));
            Press(p, Kids<QuestItem>(q.TrfGroup)[0].BtnClick);
            SettlementPopwinController s = p.GM.SettlementPopwinController;
            Assert.Equal("50", s.TextGold.text);
            p.Do("wait 0.35", "click GameManager/SettlementPopwinController/ActionButton");
            Assert.Equal("妖精契约", s.EquipmentName.text);
            p.Do("wait 0.35", "click GameManager/SettlementPopwinController/ActionButton");
            p.WaitFor(() => !s.gameObject.activeSelf);
            p.Idle();
            Assert.Equal(new[] { "初次委托:1", "每日巡逻:0", "每周讨伐:0" }, Rows(q));
            Assert.Equal(3050, PlayerData.Instance.UserResources.gold);
            p.Do("call HomeTopController.OnBtnClick", "call HomeMainController.MapScene");
            Assert.Equal("MapScene", p.Screen);
        }
    }

    /// <summary>Job 17: each of the four filters hides its cycle and is saved; clicking an accepted quest cancels it.</summary>
    [Fact]
    public void QuestFiltersAreSavedAndCancelDropsAcceptance()
    {
        using (Player p = Start())
        {
            QuestController q = Quests(p);
            foreach ((string t, string name) in new[] { ("1", "初次委托:0"), ("3", "每日巡逻:0"), ("4", "每周讨伐:0"), ("5", "参拜:0") })
            {
                p.Do("click QuestScene/toggle" + t);
                Assert.Equal(3, Rows(q).Count);
                Assert.DoesNotContain(name, Rows(q));
                Assert.Equal(0, PlayerPrefs.GetInt("qt" + t, 1));
                p.Do("click QuestScene/toggle" + t);
            }
            p.Do("click QuestScene/toggle4", "call HomeTopController.OnBtnClick");
            q = Quests(p);
            Assert.False(q.toggle4.isOn);
            Assert.Equal(new[] { "初次委托:0", "每日巡逻:0", "参拜:0" }, Rows(q));
            Press(p, Kids<QuestItem>(q.TrfGroup)[1].BtnClick);
            Assert.Equal("每日巡逻:1", Rows(q)[1]);
            Press(p, Kids<QuestItem>(q.TrfGroup)[1].BtnClick);
            Assert.Equal("每日巡逻:0", Rows(q)[1]);
            p.Do("call HomeTopController.OnBtnClick");
            Assert.Equal("每日巡逻:0", Rows(Quests(p))[1]);
        }
    }

    /// <summary>Job 18: the groups sit at their places; a locked one does nothing, an open one opens its stages; back goes home.</summary>
    [Fact]
    public void MapPlacesGroupsAndOpensOnlyUnlocked()
    {
        using (Player p = Start())
        {
            ToMapSelect(p);
            p.Do("call MapSelectController.BackToMapScene", "wait 0.1");
            List<MapItem> groups = Kids<MapItem>(p.Find<MapMainController>().TrfRoot);
            Assert.Equal(new[] { new Vector2(-200, 100), new Vector2(150, -50) }, groups.Select(g => g.RectTrf.anchoredPosition));
            Assert.Equal(new[] { "mapselect_1", "mapselect_2_on" }, groups.Select(g => g.ImageTxt.sprite.name));
            Press(p, groups[1].BtnClick);
            Assert.Equal("MapScene", p.Screen);
            Press(p, groups[0].BtnClick);
            Assert.Equal("MapSelectScene", p.Screen);
            Assert.Equal("1", PlayerData.Instance.CurrMapData.groupid);
            p.Do("call MapSelectController.BackToMapScene", "call MapMainController.CloseView");
            Assert.Equal("HomeScene", p.Screen);
        }
    }

    /// <summary>Job 19: stages in order, the one after an uncleared map locked; the leader's panel and totals; go → MapDataCommand → team setup.</summary>
    [Fact]
    public void StagesInOrderAndGoOpensTeamSetup()
    {
        using (Player p = Start())
        {
            MapSelectController sel = ToMapSelect(p);
            List<MapDataItem> stages = Kids<MapDataItem>(sel.TrfGroup);
            Assert.Equal(new[] { "神社后山", "村庄小路" }, stages.Select(s => s.TextName.text));
            Assert.Equal(new[] { true, false }, stages.Select(s => s.BtnClick.enabled));
            Assert.Equal(Color.gray, stages[1].TextName.color);
            Press(p, stages[1].BtnClick);
            Assert.False(sel.DifficultyChoicePop.gameObject.activeSelf);
            Assert.Equal("巫女", sel.MapCharInfoPanelArray[0].TextName.text);
            Assert.False(sel.MapCharInfoPanelArray[1].TrfInfo.gameObject.activeSelf);
            Assert.Equal(new[] { "1", "26", "2", "10" }, new[] { sel.TextCharCount.text, sel.TextPower.text, sel.TextD.text, sel.TextF.text });
            Go(p, 0, "Normal");
            Assert.Equal("SetTeamScene", p.Screen);
            Assert.Equal("神社后山(N)1/2", p.Find<SetTeamController>().TextBattleInfo.text);
            Assert.Equal("ATH0001,1,2", PlayerData.Instance.CurrUserGroup.GetData());
        }
    }

    /// <summary>Job 19: slots filled, swapped and emptied (move button on page 1) with totals; team tabs saved.</summary>
    [Fact]
    public void SlotsFillSwapEmptyAndTeamTabIsSaved()
    {
        using (Player p = Start())
        {
            Send(p, cb => ShopCommand.Instance.Execute("WELCOME2024", cb));
            MapSelectController sel = ToMapSelect(p);
            Pick(p, 1, "ATH0003");
            Assert.Equal(new[] { "ATH0001", "ATH0003" }, sel.MapCharIdList);
            Assert.Equal(new[] { "2", "53", "4", "20" }, new[] { sel.TextCharCount.text, sel.TextPower.text, sel.TextD.text, sel.TextF.text });
            Pick(p, 0, "ATH0003");
            Assert.Equal(new[] { "ATH0003", "ATH0001" }, sel.MapCharIdList);
            Assert.Equal("女仆", sel.MapCharInfoPanelArray[0].TextName.text);
            p.Do("call MapSelectController.OnBtnPanelClick 0");
            Assert.Equal(sel.ActorListMiniController.ImageBG.transform, sel.ActorListMiniController.MoveButton.transform.parent);
            p.Do("click MapSelectScene/ActorListMiniController/ImageBG/MoveButton");
            Assert.Equal(new[] { "ATH0001" }, sel.MapCharIdList);
            Assert.Equal(new[] { "1", "26" }, new[] { sel.TextCharCount.text, sel.TextPower.text });
            p.Do("call MapSelectController.OnBtnChangeTeamClick 2");
            Assert.Empty(sel.MapCharIdList);
            Assert.Equal(new[] { false, true, false }, sel.BtnTeamOnArray.Select(b => b.gameObject.activeSelf));
            p.Do("call MapSelectController.BackToMapScene");
            Press(p, Kids<MapItem>(p.Find<MapMainController>().TrfRoot)[0].BtnClick);
            Assert.Equal(2, sel.CurrTeamIndx);
            Assert.Equal("0", sel.TextCharCount.text);
        }
    }

    /// <summary>Job 19: only the map's difficulties are offered, the choice is saved, the loot count shown; go with no one or a barred character → message.</summary>
    [Fact]
    public void DifficultyOffersMapLevelsAndGoChecksTeam()
    {
        using (Player p = Start())
        {
            Send(p, cb => ShopCommand.Instance.Execute("WELCOME2024", cb));
            MapSelectController sel = ToMapSelect(p);
            DifficultyChoicePop pop = sel.DifficultyChoicePop;
            Func<string> levels = () => string.Join(",", pop.ImageNdArray.Select(i => i.sprite.name.Replace("mapselect_nd_", "")));
            Press(p, Kids<MapDataItem>(sel.TrfGroup)[0].BtnClick);
            Assert.Equal("easy_on,normal,hard_off,lunatic_off", levels());
            Assert.Equal("战利品:99/99", pop.TextCount.text);
            p.Do("call DifficultyChoicePop.OnDifficultyHardChoice", "call DifficultyChoicePop.OnDifficultyNormalChoice");
            Assert.Equal("easy,normal_on,hard_off,lunatic_off", levels());
            Assert.Equal(2, PlayerPrefs.GetInt("101currDif"));
            p.Do("call DifficultyChoicePop.CloseView");
            Press(p, Kids<MapDataItem>(sel.TrfGroup)[0].BtnClick);
            Assert.Equal("easy,normal_on,hard_off,lunatic_off", levels());
            p.Do("call MapSelectController.OnBtnChangeTeamClick 2", "call DifficultyChoicePop.OnBtnGoClick");
            Assert.Equal(GobleMessage.juesebugou, Notices(p));
            p.Do("call MapSelectController.OnBtnChangeTeamClick 1");
            Pick(p, 1, "ATH0003");
            p.Do("call DifficultyChoicePop.OnBtnGoClick");
            Assert.EndsWith(GobleMessage.jueseditujinzhi + "女仆", Notices(p));
            Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
            Assert.Equal("MapSelectScene", p.Screen);
        }
    }

    /// <summary>Job 20: members at their slots, dragged to swap and move; one item taken (chosen again drops it); BattleCommand → battle.</summary>
    [Fact]
    public void TeamSetupDragsItemAndStartsBattle()
    {
        using (Player p = Start())
        {
            string third = Recruit(p);
            ToMapSelect(p);
            Pick(p, 1, "ATH0002");
            Pick(p, 2, third);
            Go(p, 0);
            SetTeamController team = p.Find<SetTeamController>();
            Assert.Equal("ATH000101", team.ImageLeaderChar.sprite.name);
            DragCharItem a = team.TrfPointArray[0].GetComponentInChildren<DragCharItem>();
            DragCharItem b = team.TrfPointArray[1].GetComponentInChildren<DragCharItem>();
            Assert.Equal(new[] { "ATH000201", third + "01" }, new[] { a.ImageChar.sprite.name, b.ImageChar.sprite.name });
            p.Do("drag " + Num(p, a) + " " + Num(p, b), "wait 0.5");
            Assert.Equal(new[] { team.TrfPointArray[1], team.TrfPointArray[0] }, new[] { a.transform.parent, b.transform.parent });
            Assert.Equal(new[] { new Vector2(1, 0), new Vector2(1, 4) }, new[] { a.mappoint, b.mappoint });
            p.Do("drag " + Num(p, a) + " " + Num(p, team.TrfPointArray[4]), "wait 0.5");
            Assert.Equal(team.TrfPointArray[4], a.transform.parent);
            foreach (bool chosen in new[] { true, false, true })
            {
                p.Do("call SetTeamController.OpenEquipPop", "wait 0.1");
                List<WarehouseItem> items = Kids<WarehouseItem>(team.TrfItemRoot);
                Assert.Equal(new[] { "伤药", "力符" }, items.Select(i => i.TextName.text));
                Press(p, items[1].BtnClick);
                Assert.False(team.TrfUserItemPop.gameObject.activeSelf);
                Assert.Equal(chosen, team.ImageEquipIcon.gameObject.activeSelf);
            }
            Assert.Equal("12002", team.ImageEquipIcon.sprite.name);
            PlayerPrefs.SetInt("gameSpeed", 10);
            p.Do("call SetTeamController.BtnSubmitClick 1");
            p.Idle();
            Assert.Equal("BattleScene", p.Screen);
            BattleData data = PlayerData.Instance.BattleData;
            Assert.Contains(data.player, x => x.skinid == "ATH000201" && x.mappointx == 0 && x.mappointy == 3);
            Assert.IsType<BattleDataBuff>(data.battleDataList[0]);
            Assert.Equal(1, PlayerData.Instance.getUserEquipmentById("12002").countnumber);
        }
    }

    /// <summary>Job 20: too little food or faith is caught before the call; the server's codes 101 and 300 give their messages.</summary>
    [Fact]
    public void TeamSetupChecksFoodAndServerCodes()
    {
        using (Player p = Start())
        {
            ToMapSelect(p);
            Go(p, 0);
            PlayerData.Instance.UserResources.food = 5;
            p.Do("call SetTeamController.BtnSubmitClick 1");
            Assert.Equal(GobleMessage.qjziyuanbugou, Notices(p));
            Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
            PlayerData.Instance.UserResources.food = 500;
            SetServerFood(p, 5);
            p.Do("call SetTeamController.BtnSubmitClick 1");
            p.Idle();
            Assert.EndsWith("|" + GobleMessage.qjziyuanbugou, Notices(p));
            SetServerFood(p, 500);
            Send(p, cb => BanquetReadyCommand.Instance.Execute(PlayerData.Instance.getUserCardDataById("ATH0001"), GameData.Instance.getBanquet("1"), cb));
            p.Do("call SetTeamController.BtnSubmitClick 1");
            p.Idle();
            Assert.EndsWith(GobleMessage.qjduiwubudui, Notices(p));
            Assert.Equal("SetTeamScene", p.Screen);
        }
    }

    /// <summary>Job 21: the server's replay plays every entry between the quest dialogs; the result panel; continue runs the next stage, then stage selection; food, faith and progress kept.</summary>
    [Fact]
    public void BattleReplaysStagesPaysAndKeepsProgress()
    {
        using (Player p = Start())
        {
            ToMapSelect(p);
            Go(p, 0);
            BattleController b = p.Find<BattleController>();
            DialogPopWinController dialog = p.GM.DialogPopWinController;
            for (int stage = 1; stage <= 2; stage++)
            {
                PlayerPrefs.SetInt("gameSpeed", 10);
                p.Do("call SetTeamController.BtnSubmitClick 1");
                p.Idle();
                BattleData data = PlayerData.Instance.BattleData;
                List<BattleActor> all = data.player.Concat(data.enemys).ToList();
                Dictionary<int, int> hp = all.ToDictionary(x => x.tag, x => x.hp);
                if (stage == 1)
                {
                    p.WaitFor(() => dialog.gameObject.activeSelf);
                    Assert.Equal("00", b.P1.text);
                    p.Do("click GameManager/DialogPopWinController/SkipButton");
                    p.WaitFor(() => !dialog.gameObject.activeSelf);
                }
                p.WaitFor(() => dialog.gameObject.activeSelf || b.SettlementButton.gameObject.activeSelf, 30);
                if (stage == 1)
                {
                    Assert.Equal(GameData.Instance.getDialogGroup("1001_0_10101_1").dialogList[0].message, dialog.TextDialog.text);
                    Assert.False(b.SettlementButton.gameObject.activeSelf);
                    p.Do("click GameManager/DialogPopWinController/SkipButton");
                }
                foreach (object e in data.battleDataList)
                {
                    foreach (BattleDataDamageUnattack u in (e as BattleDataDamage)?.BattleDataDamageUnattacks ?? new List<BattleDataDamageUnattack>())
                    {
                        int a = ((BattleDataDamage)e).attackid;
                        hp[u.unattackid] = Math.Max(0, hp[u.unattackid] - (u.damagetype > 0 ? u.damage : 0));
                        hp[a] = Math.Max(0, hp[a] + u.vhp - u.rdamage);
                    }
                    foreach (BattleDataBuffUnattack u in (e as BattleDataBuff)?.BattleDataBuffUnattacks.Where(x => x.type == "hp_recover") ?? new BattleDataBuffUnattack[0])
                    {
                        hp[u.targetid] = Math.Min(all.First(x => x.tag == u.targetid).hpmax, hp[u.targetid] + int.Parse(u.value));
                    }
                }
                List<string> shown = all.Select(x => hp[x.tag] + "/" + x.hpmax).ToList();
                p.WaitFor(() => shown.SequenceEqual(Kids<BattleActorItem>(b.Actors).Select(x => x.HpText.text)));
                string points = (string)data.battleDataList.Last().GetType().GetField("points").GetValue(data.battleDataList.Last());
                Assert.Equal(points, b.P1.text + b.P2.text);
                Assert.Equal("battle_n_" + data.battleDataList.OfType<BattleDataRound>().Last().rounds % 10, b.N2.sprite.name);
                BattleSettlementItem result = b.SettlementButton.GetComponent<BattleSettlementItem>();
                Assert.True(result.Win.gameObject.activeSelf);
                Assert.False(result.Lose.gameObject.activeSelf);
                Assert.All(Kids<Transform>(result.ActorList), r => Assert.Equal(stage == 1 ? "+30" : "+40", r.Find("Exp").GetComponent<Text>().text));
                Assert.Equal(data.battleResult.settlement.userEquipments.Count, Kids<Image>(result.ItemList).Count);
                Press(p, b.SettlementButton);
                if (stage == 1)
                {
                    SetTeamController team = p.Find<SetTeamController>();
                    Assert.Equal("SetTeamScene", p.Screen);
                    Assert.Equal("神社后山(E)2/2", team.TextBattleInfo.text);
                    Assert.StartsWith(data.player[0].hp + "/", team.TextHpValue.text);
                }
            }
            Assert.Equal("MapSelectScene", p.Screen);
            Assert.True(Kids<MapDataItem>(p.Find<MapSelectController>().TrfGroup)[1].BtnClick.enabled);
            Send(p, cb => PlayerCommand.Instance.Execute(cb));
            Assert.Equal(new[] { 480, 96 }, new[] { PlayerData.Instance.UserResources.food, PlayerData.Instance.UserResources.faith });
            p.Do("call HomeTopController.OnBtnClick");
            Press(p, Kids<QuestItem>(Quests(p).TrfGroup)[0].BtnClick);
            Assert.Equal(GameData.Instance.getDialogGroup("1001_1").dialogList[0].message, dialog.TextDialog.text);
        }
    }

    /// <summary>Job 21: a replay with hits, a miss, a block, a crit, drain, recoil, a spell, buffs, rounds and points; a lost fight → stage selection.</summary>
    [Fact]
    public void ReplayShowsEveryEntryKindAndLossReturnsToStages()
    {
        using (Player p = Start())
        {
            BattleController b = Replay(p, 4);
            List<BattleActorItem> actors = Kids<BattleActorItem>(b.Actors);
            HashSet<string> seen = new HashSet<string>();
            p.WaitFor(() =>
            {
                for (int i = 0; i < actors.Count; i++)
                {
                    foreach (Transform t in Kids<Transform>(actors[i].canvas.transform).Where(t => t.name.EndsWith("(Clone)")))
                    {
                        Text text = t.GetComponents<Text>().FirstOrDefault();
                        seen.Add(i + t.name + ":" + (text != null ? text.text : t.GetComponents<Image>().FirstOrDefault()?.sprite?.name));
                    }
                }
                return b.SettlementButton.gameObject.activeSelf && actors[0].HpText.text == "135/140";
            });
            Assert.Equal(new[] { "135/140", "42/50", "35/60", "0/40" }, actors.Select(a => a.HpText.text));
            Assert.Empty(new[] { "0Recover(Clone):5", "0Recover(Clone):100", "0Decover(Clone):-5", "1None(Clone):8", "1BuffName(Clone):state_a_def",
                "1BuffName(Clone):state_m_atk_mel", "2None(Clone):10", "2Decover(Clone):3", "2Crit(Clone):12", "3None(Clone):50" }.Except(seen));
            Assert.Contains(seen, s => s.StartsWith("0Miss(Clone)"));
            Assert.Equal("星符", actors[1].SpellName.text);
            Assert.Equal("ATH000201", actors[1].ActorImage.sprite.name);
            Assert.Equal(new[] { "battle_n_1", "battle_n_2", "03", "02" }, new[] { b.N1.sprite.name, b.N2.sprite.name, b.P1.text, b.P2.text });
            p.WaitFor(() => actors[3].canvas.GetComponent<CanvasGroup>().alpha == 0);
            BattleSettlementItem result = b.SettlementButton.GetComponent<BattleSettlementItem>();
            Assert.True(result.Lose.gameObject.activeSelf);
            Assert.False(result.Win.gameObject.activeSelf);
            Assert.Equal("+0", Kids<Transform>(result.ActorList).Single().Find("Exp").GetComponent<Text>().text);
            Assert.Equal("x2", Kids<Image>(result.ItemList).Single().transform.Find("Number").GetComponent<Text>().text);
            Press(p, b.SettlementButton);
            Assert.Equal("MapSelectScene", p.Screen);
            Assert.Equal(1f, Time.timeScale);
        }
    }

    /// <summary>Job 21: the speed panel opens and closes; − and + step 0 to 3 (0 pauses), saved; a saved 0 starts the next fight at 1.</summary>
    [Fact]
    public void SpeedButtonsStepSaveAndPause()
    {
        using (Player p = Start())
        {
            BattleController b = Replay(p, 1);
            p.Do("click BattleScene/RunSeepdButton");
            Assert.True(b.RunSpeed.activeSelf);
            p.Do("click BattleScene/RunSeepdButton");
            Assert.False(b.RunSpeed.activeSelf);
            p.Do("click BattleScene/RunSeepdButton", "click BattleScene/RunSpeed/AddButton", "click BattleScene/RunSpeed/AddButton",
                "click BattleScene/RunSpeed/AddButton");
            Assert.Equal(new object[] { "battle_kszd_s3", 3, 3f }, new object[] { b.SpeedImage.sprite.name, PlayerPrefs.GetInt("gameSpeed"), Time.timeScale });
            for (int i = 0; i < 4; i++)
            {
                p.Do("click BattleScene/RunSpeed/MinButton");
            }
            Assert.Equal(new object[] { "battle_kszd_s0", 0, 0f }, new object[] { b.SpeedImage.sprite.name, PlayerPrefs.GetInt("gameSpeed"), Time.timeScale });
            p.Do("wait 1");
            Assert.Equal(new[] { "00", "battle_n_0" }, new[] { b.P1.text, b.N2.sprite.name });
            p.GM.LoadScene("BattleScene");
            Assert.Equal(new object[] { "battle_kszd_s1", 1f }, new object[] { b.SpeedImage.sprite.name, Time.timeScale });
            p.WaitFor(() => b.N2.sprite.name == "battle_n_1");
        }
    }

    /// <summary>Job 22: camera size from the screen, the click burst and drag trail, a list drop that barely moved clicks the pressed button.</summary>
    [Fact]
    public void CameraClickTrailAndListDrop()
    {
        using (Player p = Start())
        {
            Assert.Equal(3f, Camera.main.orthographicSize);
            ClickMoveEffect fx = p.Find<ClickMoveEffect>();
            Func<Vector3, Vector3> world = v => { Vector3 w = fx.MyCamera.ScreenToWorldPoint(v); w.z = 0; return w; };
            Vector3 from = new Vector3(100, 200, 0), to = new Vector3(400, 300, 0);
            Input.SetPointer(true, from);
            EngineLoop.Frame();
            Assert.True(fx.ClickEffect.isPlaying && fx.MoveEffect.isPlaying);
            Assert.Equal(world(from), fx.ClickEffect.transform.localPosition);
            Input.SetPointer(true, to);
            EngineLoop.Frame();
            Assert.Equal(world(to), fx.MoveEffect.transform.localPosition);
            Input.SetPointer(false, to);
            EngineLoop.Frame();
            Assert.False(fx.MoveEffect.isPlaying);
            QuestController q = Quests(p);
            List<QuestItem> rows = Kids<QuestItem>(q.TrfGroup);
            p.Do("drag " + Num(p, rows[0].BtnClick) + " " + Num(p, rows[1].BtnClick));
            p.Idle();
            Assert.Equal(1, rows[0].userQuests.acceptflag);
            Input.SetPointer(true, Vector3.zero);
            EngineLoop.Frame();
            q.TrfGroup.localPosition += new Vector3(30, 0, 0);
            q.TrfGroup.GetComponent<ContentTool>().OnDrop(new PointerEventData { lastPress = rows[2].BtnClick.gameObject });
            Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
            Assert.Equal(0, rows[2].userQuests.acceptflag);
        }
    }

    /// <summary>Job 22: the battle's hit effects are placed at their targets and played; EfficeScript.End hides an effect, then removes it.</summary>
    [Fact]
    public void HitEffectsArePlacedPlayedAndEnd()
    {
        using (Player p = Start())
        {
            BattleController b = Replay(p, 4);
            List<BattleActorItem> actors = Kids<BattleActorItem>(b.Actors);
            p.WaitFor(() => b.SettlementButton.gameObject.activeSelf);
            Func<string, List<EfficeScript>> made = n => Kids<EfficeScript>(b.EfficManager.transform).Where(e => e.name == n + "(Clone)").ToList();
            Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { "Zhan", "Da", "Block", "Fire" }.Select(n => made(n).Count));
            Assert.All(new[] { "Zhan", "Da", "Block", "Fire" }, n => Assert.All(made(n), e => Assert.Equal(n, e.GetComponent<Animator>().state)));
            EfficeScript zhan = made("Zhan")[0];
            Assert.Equal(actors[2].transform.position + new Vector3(0, -0.2f, -0.1f), zhan.transform.position);
            Assert.False(zhan.GetComponent<SpriteRenderer>().flipX);
            Assert.All(made("Da"), e => Assert.True(e.GetComponent<SpriteRenderer>().flipX));
            Assert.Equal(new[] { actors[2].transform.position.x, actors[3].transform.position.x }, made("Fire").Select(f => f.transform.position.x));
            p.Do("call " + Num(p, zhan) + " EfficeScript.End x");
            Assert.False(zhan.gameObject.activeSelf);
            Assert.False(zhan == null);
            p.WaitFor(() => zhan == null);
        }
    }
}
