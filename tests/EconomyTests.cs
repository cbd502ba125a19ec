/*
 * Checks the banquet, develop and warehouse flows through a scripted Player, reading UI text and
 * PlayerData after each step. Home logs in and dismisses the dialog. Screen switches scenes and
 * waits for them. Nr turns a match in the show output into an object reference for click or call.
 * The banquet is reached through Banquet, which first plays the first quest and returns home, and
 * Hold runs a whole banquet from type choice to hand-in. Several tests build on each other's
 * numbers within one test: gold starts at 3000 and item counts start from the shared login data,
 * so costs and rewards are checked as differences.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyTests
{
    private static Player Home()
    {
        Player p = new Player().LogIn();
        p.Do("click DialogPopWinController/SkipButton");
        return p;
    }

    private static void Screen(Player p, string call, string screen)
    {
        // After the call, the wait holds until the player's Screen names the expected scene, and
        // Idle lets it settle.
        p.Do("call HomeMainController." + call);
        p.WaitFor(() => p.Screen == screen);
        p.Idle();
    }

    private static string Nr(Player p, string text, string after = "", int nth = 0)
    {
        string show = p.Do("show");
        string[] lines = show.Split('\n');
        // Every string contains "", so the default anchor matches the first line and the whole
        // output is searched. An anchor that is absent gives -1, and Skip(-1) also searches
        // everything.
        int from = System.Array.FindIndex(lines, l => l.Contains(after));
        string[] found = lines.Skip(from).Where(l => l.Contains(text)).ToArray();
        // nth is zero-based, and a failed lookup prints the full show output and the log. For
        // example, passing "CharHeadMini(Clone) [", "" and 1 returns the second picker head.
        Assert.True(found.Length > nth, text + " not in:\n" + show + p.Log);
        // The first space-separated token of a show line is the reference that click and call
        // accept.
        return found[nth].Split(' ')[0];
    }

    private static string Notices(Player p)
    {
        Transform t = p.GM.SystemPoint.transform;
        // Each child of SystemPoint is one notice. Their texts are joined with "|", so a Contains
        // check matches the text of any notice.
        return string.Join("|", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<SystemPointController>().Text.text));
    }

    private static void Call(Player p, string method)
    {
        p.Do("call " + method);
        // Idle after every call lets the requested change finish before the caller asserts.
        p.Idle();
    }

    private static BanquetMainController Banquet(Player p)
    {
        p.Do("call HomeMainController.QuestScene");
        Screen(p, "QuestScene", "QuestScene");
        // The quest list is filled after the scene opens, so the wait holds until it has children
        // before the first quest button is clicked.
        p.WaitFor(() => p.Find<QuestController>().TrfGroup.childCount > 0);
        p.Do("click " + Nr(p, "QuestItem(Clone)/BtnClick"));
        p.Idle();
        // Skips the quest's dialog and returns home before the banquet screen is opened.
        p.Do("click DialogPopWinController/SkipButton", "call HomeTopController.OnBtnClick");
        p.WaitFor(() => p.Screen == "HomeScene");
        p.Idle();
        Screen(p, "BanquetScene", "BanquetScene");
        return p.Find<BanquetMainController>();
    }

    private static void Hold(Player p, BanquetMainController b, int type)
    {
        // Chooses the type, waits 0.3 s for the detail to appear, and starts preparation. Fast
        // preparation then spends one 30001, and the start button is pressed once it shows.
        p.Do("call BanquetMainController.onBanquetTypeClick " + type, "wait 0.3", "click ButtonYHZB");
        p.Idle();
        p.Do("click ButtonKSCB");
        p.Idle();
        p.WaitFor(() => b.ButtonYHKS.gameObject.activeInHierarchy);
        p.Do("click ButtonYHKS");
        p.Idle();
    }

    private static int Count(string id)
    {
        UserEquipment e = PlayerData.Instance.getUserEquipmentById(id);
        // An item the player does not hold counts as 0.
        return e == null ? 0 : e.countnumber;
    }

    /// <summary>Type, prepare (paid, count down), fast preparation with 30001, hand in → a new character, screen back to its start; types 2–4 on the next visit.</summary>
    [Fact]
    public void BanquetPreparedFastAndHandedInGivesNewCharacter()
    {
        using (Player p = Home())
        {
            BanquetMainController b = Banquet(p);
            p.Do("call BanquetMainController.onBanquetTypeClick 1", "wait 0.3");
            string detail = p.Do("show");
            // Type 1 costs 500 gold and takes one minute.
            Assert.Contains("BanquetDetail/GoldText [Text] text=\"500\"", detail);
            Assert.Contains("BanquetDetail/TimeText [Text] text=\"00:01:00\"", detail);
            p.Do("click ButtonYHZB");
            p.Idle();
            // Preparation sets banquet_state to 2, and handing in returns it to 1. Gold goes from
            // 3000 to 2500.
            Assert.Equal(2, PlayerData.Instance.UserBanquet.banquet_state);
            Assert.Contains("HomeTopController/Gold [Text] text=\"2500\"", p.Do("show"));
            // The text reads need/held: one 30001 needed, two held, shown in green.
            Assert.Equal("<color=green>1/2</color> ", b.KSCBTextNumber.text);
            string time = b.TimeText.text;
            // The wait is for the timer text to change, so the countdown from 00:01:00 has passed
            // at least one tick.
            p.WaitFor(() => b.TimeText.text != time);
            Assert.StartsWith("00:00:5", b.TimeText.text);
            p.Do("click ButtonKSCB");
            p.Idle();
            p.WaitFor(() => b.ButtonYHKS.gameObject.activeInHierarchy);
            // Fast preparation used one of the two items and set the timer to zero.
            Assert.Equal(1, Count("30001"));
            Assert.Equal("00:00:00", b.TimeText.text);
            p.Do("click ButtonYHKS");
            p.Idle();
            SettlementPopwinController s = p.GM.SettlementPopwinController;
            // A first meeting shows the character with the new-character mark.
            Assert.True(s.CharObject.activeInHierarchy && s.NewImage.gameObject.activeSelf);
            Assert.Equal("魔法使", s.TextName.text);
            Assert.Contains("<color=green>魔法使</color>成为了朋友", Notices(p));
            Assert.NotNull(PlayerData.Instance.getUserCardDataById("ATH0002"));
            // The 0.4 s wait comes before the close click, as on every pop-up close in these
            // tests.
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton");
            p.WaitFor(() => b.BanquetType.activeSelf && !b.BanquetDetail.activeSelf && !s.gameObject.activeSelf);
            Assert.Equal(1, PlayerData.Instance.UserBanquet.banquet_state);
            p.Do("call HomeTopController.OnBtnClick");
            p.WaitFor(() => p.Screen == "HomeScene");
            p.Idle();
            Screen(p, "BanquetScene", "BanquetScene");
            // On the next visit type 1 is hidden and types 2 to 4 are offered.
            Assert.Equal(new[] { false, true, true, true }, b.buttons.Select(x => x.gameObject.activeSelf));
        }
    }

    /// <summary>The type choice (only the first banquet without ATH0002; too dear or unknown → message; back), and the host picker's pages of 10, wrapping both ways, the page kept between openings.</summary>
    [Fact]
    public void BanquetTypeChoiceAndHostPickerPages()
    {
        using (Player p = Home())
        {
            BanquetMainController b = Banquet(p);
            Assert.Equal(new[] { true, false, false, false }, b.buttons.Select(x => x.gameObject.activeSelf));
            // Type 4 is not offered yet and 9 does not exist. Both give the same message and leave
            // the type list in place.
            foreach (string type in new[] { "4", "9" })
            {
                p.Do("call BanquetMainController.onBanquetTypeClick " + type, "wait 0.3");
                Assert.Equal("当前的金钱和食物不足以筹备这样的宴会。", p.GM.SureOptionPopwinController.Content.text);
                Assert.True(p.GM.SureOptionPopwinController.gameObject.activeSelf && b.BanquetType.activeSelf && !b.BanquetDetail.activeSelf);
                p.Do("call SureOptionPopwinController.OnConfirmClick", "wait 0.4");
                Assert.False(p.GM.SureOptionPopwinController.gameObject.activeSelf);
            }
            p.Do("call BanquetMainController.onBanquetTypeClick 3", "wait 0.3");
            Assert.True(b.BanquetDetail.activeSelf && !b.BanquetType.activeSelf);
            // Type 3 costs 1500 gold and 300 food and takes two hours.
            Assert.Equal(new[] { "1500", "300", "02:00:00" }, new[] { b.GoldText.text, b.FoodText.text, b.TimeText.text });
            Assert.Equal("banquet_name_type3", b.ImageType.sprite.name);
            p.Do("call BanquetMainController.onBanquetDetailBack", "wait 0.4");
            Assert.True(b.BanquetType.activeSelf && !b.BanquetDetail.activeSelf);

            UserCardData one = PlayerData.Instance.getUserCardDataById("ATH0001");
            // Adds 11 cards copied from ATH0001, giving 12 characters.
            for (int i = 0; i < 11; i++)
            {
                PlayerData.Instance.updataUserCardData(new UserCardData { cardId = "X" + i, skinid = one.skinid, baseData = one.baseData });
            }
            ActorListMiniController mini = p.Find<ActorListMiniController>();
            System.Func<int> heads = () => mini.ImageBG.transform.childCount;
            p.Do("call BanquetMainController.SelectChar", "wait 0.1");
            Assert.True(mini.gameObject.activeSelf);
            // The picker shows at most 10 heads per page. Right gives the second page of 2 heads,
            // right again wraps to the first page of 10, and left wraps back to the page of 2.
            Assert.Equal(10, heads());
            foreach ((string click, int count) in new[] { ("RightClick", 2), ("RightClick", 10), ("LeftClick", 2) })
            {
                p.Do("call ActorListMiniController." + click, "wait 0.1");
                Assert.Equal(count, heads());
            }
            p.Do("call ActorListMiniController.closed", "call BanquetMainController.SelectChar", "wait 0.1");
            // Reopening after close keeps the last page, so 2 heads show.
            Assert.Equal(2, heads());
        }
    }

    /// <summary>A host chosen in the picker; a guest already met gains loyalty; re-entry keeps the count down; too few 30001 → message.</summary>
    [Fact]
    public void BanquetHostLoyaltyAndTooFewItems()
    {
        using (Player p = Home())
        {
            BanquetMainController b = Banquet(p);
            // The first banquet brings in ATH0002. The next step picks its head, the second in the
            // picker, as host.
            Hold(p, b, 1);
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton", "wait 0.4");
            p.Do("call BanquetMainController.SelectChar", "wait 0.1");
            p.Do("call " + Nr(p, "CharHeadMini(Clone) [", "", 1) + " CharHeadMiniController.ButtonClick");
            Assert.Equal("魔法使", b.CharName.text);
            // The guest this time has already been met, so there is no new mark and loyalty rises
            // by 5.
            Hold(p, b, 1);
            Assert.Equal("ATH0002", PlayerData.Instance.UserBanquet.banquet_cardid);
            SettlementPopwinController s = p.GM.SettlementPopwinController;
            Assert.True(s.CharObject.activeInHierarchy && !s.NewImage.gameObject.activeSelf);
            Assert.Contains("<color=green>魔法使</color>好感度增加5", Notices(p));
            Assert.Equal(5, PlayerData.Instance.getUserCardDataById("ATH0002").loyalty);
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton", "wait 0.4");
            // A third preparation starts. Both 30001 were spent by the two fast preparations, so
            // none are left.
            p.Do("call BanquetMainController.onBanquetTypeClick 1", "wait 0.3", "click ButtonYHZB");
            p.Idle();
            p.Do("call HomeTopController.OnBtnClick");
            p.WaitFor(() => p.Screen == "HomeScene");
            p.Idle();
            Screen(p, "BanquetScene", "BanquetScene");
            p.Do("wait 0.1");
            // Coming back during preparation reopens the detail with the fast-prepare button, not
            // the type list, and the timer keeps counting down.
            Assert.True(b.BanquetDetail.activeSelf && b.ButtonKSCB.gameObject.activeInHierarchy && !b.BanquetType.activeSelf);
            string time = b.TimeText.text;
            p.WaitFor(() => b.TimeText.text != time);
            Assert.StartsWith("00:00:5", b.TimeText.text);
            // Red, because one item is needed and none are held.
            Assert.Equal("<color=red>1/0</color> ", b.KSCBTextNumber.text);
            // With too few items, fast preparation only shows the notice. No request is sent and
            // the state stays at 2; after both commands the picker is not shown.
            p.Do("call BanquetMainController.SelectChar", "click ButtonKSCB");
            Assert.False(p.Find<ActorListMiniController>().gameObject.activeSelf);
            Assert.Contains("【妖精契约】不足，无法快速筹备。", Notices(p));
            Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
            Assert.Equal(2, PlayerData.Instance.UserBanquet.banquet_state);
        }
    }

    private static DevelopController Develop(Player p)
    {
        p.Do("call HomeMainController.DevelopScene");
        Screen(p, "DevelopScene", "DevelopScene");
        return p.Find<DevelopController>();
    }

    private static DevelopItem[] Rows(DevelopController d)
    {
        // One DevelopItem per child of the blueprint list, in display order.
        return Enumerable.Range(0, d.TrfGroup.childCount).Select(i => d.TrfGroup.GetChild(i).GetComponent<DevelopItem>()).ToArray();
    }

    private static string[] Needs(DevelopItem row)
    {
        // Each entry reads held/needed, with " red" added when the text is red. For example, "5/6
        // red" means 5 held and 6 needed.
        return Enumerable.Range(0, row.TrfGroup.childCount).Select(i => row.TrfGroup.GetChild(i).GetComponent<DevelopNeedItem>().TextCount)
            .Select(t => t.text + (t.color == Color.red ? " red" : "")).ToArray();
    }

    /// <summary>Develop a blueprint → DevelopCommand → the reward pop-up; gold and materials paid, rows redrawn.</summary>
    [Fact]
    public void DevelopMakesItemAndPays()
    {
        using (Player p = Home())
        {
            DevelopController d = Develop(p);
            // The first blueprint needs 3 and 2 of two materials, and 10 and 5 are held.
            Assert.Equal(new[] { "10/3", "5/2" }, Needs(Rows(d)[0]));
            p.Do("click " + Nr(p, "BtnDevelop"));
            p.Idle();
            SettlementPopwinController s = p.GM.SettlementPopwinController;
            Assert.True(s.EquipmentObject.activeInHierarchy);
            Assert.Equal("御币", s.EquipmentName.text);
            // One develop adds the item and takes 3 and 2 materials, leaving 7 and 3. It also
            // takes 200 gold, from 3000 to 2800.
            Assert.Equal(1, Count("10002"));
            Assert.Equal(new[] { 7, 3 }, new[] { Count("13001"), Count("13003") });
            Assert.Contains("HomeTopController/Gold [Text] text=\"2800\"", p.Do("show"));
            Assert.Equal(new[] { "7/3", "3/2" }, Needs(Rows(d)[0]));
            // The second row shares a material with the first, so it is redrawn with the new count
            // too.
            Assert.Equal(new[] { "3/2" }, Needs(Rows(d)[1]));
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton");
            // Developed again while it fades out: it shows the new item, and one click closes it.
            p.Do("click " + Nr(p, "BtnDevelop"));
            p.Idle();
            // The pop-up is still active and now stands for the second item, which brings the
            // count to 2.
            Assert.True(s.gameObject.activeSelf);
            Assert.Equal(2, Count("10002"));
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton");
            p.WaitFor(() => !s.gameObject.activeSelf);
        }
    }

    /// <summary>The 7 categories wrap both ways, each with its picture, character and blueprints; short needs in red do nothing.</summary>
    [Fact]
    public void DevelopCategoriesWrapAndShortNeedsAreRed()
    {
        using (Player p = Home())
        {
            DevelopController d = Develop(p);
            // Left from the first category wraps to the seventh. Two rights then go through the
            // first to the second.
            p.Do("call DevelopController.BtnLeftClick", "wait 0.1");
            Assert.Equal(new[] { "develop_type6", "ATH000701" }, new[] { d.ImageType.sprite.name, d.ImageChar.sprite.name });
            Assert.Equal(new[] { "点心", "妖精契约" }, Rows(d).Select(r => r.TextName.text));
            p.Do("call DevelopController.BtnRightClick", "call DevelopController.BtnRightClick", "wait 0.1");
            Assert.Equal(new[] { "develop_type1", "ATH000201" }, new[] { d.ImageType.sprite.name, d.ImageChar.sprite.name });
            DevelopItem row = Rows(d).Single();
            Assert.Equal(new[] { "八卦炉", "Lv:2", "400" }, new[] { row.TextName.text, row.TextLv.text, row.TextGold.text });
            Assert.Equal(new[] { "5/6 red", "10/2" }, Needs(row));
            // One need is short, so the row cannot be developed.
            Assert.False(row.canDevelop);
            p.Do("click " + Nr(p, "BtnDevelop"));
            // The click does nothing: no wait pop-up appears and gold stays at 3000.
            Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
            Assert.Equal(3000, PlayerData.Instance.UserResources.gold);
            // Six more rights from the second category pass the seventh and wrap to the first,
            // which confirms seven categories.
            for (int i = 0; i < 6; i++)
            {
                p.Do("call DevelopController.BtnRightClick");
            }
            p.Do("wait 0.1");
            Assert.Equal(new[] { "develop_type0", "ATH000101" }, new[] { d.ImageType.sprite.name, d.ImageChar.sprite.name });
        }
    }

    private static WarehouseUsePop Warehouse(Player p, int tab, string item)
    {
        Screen(p, "WarehouseScene", "WarehouseScene");
        p.Do("call WarehouseController.onBtClick " + tab, "wait 0.1");
        // Clicks the first BtnClick after the line showing the item's name, which is that item's
        // row button.
        p.Do("click " + Nr(p, "BtnClick", "text=\"" + item + "\""));
        return p.Find<WarehouseUsePop>();
    }

    private static string Shown(Component c)
    {
        // Returns the object's name when it is active in the hierarchy and "" otherwise, so the
        // expected arrays name exactly the visible buttons.
        return c.gameObject.activeInHierarchy ? c.name : "";
    }

    /// <summary>Tabs by type; the pop-up shows the item's data and only the buttons its flags allow.</summary>
    [Fact]
    public void WarehouseTabsAndItemButtonsFollowFlags()
    {
        using (Player p = Home())
        {
            WarehouseUsePop use = Warehouse(p, 5, "点心");
            WarehouseController w = p.Find<WarehouseController>();
            // Tab 5 lights index 4, and tab 1 lights index 0 further down, so tab n maps to index
            // n-1.
            Assert.Equal(new[] { false, false, false, false, true }, w.TrfBtnSelectedArray.Select(t => t.gameObject.activeSelf));
            Assert.Equal(new[] { "茶叶", "点心", "妖精契约" }, Enumerable.Range(0, w.TrfGroup.childCount)
                .Select(i => w.TrfGroup.GetChild(i).GetComponent<WarehouseItem>().TextName.text));
            Assert.Equal(new[] { "点心", "x2", "0", "女仆喜欢的点心。", "好感度+2", "14002" },
                new[] { use.TextName.text, use.TextCount.text, use.TextPrice.text, use.TextDes.text, use.TextSX.text, use.ImageIcon.sprite.name });
            // This item can only be given. The next one can only be sold, and the weapon later
            // allows both.
            Assert.Equal(new[] { "", "BtnNormalGift" }, new[] { Shown(use.BtnNormalSell), Shown(use.BtnNormalGift) });
            p.Do("click " + Nr(p, "BtnClick", "text=\"妖精契约\""));
            Assert.Equal(new[] { "BtnNormalSell", "" }, new[] { Shown(use.BtnNormalSell), Shown(use.BtnNormalGift) });
            p.Do("call WarehouseController.onBtClick 3", "wait 0.1");
            p.Do("click " + Nr(p, "BtnClick", "text=\"伤药\""));
            Assert.Equal(new[] { "伤药", "x3" }, new[] { use.TextName.text, use.TextCount.text });
            p.Do("call WarehouseController.onBtClick 1", "wait 0.1");
            p.Do("click " + Nr(p, "BtnClick", "text=\"木刀\""));
            Assert.Equal(new[] { "BtnNormalSell", "BtnNormalGift" }, new[] { Shown(use.BtnNormalSell), Shown(use.BtnNormalGift) });
            Assert.True(w.TrfBtnSelectedArray[0].gameObject.activeSelf && !w.TrfBtnSelectedArray[4].gameObject.activeSelf);
        }
    }

    /// <summary>Sell many: keypad digits clamped to the stock, backspace, confirm → SellCommand → resource pop-up, list redrawn.</summary>
    [Fact]
    public void WarehouseSellManyByKeypad()
    {
        using (Player p = Home())
        {
            WarehouseUsePop use = Warehouse(p, 5, "茶叶");
            p.Do("call WarehouseUsePop.OnBtnNormalSellClick");
            Assert.True(use.TrfSell.gameObject.activeSelf && !use.TrfNoamal.gameObject.activeSelf);
            p.Do("call WarehouseUsePop.OnBtnSellClick");
            // With a count of 0, sell opens no confirm.
            Assert.False(p.GM.GeneralOptionPopwinController.gameObject.activeSelf);
            // There are 5 in stock. 1 gives "1". 2 would make 12, which is clamped to 5. Backspace
            // on one digit gives 0, and 3 gives "3".
            foreach ((int key, string text) in new[] { (1, "1"), (2, "5"), (-1, "0"), (3, "3") })
            {
                p.Do("call WarehouseUsePop.OnBtnNumberClick " + key);
                Assert.Equal(text, use.TextCurrSellCount.text);
            }
            p.Do("call WarehouseUsePop.OnBtnSellClick");
            Assert.Equal("是否出售[茶叶x3]", p.GM.GeneralOptionPopwinController.Content.text);
            Call(p, "GeneralOptionPopwinController.OnConfirmClick");
            // Three sold for 45 gold, 15 each. Gold goes from 3000 to 3045 and the stock from 5 to
            // 2.
            Assert.Equal("45", p.GM.SettlementResPopWinController.TextGold.text);
            Assert.True(p.GM.SettlementResPopWinController.gameObject.activeSelf && use.gameObject.activeSelf);
            Assert.Equal(new[] { "x2", "0" }, new[] { use.TextCount.text, use.TextCurrSellCount.text });
            string show = p.Do("show");
            Assert.Contains("WarehouseItem(Clone)/TextCount [Text] text=\"x2\"", show);
            Assert.Contains("HomeTopController/Gold [Text] text=\"3045\"", show);
        }
    }

    /// <summary>The last one sold (confirm, no keypad: the pop-up closes, the row goes), and a weapon or armour given one at a time (no keypad) → GiftCommand → "obtained" notice with the loyalty gain.</summary>
    [Fact]
    public void WarehouseLastOneSoldOrGivenWithoutKeypad()
    {
        using (Player p = Home())
        {
            WarehouseUsePop use = Warehouse(p, 1, "木刀");
            WarehouseController w = p.Find<WarehouseController>();
            // With one in stock, sell skips the keypad and opens the confirm at once.
            p.Do("call WarehouseUsePop.OnBtnNormalSellClick");
            Assert.Equal("是否出售[木刀x1]", p.GM.GeneralOptionPopwinController.Content.text);
            Assert.False(use.TrfSell.gameObject.activeSelf);
            Call(p, "GeneralOptionPopwinController.OnConfirmClick");
            p.Do("wait 0.1");
            Assert.False(use.gameObject.activeSelf);
            // Selling the last one closes the pop-up and removes the row. Gold goes from 3000 to
            // 3050.
            Assert.Equal(0, w.TrfGroup.childCount);
            Assert.Equal("50", p.GM.SettlementResPopWinController.TextGold.text);
            Assert.Equal(3050, PlayerData.Instance.UserResources.gold);

            p.Do("call WarehouseController.onBtClick 2", "wait 0.1");
            p.Do("click " + Nr(p, "BtnClick", "text=\"护符\""));
            // With one in stock, gift skips the keypad and opens the character picker at once.
            p.Do("call WarehouseUsePop.OnBtnNoamalGiftClick");
            Assert.False(use.TrfGift.gameObject.activeSelf);
            Assert.True(use.actorListMiniController.gameObject.activeSelf);
            p.Do("call CharHeadMiniController.ButtonClick");
            Assert.Equal("是否要赠送[巫女][护符x1]", p.GM.GeneralOptionPopwinController.Content.text);
            Call(p, "GeneralOptionPopwinController.OnConfirmClick");
            Assert.Contains("<color=green>巫女</color>获得[护符x1]<color=green>巫女</color>好感度增加1", Notices(p));
            Assert.False(use.gameObject.activeSelf);
            Assert.Equal(1, PlayerData.Instance.getUserCardDataById("ATH0001").loyalty);
            // The given item is stored as the card's equipment, and loyalty goes from 0 to 1.
            Assert.NotNull(PlayerData.Instance.getUserCardEquipmentById("ATH0001", "11001"));
            p.Do("wait 0.1");
            Assert.Equal(0, w.TrfGroup.childCount);
        }
    }

    /// <summary>Gift many by keypad; an item for another character → message, nothing sent.</summary>
    [Fact]
    public void WarehouseGiftByKeypadAndOnlyToItsCharacter()
    {
        using (Player p = Home())
        {
            WarehouseUsePop use = Warehouse(p, 5, "点心");
            p.Do("call WarehouseUsePop.OnBtnNoamalGiftClick", "call WarehouseUsePop.OnBtnGiftClick");
            Assert.True(use.TrfGift.gameObject.activeSelf && !use.actorListMiniController.gameObject.activeSelf);
            // The first head is not this item's character, so only a notice shows and no confirm
            // opens.
            p.Do("call WarehouseUsePop.OnBtnNumberClick 1", "call WarehouseUsePop.OnBtnGiftClick", "call CharHeadMiniController.ButtonClick");
            Assert.Contains("此物品只能赠送给<color=green>女仆</color>", Notices(p));
            Assert.False(p.GM.GeneralOptionPopwinController.gameObject.activeSelf);
            p.Do("click " + Nr(p, "BtnClick", "text=\"茶叶\""), "call WarehouseUsePop.OnBtnNoamalGiftClick");
            // 9 is clamped to the stock of 5, backspace gives 0, and 2 gives "2".
            p.Do("call WarehouseUsePop.OnBtnNumberClick 9", "call WarehouseUsePop.OnBtnNumberClick -1", "call WarehouseUsePop.OnBtnNumberClick 2");
            Assert.Equal("2", use.TextCurrGiftCount.text);
            p.Do("call WarehouseUsePop.OnBtnGiftClick", "wait 0.1", "call CharHeadMiniController.ButtonClick");
            Assert.Equal("是否要赠送[巫女][茶叶x2]", p.GM.GeneralOptionPopwinController.Content.text);
            Call(p, "GeneralOptionPopwinController.OnConfirmClick");
            Assert.Contains("<color=green>巫女</color>获得[茶叶x2]<color=green>巫女</color>好感度增加2", Notices(p));
            // Two of the five are given, leaving 3. The row shows x3 after the 0.1 s wait.
            Assert.Equal(3, Count("14001"));
            Assert.Contains("WarehouseItem(Clone)/TextCount [Text] text=\"x3\"", p.Do("wait 0.1", "show"));
        }
    }
}
