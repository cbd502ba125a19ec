using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AdventureTests
{
    private const string Skip = "click GameManager/DialogPopWinController/SkipButton";

    private static PlayerData Data
    {
        get { return PlayerData.Instance; }
    }

    /// <summary>
    /// Logs in at ten times normal speed so the login and the skipped dialog finish quickly, then
    /// sets the time scale back to 1 before the test starts.
    /// </summary>
    private static Player Start()
    {
        Player p = new Player();
        Time.timeScale = 10;
        p.LogIn().Do(Skip, "wait 0.1");
        Time.timeScale = 1;
        return p;
    }

    /// <summary>
    /// Runs one client command and blocks until its callback fires. The callback also hides the
    /// wait pop-up so later clicks reach the screen. Fails unless the command returned code "1".
    /// </summary>
    private static void Send(Player p, Action<NetCallBackAction> exec)
    {
        string got = null;
        exec((code, objects) => { got = code; GameManager.Instance.WaitPopwinController.gameObject.SetActive(false); });
        p.WaitFor(() => got != null);
        Assert.Equal("1", got);
    }

    /// <summary>
    /// Texts of the visible notices, in child order, joined with "|"; the assertions use EndsWith
    /// when an earlier notice is still showing.
    /// </summary>
    private static string Notices(Player p)
    {
        return string.Join("|", Kids<SystemPointController>(p.GM.SystemPoint.transform).Select(s => s.Text.text));
    }

    /// <summary>
    /// Only direct children are returned, in sibling order, and only those whose own activeSelf is
    /// true and that carry a T; inactive rows or pooled clones are skipped.
    /// </summary>
    private static List<T> Kids<T>(Component c) where T : Component
    {
        Transform t = c.transform;
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i)).Where(k => k != null && k.gameObject.activeSelf)
            .Select(k => k.GetComponent<T>()).Where(k => k != null).ToList();
    }

    /// <summary>
    /// Builds a pre-order list of the GameManager tree, the root first and then active children
    /// depth-first, and returns the 1-based position of c in it. That position is what the "click",
    /// "drag" and "call N" steps take. The result is 0 when c is not in an active branch.
    /// </summary>
    private static int Num(Player p, Component c)
    {
        List<Transform> all = new List<Transform>();
        Action<Transform> walk = null;
        walk = t =>
        {
            all.Add(t);
            Kids<Transform>(t).ForEach(walk);
        };
        walk(p.GM.transform);
        p.Do("show");
        return all.IndexOf(c.transform) + 1;
    }

    /// <summary>
    /// The submit handler is called with argument 1, and Idle lets the resulting server call and
    /// scene change settle before anything is checked.
    /// </summary>
    private static void Submit(Player p)
    {
        p.Do("call SetTeamController.BtnSubmitClick 1");
        p.Idle();
    }

    private static void Press(Player p, Component c)
    {
        p.Do("click " + Num(p, c));
        p.Idle();
    }

    private static List<QuestItem> Rows(Player p)
    {
        return Kids<QuestItem>(p.Find<QuestController>().TrfGroup);
    }

    /// <summary>
    /// One "questsid:digit" entry per visible quest row, where the digit is the last character of
    /// the row's state sprite name; for example "1001:0,2001:0".
    /// </summary>
    private static string States(Player p)
    {
        return string.Join(",", Rows(p).Select(r => r.userQuests.questsid + ":" + r.ImageState.sprite.name.Last()));
    }

    /// <summary>
    /// From the home screen the first step is an empty command; from anywhere else the top button
    /// returns home first. The quest screen is then opened with two calls.
    /// </summary>
    private static void Quests(Player p)
    {
        p.Do(p.Screen == "HomeScene" ? "" : "call HomeTopController.OnBtnClick");
        p.Idle();
        p.Do("call HomeMainController.QuestScene", "call HomeMainController.QuestScene");
        p.Idle();
    }

    /// <summary>
    /// Accepts quest 1001 first because the map only opens after that quest. It then presses the
    /// first map group and returns the stage selector.
    /// </summary>
    private static MapSelectController ToMapSelect(Player p)
    {
        Send(p, cb => AcceptUserQuestsCommand.Instance.Execute(Data.getUserQuest("1001"), cb));
        p.Do("call HomeMainController.MapScene");
        Press(p, Kids<MapItem>(p.Find<MapMainController>().TrfRoot)[0].BtnClick);
        return p.Find<MapSelectController>();
    }

    /// <summary>
    /// The team's card ids followed by the count, power, D and F texts. For example,
    /// "ATH0001,1,26,2,10" is one card with power 26.
    /// </summary>
    private static string Totals(MapSelectController s)
    {
        return string.Join(",", s.MapCharIdList.Append(s.TextCharCount.text).Append(s.TextPower.text).Append(s.TextD.text).Append(s.TextF.text));
    }

    /// <summary>
    /// Opens the slot's picker and finds the first mini head whose sprite name starts with cardId.
    /// First throws when no such head is listed. The ButtonClick call is sent to the head's parent,
    /// the object that carries CharHeadMiniController.
    /// </summary>
    private static void Pick(Player p, int slot, string cardId)
    {
        p.Do("call MapSelectController.OnBtnPanelClick " + slot);
        Image head = Kids<CharHeadMiniController>(p.Find<MapSelectController>().ActorListMiniController.ImageBG)
            .Select(h => h.ImageCharHead).First(h => h.sprite.name.StartsWith(cardId));
        p.Do("call " + Num(p, head.transform.parent) + " CharHeadMiniController.ButtonClick");
    }

    private static List<MapDataItem> Stages(Player p)
    {
        return Kids<MapDataItem>(p.Find<MapSelectController>().TrfGroup);
    }

    /// <summary>
    /// Always opens the first stage and waits until the team setup scene has loaded.
    /// </summary>
    private static void Go(Player p, string difficulty = "Easy")
    {
        Press(p, Stages(p)[0].BtnClick);
        p.Do("call DifficultyChoicePop.OnDifficulty" + difficulty + "Choice", "call DifficultyChoicePop.OnBtnGoClick");
        p.WaitFor(() => p.Screen == "SetTeamScene");
        p.Idle();
    }

    /// <summary>
    /// Readies a banquet of the given type for card ATH0001; the tests then run BanquetFastCommand
    /// and BanquetSubmitCommand to finish it.
    /// </summary>
    private static void Banquet(Player p, string type)
    {
        Send(p, cb => BanquetReadyCommand.Instance.Execute(Data.getUserCardDataById("ATH0001"), GameData.Instance.getBanquet(type), cb));
    }

    /// <summary>
    /// "win" or "lose", followed by the "Exp" text of each active actor entry and the "Number" text
    /// of each active item entry. The replay test's one card and one equipment give "lose+0x2".
    /// </summary>
    private static string Result(BattleController b)
    {
        BattleSettlementItem r = b.SettlementButton.GetComponent<BattleSettlementItem>();
        return (r.Win.gameObject.activeSelf ? "win" : "lose")
            + string.Concat(Kids<Transform>(r.ActorList).Concat(Kids<Transform>(r.ItemList)).Select(t => (t.Find("Exp") ?? t.Find("Number")).GetComponent<Text>().text));
    }

    /// <summary>
    /// A null cskin copies skin, while an empty string is kept as given; the replay test passes ""
    /// for tag 11.
    /// </summary>
    private static BattleActor A(int tag, string skin, int hp, int max, int x, int y, string cskin = null)
    {
        return new BattleActor { tag = tag, skinid = skin, cskinid = cskin ?? skin, hp = hp, hpmax = max, mappointx = x, mappointy = y };
    }

    /// <summary>
    /// Reads every six values as one hit: target id, attack type, damage, damage type, vhp and
    /// rdamage. Pass a multiple of six values. D(10, "0101", 0,1002,0,0,0,0, 1,1002,8,2,0,3) gives
    /// a zero-damage hit on tag 0 and an 8-damage hit on tag 1 with rdamage 3.
    /// </summary>
    private static BattleDataDamage D(int id, string points, params int[] u)
    {
        return new BattleDataDamage { attackid = id, points = points, BattleDataDamageUnattacks = u.Chunk(6).Select(v => new BattleDataDamageUnattack
            { unattackid = v[0], attacktype = v[1], damage = v[2], damagetype = v[3], vhp = v[4], rdamage = v[5] }).ToList() };
    }

    /// <summary>
    /// Loads the battle scene with hand-made replay data instead of a server answer. The data
    /// covers rounds, actor turns, damage, a spell and buffs, and the result is a loss with one
    /// card and one item. Game speed is set to 4 before the scene loads.
    /// </summary>
    private static BattleController Play(Player p)
    {
        // Each buff string is "target type value". The target comes from the first character as a
        // digit, so only targets 0 to 9 fit.
        Data.BattleData = new BattleData
        {
            mapItem = new MapItemData(),
            player = new List<BattleActor> { A(0, "ATH000101", 100, 140, 1, 2), A(1, "ATH000201", 50, 50, 2, 3) },
            enemys = new List<BattleActor> { A(10, "E004", 60, 60, 0, 2), A(11, "E001", 40, 40, 1, 3, "") },
            battleDataList = new List<object>
            {
                new BattleDataRound { rounds = 1, points = "0000" }, new BattleDataActor { actorid = 0, points = "0000" },
                D(0, "0100", 10, 1001, 10, 1, 5, 0), new BattleDataActor { actorid = 10, points = "0100" },
                D(10, "0101", 0, 1002, 0, 0, 0, 0, 1, 1002, 8, 2, 0, 3), new BattleDataRound { rounds = 12, points = "0101" },
                new BattleDataSpell { attackid = 1, points = "0001", spellname = "S" }, D(1, "0001", 10, 3001, 12, 3, 0, 0, 11, 3001, 50, 1, 0, 0),
                new BattleDataBuff { attackid = 0, points = "0302", BattleDataBuffUnattacks = new[] { "0 hp_recover 100", "0 hp_recover -5", "1 def 5",
                    "1 atk_mel -3", "1 point_recover 2" }.Select(x => x.Split(' ')).Select(x => new BattleDataBuffUnattack { targetid = x[0][0] - '0', type = x[1],
                    value = x[2] }).ToList() },
            },
            battleResult = new BattleResult { userCardDatas = new List<UserCardData> { Data.getUserCardDataById("ATH0001") },
                settlement = new Settlement { userEquipments = new List<UserEquipment> { new UserEquipment { equipmentid = "13001", addnumber = 2 } } } },
        };
        Data.CurrUserGroup = Data.getUserGroupById(1);
        Data.CurrMapData = GameData.Instance.getMapGroupDataList()[0];
        PlayerPrefs.SetInt("gameSpeed", 4);
        p.GM.LoadScene("BattleScene");
        return p.Find<BattleController>();
    }

    /// <summary>Order, filters saved, accept → `id_0`, hand in → pop-up → reload, cancel; 1001 opens the map.</summary>
    [Fact]
    public void QuestsAcceptHandInAndReload()
    {
        using Player p = Start();
        Quests(p);
        // The four quests arrive in id order, none accepted.
        Assert.Equal("1001:0,2001:0,3001:0,4001:0", States(p));
        Assert.Equal("初次委托300", Rows(p)[0].TextName.text + Rows(p)[0].TextResGold.text);
        for (int i = 0; i < 4; i++)
        {
            // Toggles 1, 3, 4 and 5 each hide one quest. i + 1 + "001" adds first and then
            // concatenates, so i = 2 checks that "4" hides "3001". Each toggle is clicked again to
            // restore the full list.
            p.Do("click QuestScene/toggle" + "1345"[i]);
            Assert.Equal(3, Rows(p).Count);
            Assert.DoesNotContain(i + 1 + "001", States(p));
            p.Do("click QuestScene/toggle" + "1345"[i]);
        }
        // The fourth row (4001) is accepted before the first (1001). Only the 1001 acceptance
        // shows a dialog, which is then skipped.
        Press(p, Rows(p)[3].BtnClick);
        Press(p, Rows(p)[0].BtnClick);
        Assert.Equal("后山出现了很多毛玉，去清理一下吧。", p.GM.DialogPopWinController.TextDialog.text);
        p.Do(Skip);
        Assert.Equal("1001:1,2001:0,3001:0,4001:1", States(p));
        Quests(p);
        // After the screen reloads, 4001 has state 2 and is listed first.
        Assert.Equal("4001:2,1001:1,2001:0,3001:0", States(p));
        Press(p, Rows(p)[0].BtnClick);
        SettlementPopwinController s = p.GM.SettlementPopwinController;
        Assert.Equal("50", s.TextGold.text);
        // The settlement pop-up needs two action clicks, each after a 0.35 s wait, before it
        // closes.
        p.Do("wait 0.35", "call SettlementPopwinController.OnActionButtonClick", "wait 0.35", "call SettlementPopwinController.OnActionButtonClick");
        p.WaitFor(() => !s.gameObject.activeSelf);
        p.Idle();
        Assert.Equal("1001:1,2001:0,3001:0", States(p));
        // Toggle 4 hides 3001. Only 1001 and 2001 are left after the reload, which shows that the
        // filter survives a reload.
        p.Do("click QuestScene/toggle4");
        Quests(p);
        // The second press on 2001 undoes the acceptance, and the reload shows it as 0 again.
        Press(p, Rows(p)[1].BtnClick);
        Assert.Equal("1001:1,2001:1", States(p));
        Press(p, Rows(p)[1].BtnClick);
        Quests(p);
        Assert.Equal("1001:1,2001:0", States(p));
        p.Do("call HomeTopController.OnBtnClick", "call HomeMainController.MapScene");
        Assert.Equal("MapScene", p.Screen);
    }

    /// <summary>Jobs 18, 19: groups placed, locked does nothing, open → stages in order, next locked, totals; go → team setup; back.</summary>
    [Fact]
    public void MapStagesAndGoToTeamSetup()
    {
        using Player p = Start();
        ToMapSelect(p);
        p.Do("call MapSelectController.BackToMapScene", "wait 0.1");
        List<MapItem> groups = Kids<MapItem>(p.Find<MapMainController>().TrfRoot);
        // The group positions and title sprites come from the map data; the second group uses its
        // "_on" sprite.
        Assert.Equal(new[] { new Vector2(-200, 100), new Vector2(150, -50) }, groups.Select(g => g.RectTrf.anchoredPosition));
        Assert.Equal(new[] { "mapselect_1", "mapselect_2_on" }, groups.Select(g => g.ImageTxt.sprite.name));
        // Pressing the second group leaves the screen on MapScene.
        Press(p, groups[1].BtnClick);
        Assert.Equal("MapScene", p.Screen);
        Press(p, groups[0].BtnClick);
        MapSelectController sel = p.Find<MapSelectController>();
        // Each stage's mapid followed by its button's enabled flag: stage 101 can be played, and
        // 102 cannot yet.
        Assert.Equal("101True102False", string.Concat(Stages(p).Select(s => s.data.mapid + s.BtnClick.enabled)));
        // A disabled stage does not open the difficulty pop-up.
        Press(p, Stages(p)[1].BtnClick);
        Assert.False(sel.DifficultyChoicePop.gameObject.activeSelf);
        Assert.Equal("ATH0001,1,26,2,10", Totals(sel));
        Go(p, "Normal");
        Assert.Equal("神社后山(N)1/2", p.Find<SetTeamController>().TextBattleInfo.text);
        Assert.Equal("ATH0001,1,2", Data.CurrUserGroup.GetData());
        p.Do("call SetTeamController.BackToMap", "call MapMainController.CloseView");
        Assert.Equal("HomeScene", p.Screen);
    }

    /// <summary>Slots filled, swapped, emptied; tab saved; offered difficulties, choice saved; empty or barred team → message.</summary>
    [Fact]
    public void SlotsTabsDifficultyAndGoChecks()
    {
        using Player p = Start();
        // The shop code is redeemed first so that ATH0003 appears among the heads Pick looks in.
        Send(p, cb => ShopCommand.Instance.Execute("WELCOME2024", cb));
        MapSelectController sel = ToMapSelect(p);
        Pick(p, 1, "ATH0003");
        Assert.Equal("ATH0001,ATH0003,2,53,4,20", Totals(sel));
        // Picking a card that is already on the team into another slot moves it, so the order
        // becomes ATH0003, ATH0001.
        Pick(p, 4, "ATH0001");
        Assert.Equal("ATH0003,ATH0001,2,53,4,20", Totals(sel));
        Pick(p, 0, "ATH0003");
        Assert.Equal("ATH0003,ATH0001,2,53,4,20", Totals(sel));
        // With slot 0 selected, the move button sits under the picker's ImageBG; clicking it
        // empties the slot and leaves ATH0001 alone.
        p.Do("call MapSelectController.OnBtnPanelClick 0");
        Assert.Equal("ImageBG", sel.ActorListMiniController.MoveButton.transform.parent.name);
        p.Do("click MapSelectScene/ActorListMiniController/ImageBG/MoveButton");
        Assert.Equal("ATH0001,1,26,2,10", Totals(sel));
        p.Do("call MapSelectController.OnBtnChangeTeamClick 2");
        Assert.Equal(new[] { false, true, false }, sel.BtnTeamOnArray.Select(b => b.gameObject.activeSelf));
        // The empty team leaves string.Join with only the four zero totals. The tab index saved in
        // PlayerPrefs is appended to the same string.
        Assert.Equal("0,0,0,0" + 2, Totals(sel) + PlayerPrefs.GetInt("userGroupIndex"));
        DifficultyChoicePop pop = sel.DifficultyChoicePop;
        // Difficulty sprite names from character 13 onward plus the loot count text.
        Func<string> levels = () => string.Join(",", pop.ImageNdArray.Select(i => i.sprite.name.Substring(13))) + pop.TextCount.text;
        Press(p, Stages(p)[0].BtnClick);
        Assert.Equal("easy_on,normal,hard_off,lunatic_off战利品:99/99", levels());
        // Hard is offered as "_off", so the choice lands on Normal, and PlayerPrefs keeps 2 for
        // stage 101.
        p.Do("call DifficultyChoicePop.OnDifficultyHardChoice", "call DifficultyChoicePop.OnDifficultyNormalChoice");
        Assert.Equal("easy,normal_on,hard_off,lunatic_off战利品:99/99" + 2, levels() + PlayerPrefs.GetInt("101currDif"));
        // Go with the empty team adds the first notice. After switching to tab 1, ATH0003 gets the
        // second notice followed by its name, and Notices joins the two.
        p.Do("call DifficultyChoicePop.OnBtnGoClick", "call MapSelectController.OnBtnChangeTeamClick 1");
        Pick(p, 1, "ATH0003");
        p.Do("call DifficultyChoicePop.OnBtnGoClick");
        Assert.Equal(GobleMessage.juesebugou + "|" + GobleMessage.jueseditujinzhi + "女仆", Notices(p));
    }

    /// <summary>Slots, drag to swap or move; one item, again drops it; low food, 101, 300 → messages; → battle.</summary>
    [Fact]
    public void TeamSetupDragsItemAndStartsBattle()
    {
        using Player p = Start();
        Send(p, cb => ShopCommand.Instance.Execute("WELCOME2024", cb));
        // Two banquets, types 1 and 3, are each readied, sped up and submitted; the last card in
        // the list then becomes the third pick.
        foreach (string type in new[] { "1", "3" })
        {
            Banquet(p, type);
            Send(p, cb => BanquetFastCommand.Instance.Execute(cb));
            Send(p, cb => BanquetSubmitCommand.Instance.Execute(cb));
        }
        string third = Data.getUserCardData().Last().cardId;
        ToMapSelect(p);
        Pick(p, 1, "ATH0002");
        Pick(p, 2, third);
        Go(p);
        SetTeamController team = p.Find<SetTeamController>();
        Transform[] at = team.TrfPointArray;
        DragCharItem a = at[0].GetComponentInChildren<DragCharItem>(), b = at[1].GetComponentInChildren<DragCharItem>();
        Assert.Equal("ATH000101ATH000201", team.ImageLeaderChar.sprite.name + a.ImageChar.sprite.name);
        // Dragging slot a onto slot b swaps their parents, and a's map point becomes (1, 0).
        p.Do("drag " + Num(p, a) + " " + Num(p, b), "wait 0.5");
        Assert.Equal(new object[] { at[1], at[0], new Vector2(1, 0) }, new object[] { a.transform.parent, b.transform.parent, a.mappoint });
        p.Do("drag " + Num(p, a) + " " + Num(p, at[4]), "wait 0.5");
        Assert.Equal(at[4], a.transform.parent);
        // The same item is chosen three times. The pop-up always closes, and the equip icon goes
        // on, off, then on again.
        foreach (bool chosen in new[] { true, false, true })
        {
            p.Do("call SetTeamController.OpenEquipPop", "wait 0.1");
            Press(p, Kids<WarehouseItem>(team.TrfItemRoot)[1].BtnClick);
            Assert.Equal(new[] { false, chosen }, new[] { team.TrfUserItemPop.gameObject.activeSelf, team.ImageEquipIcon.gameObject.activeSelf });
        }
        // With only 29 food on the client, submit shows a notice and no battle data is created.
        Data.UserResources.food = 29;
        Submit(p);
        Assert.Equal(GobleMessage.qjziyuanbugou, Notices(p));
        Assert.Null(Data.BattleData);
        Data.UserResources.food = 300;
        // Reaches the server's private per-account state to set its food to 29 while the client
        // shows 300. The server then refuses, and its notice is appended after the earlier one.
        dynamic me = ((dynamic)typeof(GameServer.Game).GetField("players", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.Server.Game))["tester01"];
        me.Food = 29;
        Submit(p);
        Assert.EndsWith("|" + GobleMessage.qjziyuanbugou, Notices(p));
        me.Food = 300;
        // A banquet readied for ATH0001 puts it in a state the team check refuses; finishing the
        // banquet clears that, and the next submit starts the battle.
        Banquet(p, "1");
        Submit(p);
        Assert.EndsWith(GobleMessage.qjduiwubudui, Notices(p));
        Send(p, cb => BanquetFastCommand.Instance.Execute(cb));
        Send(p, cb => BanquetSubmitCommand.Instance.Execute(cb));
        Submit(p);
        BattleData data = Data.BattleData;
        Assert.Equal("BattleScene", p.Screen);
        // The card dragged onto point 4 starts the battle at map point (0, 3).
        Assert.Contains(data.player, x => x.skinid == "ATH000201" && x.mappointx == 0 && x.mappointy == 3);
        Assert.IsType<BattleDataBuff>(data.battleDataList[0]);
    }

    /// <summary>The server's replays between quest dialogs; results; next stage, then stages; paid; kept.</summary>
    [Fact]
    public void BattleReplaysStagesPaysAndKeepsProgress()
    {
        using Player p = Start();
        Banquet(p, "1");
        Send(p, cb => BanquetFastCommand.Instance.Execute(cb));
        Send(p, cb => BanquetSubmitCommand.Instance.Execute(cb));
        ToMapSelect(p);
        Pick(p, 1, "ATH0002");
        Go(p);
        BattleController b = p.Find<BattleController>();
        GameObject dialog = p.GM.DialogPopWinController.gameObject;
        // Speed 10 shortens the replays; the wait at the settlement step allows up to 30.
        PlayerPrefs.SetInt("gameSpeed", 10);
        for (int stage = 1; stage <= 2; stage++)
        {
            Submit(p);
            BattleData data = Data.BattleData;
            List<BattleActor> all = data.player.Concat(data.enemys).ToList();
            // HP by tag before the replay, later reduced by every hit's damage and floored at 0,
            // to give the bars the replay should end on.
            Dictionary<int, int> hp = all.ToDictionary(x => x.tag, x => x.hp);
            if (stage == 1)
            {
                // In stage 1 a quest dialog appears before the replay starts, with the point
                // display at "00".
                p.WaitFor(() => dialog.activeSelf);
                Assert.Equal("00", b.P1.text);
                p.Do(Skip);
                p.WaitFor(() => !dialog.activeSelf);
            }
            p.WaitFor(() => dialog.activeSelf || b.SettlementButton.gameObject.activeSelf, 30);
            // Only stage 1 shows a second dialog before the settlement button.
            Assert.Equal(stage == 1, dialog.activeSelf && !b.SettlementButton.gameObject.activeSelf);
            p.Do(stage == 1 ? Skip : "");
            foreach (BattleDataDamageUnattack u in data.battleDataList.OfType<BattleDataDamage>().SelectMany(d => d.BattleDataDamageUnattacks))
            {
                hp[u.unattackid] = Math.Max(0, hp[u.unattackid] - u.damage);
            }
            p.WaitFor(() => all.Select(x => hp[x.tag] + "/" + x.hpmax).SequenceEqual(Kids<BattleActorItem>(b.Actors).Select(x => x.HpText.text)));
            // The final point display matches the points string of the last replay entry.
            Assert.Equal(((dynamic)data.battleDataList.Last()).points, b.P1.text + b.P2.text);
            // The experience rises by stage, "+30" after stage 1 and "+40" after stage 2.
            Assert.StartsWith("win+" + (20 + stage * 10), Result(b));
            Press(p, b.SettlementButton);
            // After stage 1 the settlement leads to team setup for stage 2/2; after stage 2 it
            // returns to the stage list.
            Assert.EndsWith(stage == 1 ? "2/2SetTeamScene" : "MapSelectScene", p.Find<SetTeamController>().TextBattleInfo.text + p.Screen);
        }
        Assert.True(Stages(p)[1].BtnClick.enabled);
        Assert.Equal("ATH0001,ATH0002", string.Join(",", p.Find<MapSelectController>().MapCharIdList));
        // Refreshes the player so that the food and faith paid out by both battles appear in
        // UserResources.
        Send(p, cb => PlayerCommand.Instance.Execute(cb));
        Assert.Equal("360,94", Data.UserResources.food + "," + Data.UserResources.faith);
        Quests(p);
        Press(p, Rows(p)[0].BtnClick);
        Assert.Equal("辛苦了，这是报酬。", p.GM.DialogPopWinController.TextDialog.text);
    }

    /// <summary>Jobs 21, 22: each kind of entry shown; hit effects placed, played, ended by their clips (hidden, then removed); speed saved; a loss → stages.</summary>
    [Fact]
    public void ReplayShowsEveryEntryWithItsEffects()
    {
        using Player p = Start();
        BattleController b = Play(p);
        List<BattleActorItem> actors = Kids<BattleActorItem>(b.Actors);
        HashSet<string> seen = new HashSet<string>();
        Dictionary<EfficeScript, Vector3> shown = new Dictionary<EfficeScript, Vector3>();
        HashSet<EfficeScript> hidden = new HashSet<EfficeScript>();
        Transform effects = b.EfficManager.transform;
        // Each polling pass records every effect clone: its first active position, and whether it
        // was ever seen hidden. It also records each actor's clone overlays by actor index, clone
        // name and text or sprite name. Waiting stops once the settlement shows and actor 0 reads
        // 135/140.
        p.WaitFor(() =>
        {
            foreach (EfficeScript e in Enumerable.Range(0, effects.childCount).Select(i => effects.GetChild(i).GetComponent<EfficeScript>())
                .Where(e => e != null && e.name.EndsWith("(Clone)")))
            {
                if (e.gameObject.activeSelf)
                {
                    shown.TryAdd(e, e.transform.position);
                }
                else
                {
                    hidden.Add(e);
                }
            }
            for (int i = 0; i < actors.Count; i++)
            {
                foreach (Transform t in Kids<Transform>(actors[i].canvas).Where(t => t.name.EndsWith("(Clone)")))
                {
                    seen.Add(i + t.name + (t.GetComponents<Text>().FirstOrDefault()?.text ?? t.GetComponents<Image>().FirstOrDefault()?.sprite.name));
                }
            }
            return b.SettlementButton.gameObject.activeSelf && actors[0].HpText.text == "135/140";
        });
        // From the scripted hits, for example, tag 1 loses 8 (50 to 42) and tag 11 takes 50
        // against 40 and shows 0.
        Assert.Equal(new[] { "135/140", "42/50", "35/60", "0/40" }, actors.Select(a => a.HpText.text));
        Assert.Empty(new[] { "0Miss(Clone)", "0Recover(Clone)5", "0Recover(Clone)100", "0Decover(Clone)-5", "1None(Clone)8", "1BuffName(Clone)state_a_def",
            "1BuffName(Clone)state_m_atk_mel", "2None(Clone)10", "2Decover(Clone)3", "2Crit(Clone)12", "3None(Clone)50" }.Except(seen));
        Assert.Equal("SATH000201battle_n_1battle_n_20302", actors[1].SpellName.text + actors[1].ActorImage.sprite.name + b.N1.sprite.name + b.N2.sprite.name
            + b.P1.text + b.P2.text);
        p.WaitFor(() => actors[3].canvas.GetComponent<CanvasGroup>().alpha == 0);
        // A destroyed Unity object compares equal to null, so this waits until every effect that
        // was shown has been removed. The next line checks that each one was hidden first.
        p.WaitFor(() => shown.Keys.All(e => e == null));
        Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { "Zhan", "Da", "Block", "Fire" }.Select(n => shown.Keys.Count(e => e.name == n + "(Clone)")));
        Assert.True(hidden.SetEquals(shown.Keys));
        // The "Zhan" hit effect was placed at the third actor's position, offset by -0.2 on y and
        // -0.1 on z.
        Assert.Equal(actors[2].transform.position + new Vector3(0, -0.2f, -0.1f), shown.First(e => e.Key.name == "Zhan(Clone)").Value);
        Assert.Equal("lose+0x2", Result(b));
        // Panel visibility, speed sprite name, saved speed and time scale joined into one string.
        Func<string> speed = () => b.RunSpeed.activeSelf + b.SpeedImage.sprite.name + PlayerPrefs.GetInt("gameSpeed") + Time.timeScale;
        p.Do("click BattleScene/RunSeepdButton", "click BattleScene/RunSpeed/AddButton");
        Assert.Equal("Truebattle_kszd_s333", speed());
        p.Do(Enumerable.Repeat("click BattleScene/RunSpeed/MinButton", 4).Append("click BattleScene/RunSeepdButton").ToArray());
        Assert.Equal("Falsebattle_kszd_s000", speed());
        Press(p, b.SettlementButton);
        // Leaving the battle puts the time scale back to 1.
        Assert.Equal("MapSelectScene1", p.Screen + Time.timeScale);
        p.GM.LoadScene("BattleScene");
        Assert.Equal("Falsebattle_kszd_s101", speed());
    }

    /// <summary>Camera size, click burst and drag trail, a list drop that barely moved clicks the pressed button.</summary>
    [Fact]
    public void CameraClickTrailAndListDrop()
    {
        using Player p = Start();
        Assert.Equal(3f, Camera.main.orthographicSize);
        ClickMoveEffect fx = p.Find<ClickMoveEffect>();
        // The pointer is pressed at screen point (400, 300). The click effect is expected at that
        // point's world x and y, with z set to 0.
        Vector3 to = new Vector3(400, 300, 0), world = fx.MyCamera.ScreenToWorldPoint(to);
        Input.SetPointer(true, to);
        EngineLoop.Frame();
        Assert.True(fx.ClickEffect.isPlaying && fx.MoveEffect.isPlaying);
        Assert.Equal(new Vector3(world.x, world.y, 0), fx.ClickEffect.transform.localPosition);
        // The trail is reset to the origin so that the next frame shows it following the pointer
        // back to the click effect.
        fx.MoveEffect.transform.localPosition = Vector3.zero;
        EngineLoop.Frame();
        Assert.Equal(fx.ClickEffect.transform.localPosition, fx.MoveEffect.transform.localPosition);
        Input.SetPointer(false, to);
        EngineLoop.Frame();
        Assert.False(fx.MoveEffect.isPlaying);
        Quests(p);
        List<QuestItem> rows = Rows(p);
        // A drag from row 0's button onto row 1's still accepts row 0.
        p.Do("drag " + Num(p, rows[0].BtnClick) + " " + Num(p, rows[1].BtnClick));
        p.Idle();
        Assert.Equal(1, rows[0].userQuests.acceptflag);
        Input.SetPointer(true, Vector3.zero);
        EngineLoop.Frame();
        Transform list = p.Find<QuestController>().TrfGroup;
        // The list is shifted 30 units before the drop, so the drop for row 2 presses nothing and
        // the wait pop-up stays hidden.
        list.localPosition += new Vector3(30, 0, 0);
        list.GetComponent<ContentTool>().OnDrop(new PointerEventData { lastPress = rows[2].BtnClick.gameObject });
        Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
    }
}
