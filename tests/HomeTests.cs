/*
 * Drives the home screen end to end, with a fresh Player per test that logs in against the
 * in-process server and then works the screen through console commands or direct calls to
 * controller methods, checking what the scene and PlayerData show. Three helpers share the flow:
 * Notices reads the notice texts, Quest accepts (and can hand in) a quest through the command
 * objects, and Redeem enters a code in the shop. Most steps that reach the server are followed by
 * Idle, so the next command or check sees the reply already applied.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// Joins the text of every notice under SystemPoint with "|", in child order; tests only use
    /// Contains on it, so an empty string means no notice is shown.
    /// </summary>
    private static string Notices(Player p)
    {
        Transform t = p.GM.SystemPoint.transform;
        return string.Join("|", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<SystemPointController>().Text.text));
    }

    /// <summary>
    /// Works around the UI: it runs the accept command and, when submit is true, the submit
    /// command. Each time it waits until the callback reports code "1"; any other code never
    /// satisfies the wait, so the test fails at WaitFor's timeout with the log attached.
    /// </summary>
    private static void Quest(Player p, string id, bool submit)
    {
        UserQuests quest = PlayerData.Instance.getUserQuest(id);
        string got = null;
        // The callback also closes the wait pop-up, because Idle at the end only returns once that
        // pop-up is inactive.
        NetCallBackAction done = (code, objects) => { got = code; GameManager.Instance.WaitPopwinController.CloseView(); };
        AcceptUserQuestsCommand.Instance.Execute(quest, done);
        p.WaitFor(() => got == "1");
        if (submit)
        {
            // Cleared so that the hand-in wait cannot pass on the accept's earlier "1".
            got = null;
            SubmitUserQuestsCommand.Instance.Execute(quest, done);
            p.WaitFor(() => got == "1");
        }
        p.Idle();
    }

    /// <summary>
    /// Opens the shop from home, types the code into its input field and calls the confirm handler
    /// directly. Clicking BtnShop each time lets a test redeem again while the shop is still open.
    /// </summary>
    private static void Redeem(Player p, string code)
    {
        p.Do("click GameManager/HomeScene/BtnShop", "type GameManager/HomeScene/PopShopController/InputFiled " + code,
            "call PopShopController.OnBtnShopComClick");
        p.Idle();
    }

    /// <summary>Home shows the leader, the first-login dialog once, the news badge, and data refreshed on every visit.</summary>
    [Fact]
    public void HomeShowsLeaderFirstDialogOnceBadgeAndRefreshesData()
    {
        using (Player p = new Player().LogIn())
        {
            HomeMainController home = p.Find<HomeMainController>();
            Assert.Equal("ATH000101", home.HomeCharController.CharImage.sprite.name);
            Assert.True(home.NewIcon.gameObject.activeSelf);
            Assert.True(p.GM.DialogPopWinController.gameObject.activeSelf);
            Assert.Equal("你就是新来的人吗？", p.GM.DialogPopWinController.TextDialog.text);
            p.Do("click GameManager/DialogPopWinController/SkipButton", "wait 0.5");
            Assert.False(p.GM.DialogPopWinController.gameObject.activeSelf);
            // Gold is set locally to 1, so seeing "3000" after the round trip shows the data was
            // fetched again on the home visit rather than kept.
            PlayerData.Instance.UserResources.gold = 1;
            p.Do("call HomeMainController.PastureScene");
            Assert.Equal("PastureScene", p.Screen);
            // Away from home, the top bar button shows the back sprite and OnBtnClick returns
            // home; on home it shows the settings sprite instead.
            Assert.Equal("home_btn_back", p.GM.HomeTopController.ImageBtn.sprite.name);
            p.Do("call HomeTopController.OnBtnClick");
            Assert.Equal("HomeScene", p.Screen);
            // The refresh arrives asynchronously, so the gold is polled rather than checked at
            // once.
            p.WaitFor(() => p.GM.HomeTopController.Gold.text == "3000");
            p.Idle();
            Assert.False(p.GM.DialogPopWinController.gameObject.activeSelf);
            // After the second visit the dialog stays closed, and the stored firstLogin flag is 1.
            Assert.Equal(1, PlayerPrefs.GetInt("firstLogin"));
        }
    }

    /// <summary>A tap shows the quest-1001 line until it is accepted, then the hour's line; a second tap hides it.</summary>
    [Fact]
    public void CharacterTapShowsQuestOrHourLineAndSecondTapHides()
    {
        using (Player p = new Player().LogIn())
        {
            HomeCharController c = p.Find<HomeCharController>();
            // While quest 1001 is unaccepted, the tap gives the quest line whatever the hour.
            p.Do("call HomeCharController.OnButtonCharClick");
            Assert.True(c.TextBg.gameObject.activeSelf);
            Assert.Equal(GobleMessage.loginfirst_over, c.Text.text);
            p.Do("call HomeCharController.OnButtonCharClick");
            Assert.False(c.TextBg.gameObject.activeSelf);
            // Only accepted, not handed in; accepting is enough to change the tap's line.
            Quest(p, "1001", false);
            p.Do("call HomeCharController.OnButtonCharClick");
            CardSkin skin = PlayerData.Instance.getUserCardDataById("ATH0001").skin;
            int hour = DateTime.Now.Hour;
            // The expected line by hour: 6–11 gives dialog1, 12–17 dialog2, 18–22 dialog3, and 23
            // or 0–5 dialog4; at 14:xx, for example, it is dialog2.
            string line = hour > 5 && hour < 12 ? skin.dialog1 : hour > 11 && hour < 18 ? skin.dialog2 : hour > 17 && hour < 23 ? skin.dialog3 : skin.dialog4;
            Assert.Equal(line, c.Text.text);
            Assert.True(c.TextBg.gameObject.activeSelf);
        }
    }

    /// <summary>Character list, develop and quests show their hint the first time, then open.</summary>
    [Fact]
    public void MenusShowTheirHintOnceThenOpen()
    {
        using (Player p = new Player().LogIn())
        {
            HomeCharController c = p.Find<HomeCharController>();
            // Each menu is tried twice. The first call stays on home and makes the leader say that
            // menu's hint; the second opens the screen. The top bar button then returns home
            // before the next menu, with Idle between steps so that each screen's server calls
            // finish.
            foreach (var m in new[] { ("ActorListScene", GobleMessage.loginfirst_zb), ("DevelopScene", GobleMessage.loginfirst_zz), ("QuestScene", GobleMessage.loginfirst_qy) })
            {
                p.Do("call HomeMainController." + m.Item1);
                Assert.Equal("HomeScene", p.Screen);
                Assert.Equal(m.Item2, c.Text.text);
                Assert.True(c.TextBg.gameObject.activeSelf);
                p.Do("call HomeMainController." + m.Item1);
                Assert.Equal(m.Item1, p.Screen);
                p.Idle();
                p.Do("call HomeTopController.OnBtnClick");
                p.Idle();
            }
        }
    }

    /// <summary>Banquet and map give their line while quest 1001 is not accepted, and open once it is.</summary>
    [Fact]
    public void BanquetAndMapWaitForQuest1001()
    {
        using (Player p = new Player().LogIn())
        {
            HomeCharController c = p.Find<HomeCharController>();
            // While 1001 is unaccepted, neither button leaves home; each only changes the leader's
            // line.
            p.Do("call HomeMainController.BanquetScene");
            Assert.Equal(GobleMessage.loginfirst_yh, c.Text.text);
            p.Do("call HomeMainController.MapScene");
            Assert.Equal(GobleMessage.loginfirst_cj, c.Text.text);
            Assert.Equal("HomeScene", p.Screen);
            Quest(p, "1001", false);
            p.Do("call HomeMainController.BanquetScene");
            Assert.Equal("BanquetScene", p.Screen);
            p.Idle();
            p.Do("call HomeTopController.OnBtnClick");
            p.Idle();
            p.Do("call HomeMainController.MapScene");
            Assert.Equal("MapScene", p.Screen);
        }
    }

    /// <summary>The offering box shakes, gives resources shown in the pop-up and the top bar, then is empty.</summary>
    [Fact]
    public void OfferingBoxGivesResourcesThenIsEmpty()
    {
        using (Player p = new Player().LogIn())
        {
            SettlementResPopWinController pop = p.GM.SettlementResPopWinController;
            // The short wait lets the shake begin, so a non-zero z angle is visible when checked.
            p.Do("call HomeMainController.OnBtnSQXClick", "wait 0.05");
            Assert.NotEqual(0f, p.Find<HomeMainController>().ReectSQX.localEulerAngles.z);
            p.WaitFor(() => pop.gameObject.activeSelf);
            p.Idle();
            UserResources r = PlayerData.Instance.UserResources;
            // The pop-up shows the gain, which is the new total less the starting 3000 gold and
            // 500 food; if gold is 3100, the pop-up shows "100".
            Assert.Equal((r.gold - 3000).ToString(), pop.TextGold.text);
            Assert.Equal((r.food - 500).ToString(), pop.TextFoot.text);
            // The gold gain must lie between 50 and 150.
            Assert.InRange(r.gold, 3050, 3150);
            Assert.Equal(r.gold.ToString(), p.GM.HomeTopController.Gold.text);
            Assert.Equal(r.food.ToString(), p.GM.HomeTopController.Food.text);
            int gold = r.gold;
            p.Do("call HomeMainController.OnBtnSQXClick");
            // The second open brings no reward. The test waits for the empty-box notice and checks
            // that gold is unchanged.
            p.WaitFor(() => Notices(p).Contains(GobleMessage.home_sqx_null));
            Assert.Equal(gold, r.gold);
            // The split count minus one is the number of times "actor/fengna" appears in the whole
            // log, which must be exactly once over both taps.
            Assert.Equal(1, p.Log.ToString().Split("actor/fengna").Length - 1);
        }
    }

    /// <summary>A new program within the server's 300 s gets the server's refusal (code 3) and its message.</summary>
    [Fact]
    public void OfferingBoxRefusedByServerWithin300s()
    {
        // The first Player is never disposed. The second reuses its server, which still holds the
        // first open and so refuses the second; disposing p stops that shared server.
        Player first = new Player().LogIn();
        first.Do("call HomeMainController.OnBtnSQXClick");
        first.WaitFor(() => first.GM.SettlementResPopWinController.gameObject.activeSelf);
        using (Player p = new Player(first.Server).LogIn())
        {
            // Read before the tap, so the check below shows that the refusal left the gold alone.
            string gold = p.GM.HomeTopController.Gold.text;
            p.Do("call HomeMainController.OnBtnSQXClick");
            p.WaitFor(() => p.GM.SureOptionPopwinController.gameObject.activeSelf);
            Assert.Equal(GobleMessage.shop_code_3, p.GM.SureOptionPopwinController.Content.text);
            Assert.Equal(gold, p.GM.HomeTopController.Gold.text);
        }
    }

    /// <summary>A good code steps through resources, items and the new character, then closes the shop.</summary>
    [Fact]
    public void RedeemCodeStepsThroughRewardsThenClosesShop()
    {
        using (Player p = new Player().LogIn())
        {
            SettlementPopwinController s = p.GM.SettlementPopwinController;
            // Redeem waits until idle, so the settlement pop-up is already on its resources step
            // here.
            Redeem(p, "WELCOME2024");
            Assert.True(s.ResourcesObject.activeSelf);
            Assert.Equal(new[] { "1000", "50", "200" }, new[] { s.TextGold.text, s.TextFaith.text, s.TextFood.text });
            // 4000 is the starting 3000 plus the code's 1000 gold.
            Assert.Equal("4000", p.GM.HomeTopController.Gold.text);
            // Each 0.35 s wait lets the current step finish showing before ActionButton advances.
            // The steps are resources, the first item, the second item, the new character, then
            // close.
            p.Do("wait 0.35", "click GameManager/SettlementPopwinController/ActionButton");
            Assert.True(s.EquipmentObject.activeSelf && !s.ResourcesObject.activeSelf);
            Assert.Equal(new[] { "30001", "妖精契约", "x2" }, new[] { s.EquipmentImage.sprite.name, s.EquipmentName.text, s.EquipmentCount.text });
            p.Do("wait 0.35", "click GameManager/SettlementPopwinController/ActionButton");
            Assert.Equal(new[] { "茶叶", "x3" }, new[] { s.EquipmentName.text, s.EquipmentCount.text });
            p.Do("wait 0.35", "click GameManager/SettlementPopwinController/ActionButton");
            Assert.True(s.CharObject.activeSelf && !s.EquipmentObject.activeSelf);
            Assert.Equal(new[] { "ATH000301", "女仆", "完美的女仆。" }, new[] { s.CharImage.sprite.name, s.TextName.text, s.TextDescription.text });
            Assert.True(s.NewImage.gameObject.activeSelf);
            // The new character also adds a card_add notice that carries its name.
            Assert.Contains(string.Format(GobleMessage.card_add, "女仆"), Notices(p));
            p.Do("wait 0.35", "click GameManager/SettlementPopwinController/ActionButton", "wait 0.5");
            Assert.False(s.gameObject.activeSelf);
            Assert.False(p.Find<PopShopController>().gameObject.activeSelf);
            Assert.NotNull(PlayerData.Instance.getUserCardDataById("ATH0003"));
            // The code gave x2, so a count of 4 means the account already held 2 of 30001.
            Assert.Equal(4, PlayerData.Instance.getUserEquipmentById("30001").countnumber);
        }
    }

    /// <summary>An unknown code and a code already used give their messages and no reward.</summary>
    [Fact]
    public void RedeemCodeUnknownAndUsedGiveMessages()
    {
        using (Player p = new Player().LogIn())
        {
            SureOptionPopwinController sure = p.GM.SureOptionPopwinController;
            // An unknown code opens the confirm pop-up with shop_code_2.
            Redeem(p, "NOPE");
            Assert.Equal(GobleMessage.shop_code_2, sure.Content.text);
            Assert.True(sure.gameObject.activeSelf);
            Redeem(p, "FIRSTONLY");
            // 3500 is 3000 plus the first use's 500 gold. The second use gets shop_code_3, the
            // same code the offering box refusal uses, and the gold stays at 3500 while the shop
            // stays open.
            Assert.Equal("3500", p.GM.HomeTopController.Gold.text);
            Redeem(p, "FIRSTONLY");
            Assert.Equal(GobleMessage.shop_code_3, sure.Content.text);
            Assert.Equal("3500", p.GM.HomeTopController.Gold.text);
            Assert.True(p.Find<PopShopController>().gameObject.activeSelf);
        }
    }

    /// <summary>The news shows its text and remembers its id, so the badge is gone at the next visit.</summary>
    [Fact]
    public void NewsShowsTextAndBadgeIsGoneNextVisit()
    {
        using (Player p = new Player().LogIn())
        {
            HomeMainController home = p.Find<HomeMainController>();
            Assert.True(home.NewIcon.gameObject.activeSelf);
            // Opening the news stores its id N001 under "newsid".
            p.Do("click GameManager/HomeScene/BtnNews");
            p.Idle();
            Assert.Equal("欢迎来到神社！本服务器是本地测试用的。", p.Find<PopNewController>().TextValue.text);
            Assert.Equal("N001", PlayerPrefs.GetString("newsid"));
            // The badge is checked on the next return home, so the test visits the warehouse and
            // comes back instead of checking right after closing.
            p.Do("call PopNewController.CloseView", "call HomeMainController.WarehouseScene");
            p.Idle();
            p.Do("call HomeTopController.OnBtnClick");
            Assert.False(home.NewIcon.gameObject.activeSelf);
        }
    }

    /// <summary>The top bar shows name, level, exp text and bar, gold, faith and food, and follows a reward.</summary>
    [Fact]
    public void TopBarShowsResourcesAndFollowsChanges()
    {
        using (Player p = new Player().LogIn())
        {
            HomeTopController top = p.GM.HomeTopController;
            Func<string[]> texts = () => new[] { top.GameName.text, top.Level.text, top.ExpText.text, top.Gold.text, top.Faith.text, top.Food.text };
            // These are the account's starting values. The exp text reads current/needed, and the
            // bar's fill is their ratio, 0/100 here.
            Assert.Equal(new[] { "测试者", "1", "0/100", "3000", "100", "500" }, texts());
            Assert.Equal(0f, top.ExpImage.fillAmount);
            Assert.Equal("home_btn_setting", top.ImageBtn.sprite.name);
            // After quest 4001 is accepted and handed in, exp is 10, gold +50, faith +10 and food
            // +30. The fill is 10/100 = 0.1, compared to three decimals.
            Quest(p, "4001", true);
            Assert.Equal(new[] { "测试者", "1", "10/100", "3050", "110", "530" }, texts());
            Assert.Equal(0.1f, top.ExpImage.fillAmount, 3);
        }
    }

    /// <summary>Settings' sliders set the volumes, saved on close and used at the next start; exit ends the program.</summary>
    [Fact]
    public void SettingsVolumesSavedAndUsedAtNextStartAndExitQuits()
    {
        string data;
        using (Player p = new Player().LogIn())
        {
            // The data folder is kept so that the second Player, built on the same path, starts
            // with what the first one saved.
            data = p.DataPath;
            PopSettingController set = p.GM.HomeTopController.PopSettingController;
            p.Do("call HomeTopController.OnBtnClick");
            Assert.True(set.gameObject.activeSelf);
            Assert.Equal(1f, set.SliderMusic.value);
            p.Do("type GameManager/HomeTopController/PopSettingController/SliderMusic 0.3", "call PopSettingController.OnMusicValueChange",
                "type GameManager/HomeTopController/PopSettingController/SliderEffict 0.6", "call PopSettingController.OnEffictValueChange");
            Assert.Equal(0.3f, p.GM.SoundManage.BackMusicSource.volume);
            Assert.Equal(0.6f, p.GM.SoundManage.SoundSource.volume);
            // Moving the sliders changes the audio sources at once, but the stored value is not
            // yet 0.3; closing the settings saves it.
            Assert.NotEqual(0.3f, PlayerPrefs.GetFloat("SoundMusic"));
            p.Do("call PopSettingController.CloseView");
            Assert.False(set.gameObject.activeSelf);
        }
        // No login happens before these checks, so the saved volumes must already apply when the
        // program starts.
        using (Player p = new Player(dataPath: data))
        {
            Assert.Equal(0.3f, p.GM.SoundManage.BackMusicSource.volume);
            Assert.Equal(0.6f, p.GM.SoundManage.SoundSource.volume);
            p.LogIn().Do("call HomeTopController.OnBtnClick");
            Assert.Equal(0.3f, p.GM.HomeTopController.PopSettingController.SliderMusic.value);
            // The flag is false until the exit button is pressed, so the next assertion shows the
            // button set it.
            Assert.False(EngineLoop.QuitRequested);
            p.Do("call PopSettingController.OnBtnExitGameClick");
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}
