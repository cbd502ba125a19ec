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
        p.Do("call HomeMainController." + call);
        p.WaitFor(() => p.Screen == screen);
        p.Idle();
    }

    /// <summary>The number in `show` of the nth line holding text, counted from the first line holding after.</summary>
    private static string Nr(Player p, string text, string after = "", int nth = 0)
    {
        string show = p.Do("show");
        string[] lines = show.Split('\n');
        int from = System.Array.FindIndex(lines, l => l.Contains(after));
        string[] found = lines.Skip(from).Where(l => l.Contains(text)).ToArray();
        Assert.True(found.Length > nth, text + " not in:\n" + p.Log);
        return found[nth].Split(' ')[0];
    }

    private static string Notices(Player p)
    {
        Transform t = p.GM.SystemPoint.transform;
        return string.Join("|", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<SystemPointController>().Text.text));
    }

    private static void Call(Player p, string method)
    {
        p.Do("call " + method);
        p.Idle();
    }

    /// <summary>Accepts quest 1001 in the quest screen, goes home and opens the banquet.</summary>
    private static BanquetMainController Banquet(Player p)
    {
        p.Do("call HomeMainController.QuestScene");
        Screen(p, "QuestScene", "QuestScene");
        p.Do("click " + Nr(p, "QuestItem(Clone)/BtnClick"));
        p.Idle();
        p.Do("click DialogPopWinController/SkipButton", "call HomeTopController.OnBtnClick");
        p.WaitFor(() => p.Screen == "HomeScene");
        p.Idle();
        Screen(p, "BanquetScene", "BanquetScene");
        return p.Find<BanquetMainController>();
    }

    /// <summary>Prepares a banquet of that type, prepares it fast and hands it in: the reward pop-up shows.</summary>
    private static void Hold(Player p, BanquetMainController b, int type)
    {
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
        return e == null ? 0 : e.countnumber;
    }

    /// <summary>Job 14: type, prepare (paid, count down), fast preparation with 30001, hand in → a new character, screen back to its start.</summary>
    [Fact]
    public void BanquetPreparedFastAndHandedInGivesNewCharacter()
    {
        using (Player p = Home())
        {
            BanquetMainController b = Banquet(p);
            p.Do("call BanquetMainController.onBanquetTypeClick 1", "wait 0.3");
            string detail = p.Do("show");
            Assert.Contains("BanquetDetail/GoldText [Text] text=\"500\"", detail);
            Assert.Contains("BanquetDetail/TimeText [Text] text=\"00:01:00\"", detail);
            p.Do("click ButtonYHZB");
            p.Idle();
            Assert.Equal(2, PlayerData.Instance.UserBanquet.banquet_state);
            Assert.Contains("HomeTopController/Gold [Text] text=\"2500\"", p.Do("show"));
            Assert.Equal("<color=green>1/2</color> ", b.KSCBTextNumber.text);
            string time = b.TimeText.text;
            p.WaitFor(() => b.TimeText.text != time);
            Assert.StartsWith("00:00:5", b.TimeText.text);
            p.Do("click ButtonKSCB");
            p.Idle();
            p.WaitFor(() => b.ButtonYHKS.gameObject.activeInHierarchy);
            Assert.Equal(1, Count("30001"));
            Assert.Equal("00:00:00", b.TimeText.text);
            p.Do("click ButtonYHKS");
            p.Idle();
            SettlementPopwinController s = p.GM.SettlementPopwinController;
            Assert.True(s.CharObject.activeInHierarchy && s.NewImage.gameObject.activeSelf);
            Assert.Equal("魔法使", s.TextName.text);
            Assert.Contains("<color=green>魔法使</color>成为了朋友", Notices(p));
            Assert.NotNull(PlayerData.Instance.getUserCardDataById("ATH0002"));
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton");
            p.WaitFor(() => b.BanquetType.activeSelf && !b.BanquetDetail.activeSelf && !s.gameObject.activeSelf);
            Assert.Equal(1, PlayerData.Instance.UserBanquet.banquet_state);
        }
    }

    /// <summary>Job 14: the type choice: only the first banquet offered without ATH0002; too dear or unknown → message; back.</summary>
    [Fact]
    public void BanquetTypeChoiceChecksGoldAndFood()
    {
        using (Player p = Home())
        {
            BanquetMainController b = Banquet(p);
            Assert.Equal(new[] { true, false, false, false }, b.buttons.Select(x => x.gameObject.activeSelf));
            foreach (string type in new[] { "4", "9" })
            {
                p.GM.SureOptionPopwinController.gameObject.SetActive(false);
                p.Do("call BanquetMainController.onBanquetTypeClick " + type, "wait 0.3");
                Assert.Equal("当前的金钱和食物不足以筹备这样的宴会。", p.GM.SureOptionPopwinController.Content.text);
                Assert.True(p.GM.SureOptionPopwinController.gameObject.activeSelf && b.BanquetType.activeSelf);
            }
            p.Do("call BanquetMainController.onBanquetTypeClick 3", "wait 0.3");
            Assert.True(b.BanquetDetail.activeSelf && !b.BanquetType.activeSelf);
            Assert.Equal(new[] { "1500", "300", "02:00:00" }, new[] { b.GoldText.text, b.FoodText.text, b.TimeText.text });
            Assert.Equal("banquet_name_type3", b.ImageType.sprite.name);
            p.Do("call BanquetMainController.onBanquetDetailBack", "wait 0.4");
            Assert.True(b.BanquetType.activeSelf && !b.BanquetDetail.activeSelf);
        }
    }

    /// <summary>Job 14: the host picker: pages of 10, wrapping both ways, the page kept between openings.</summary>
    [Fact]
    public void BanquetHostPickerPagesWrap()
    {
        using (Player p = Home())
        {
            Banquet(p);
            UserCardData one = PlayerData.Instance.getUserCardDataById("ATH0001");
            for (int i = 0; i < 11; i++)
            {
                PlayerData.Instance.updataUserCardData(new UserCardData { cardId = "X" + i, skinid = one.skinid, baseData = one.baseData });
            }
            ActorListMiniController mini = p.Find<ActorListMiniController>();
            System.Func<int> heads = () => mini.ImageBG.transform.childCount;
            p.Do("call BanquetMainController.SelectChar", "wait 0.1");
            Assert.True(mini.gameObject.activeSelf);
            Assert.Equal(10, heads());
            foreach ((string click, int count) in new[] { ("RightClick", 2), ("RightClick", 10), ("LeftClick", 2) })
            {
                p.Do("call ActorListMiniController." + click, "wait 0.1");
                Assert.Equal(count, heads());
            }
            p.Do("call ActorListMiniController.closed", "call BanquetMainController.SelectChar", "wait 0.1");
            Assert.Equal(2, heads());
        }
    }

    /// <summary>Job 14: a host chosen in the picker; a guest already met gains loyalty; re-entry keeps the count down; too few 30001 → message.</summary>
    [Fact]
    public void BanquetHostLoyaltyAndTooFewItems()
    {
        using (Player p = Home())
        {
            BanquetMainController b = Banquet(p);
            Hold(p, b, 1);
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton", "wait 0.4");
            p.Do("call BanquetMainController.SelectChar", "wait 0.1");
            p.Do("call " + Nr(p, "CharHeadMini(Clone) [", "", 1) + " CharHeadMiniController.ButtonClick");
            Assert.Equal("魔法使", b.CharName.text);
            Hold(p, b, 1);
            Assert.Equal("ATH0002", PlayerData.Instance.UserBanquet.banquet_cardid);
            SettlementPopwinController s = p.GM.SettlementPopwinController;
            Assert.True(s.CharObject.activeInHierarchy && !s.NewImage.gameObject.activeSelf);
            Assert.Contains("<color=green>魔法使</color>好感度增加5", Notices(p));
            Assert.Equal(5, PlayerData.Instance.getUserCardDataById("ATH0002").loyalty);
            p.Do("wait 0.4", "click SettlementPopwinController/ActionButton", "wait 0.4");
            p.Do("call BanquetMainController.onBanquetTypeClick 1", "wait 0.3", "click ButtonYHZB");
            p.Idle();
            p.Do("call HomeTopController.OnBtnClick");
            p.WaitFor(() => p.Screen == "HomeScene");
            p.Idle();
            Screen(p, "BanquetScene", "BanquetScene");
            p.Do("wait 0.1");
            Assert.True(b.BanquetDetail.activeSelf && b.ButtonKSCB.gameObject.activeInHierarchy && !b.BanquetType.activeSelf);
            string time = b.TimeText.text;
            p.WaitFor(() => b.TimeText.text != time);
            Assert.StartsWith("00:00:5", b.TimeText.text);
            Assert.Equal("<color=red>1/0</color> ", b.KSCBTextNumber.text);
            p.Do("call BanquetMainController.SelectChar", "click ButtonKSCB");
            Assert.False(p.Find<ActorListMiniController>().gameObject.activeSelf);
            Assert.Contains("【妖精契约】不足，无法快速筹备。", Notices(p));
            Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
            Assert.Equal(2, PlayerData.Instance.UserBanquet.banquet_state);
        }
    }
}
