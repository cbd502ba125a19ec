/*
 * Drives the character list and its detail panel through a scripted Player and checks the live UI
 * components and the stored PlayerData cards. Each test logs in, dismisses the opening dialog and
 * opens the list with OpenList, then issues click, call and type commands. The helpers Call and
 * ChooseItem read the text of the show command, find a row in it, and reuse that row's first
 * space-separated token as the target of another command, so they depend on that output format.
 * Heads and Detail look their components up again on each call. The tests cover browsing, tabs,
 * spell locks, outfit changes, equipment and stat points, including refused requests that leave
 * the stored card as it was.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterTests
{
    /// <summary>Logs in, optionally redeems WELCOME2024 (card ATH0003), and opens the character list.</summary>
    private static Player OpenList(bool secondCard = false)
    {
        // LogIn returns the same player, so the chain hands back a logged-in instance.
        Player p = new Player().LogIn();
        // The skip click comes before any navigation, and every test in both classes repeats it.
        p.Do("click DialogPopWinController/SkipButton");
        if (secondCard)
        {
            // The three commands run in order: open the shop, type the code into its input field,
            // then call the confirm handler. Idle lets the reply land before the list is opened.
            p.Do("click HomeScene/BtnShop", "type HomeScene/PopShopController/InputFiled WELCOME2024", "call PopShopController.OnBtnShopComClick");
            p.Idle();
        }
        // Both scene calls go in one Do. WaitFor then blocks until the player's Screen reads
        // ActorListScene, so the returned player is already on the list.
        p.Do("call HomeMainController.ActorListScene", "call HomeMainController.ActorListScene");
        p.WaitFor(() => p.Screen == "ActorListScene");
        return p;
    }

    /// <summary>Runs `call N method` on the object whose path ends with path (N taken from `show`).</summary>
    private static string Call(Player p, string path, string method)
    {
        // Takes the first show line containing "/path [", so the name must match up to the type
        // bracket. For example, "CharHead2" matches "…/CharHead2 [Button]" but not "…/CharHead21
        // [". If no line matches, First throws.
        string line = p.Do("show").Split('\n').First(l => l.Contains("/" + path + " ["));
        // The line's first space-separated token is the object reference that call expects before
        // the method name.
        return p.Do("call " + line.Split(' ')[0] + " " + method);
    }

    /// <summary>Clicks the button of the item list's row that shows that item name.</summary>
    private static void ChooseItem(Player p, string name)
    {
        string[] lines = p.Do("show").Split('\n');
        // FindIndex returns -1 when no row shows the name, and Skip(-1) then skips nothing, so the
        // search starts from the top.
        int i = System.Array.FindIndex(lines, l => l.EndsWith("/TextName [Text] text=\"" + name + "\""));
        // The first BtnClick at or after the name line is taken as that row's button, which relies
        // on show listing a row's name before its button.
        string button = lines.Skip(i).First(l => l.EndsWith("/BtnClick [Button]"));
        p.Do("click " + button.Split(' ')[0]);
        p.Idle();
    }

    private static CharHeadController[] Heads(Player p)
    {
        // The head group is looked up below the list controller's rectTransform. mItemList holds
        // every head slot, including inactive ones, as the five-entry assertion below shows.
        return p.Find<CharHeadGroup>(p.Find<ActorListController>().rectTransform).mItemList;
    }

    private static CharDetailController Detail(Player p)
    {
        return p.Find<CharDetailController>();
    }

    /// <summary>A short row of heads; a head opens the detail; browsing wraps; tabs; closing brings the top bar back.</summary>
    [Fact]
    public void ListOpensDetailBrowsesTabsAndCloses()
    {
        // Passing true redeems the extra card, so the list holds two characters.
        using (Player p = OpenList(true))
        {
            CharHeadController[] heads = Heads(p);
            // There are five head slots, and only the first two are active for the two owned
            // cards.
            Assert.Equal(new[] { true, true, false, false, false }, heads.Select(h => h.gameObject.activeSelf));
            Assert.Equal("女仆", heads[1].Name.text);
            Assert.Equal("ATH000301", heads[1].ImageCharHead.sprite.name);

            // CharHead2 is the second slot, the same head as heads[1].
            Call(p, "CharHead2", "CharHeadController.ButtonClick");
            CharDetailController d = Detail(p);
            Assert.True(d.gameObject.activeSelf);
            // The top bar is hidden while the detail is open, and the check after CloseCharDetail
            // expects it back.
            Assert.False(p.GM.HomeTopController.gameObject.activeSelf);
            // A freshly granted card shows level 1, 0/100 experience and 0 loyalty.
            Assert.Equal(new[] { "女仆", "女仆装", "1", "0/100", "0" }, new[] { d.CharName.text, d.CharSkinName.text, d.CharLevel.text, d.CharExp.text, d.CharLoyalty.text });
            Assert.Equal("ATH000301", d.CharImage.sprite.name);
            // The attribute tab is the default. Its button is not interactable and its panel is
            // shown, which is the same pattern the other tabs follow.
            Assert.False(d.SXButton.interactable);
            Assert.True(d.charDetailSxController.gameObject.activeSelf);

            // The trace starts on the second card. Right wraps to the first card, left from the
            // first wraps to the second, and left again reaches the first, so browsing wraps both
            // ways.
            p.Do("call ActorListController.OnBtnRightClick");
            Assert.Equal("巫女", d.CharName.text);
            p.Do("call ActorListController.OnBtnLeftClick");
            Assert.Equal("女仆", d.CharName.text);
            p.Do("call ActorListController.OnBtnLeftClick");
            Assert.Equal("巫女", d.CharName.text);

            p.Do("click CharDetail/ZBButton");
            // Only the pressed tab's button is disabled, and only its panel is active.
            Assert.Equal(new[] { true, false, true }, new[] { d.SXButton.interactable, d.ZBButton.interactable, d.FKButton.interactable });
            Assert.True(d.charDetailZbController.gameObject.activeSelf);
            Assert.False(d.charDetailSxController.gameObject.activeSelf);
            p.Do("click CharDetail/FKButton");
            Assert.False(d.FKButton.interactable);
            Assert.True(d.charDetailFKController.gameObject.activeSelf);
            Assert.False(d.charDetailZbController.gameObject.activeSelf);

            // Closing hides the detail; the head list stays.
            p.Do("call ActorListController.CloseCharDetail");
            Assert.False(d.gameObject.activeSelf);
            Assert.True(p.GM.HomeTopController.gameObject.activeSelf);
        }
    }

    /// <summary>The spell card tab shows the skin's three spells, locked while the level is below need_level.</summary>
    [Fact]
    public void SpellTabLocksSpellsAboveTheLevel()
    {
        // No second card here, so the list holds one character.
        using (Player p = OpenList())
        {
            Call(p, "CharHead1", "CharHeadController.ButtonClick");
            p.Do("click CharDetail/FKButton");
            CharDetailFKController fk = Detail(p).charDetailFKController;
            Assert.Equal("灵符「驱魔」", fk.TextAtkName.text);
            Assert.Equal("对全体敌人造成1.5倍弹幕伤害。", fk.TextAtkContent.text);
            // The card is level 1, so of the need levels 1, 5 and 10 only the first spell is
            // reached.
            Assert.Equal(new[] { "需要等级1", "需要等级5", "需要等级10" }, new[] { fk.TextAtkNeed.text, fk.TextDefNeed.text, fk.TextAidNeed.text });
            // These images are shown only for the two spells still above the card's level.
            Assert.Equal(new[] { false, true, true }, new[] { fk.ImageAtk, fk.ImageDef, fk.ImageAid }.Select(i => i.gameObject.activeSelf));
        }
    }

    /// <summary>Change outfit redraws with the next owned skin, wraps to the first, and closing reloads the head.</summary>
    [Fact]
    public void ChangeOutfitShowsNextSkinAndReloadsHead()
    {
        using (Player p = OpenList())
        {
            Call(p, "CharHead1", "CharHeadController.ButtonClick");
            CharDetailController d = Detail(p);
            Assert.True(d.ChangeSkinButton.interactable);
            // Idle waits for the skin change to finish before the redraw is checked.
            p.Do("call CharDetailController.OnBtnChangeSkinClick");
            p.Idle();
            Assert.Equal("ATH000102", d.CharImage.sprite.name);
            Assert.Equal("冬装", d.CharSkinName.text);
            Assert.Equal("雪符「冬之封印」", d.charDetailFKController.TextAtkName.text);
            // The list head keeps the old skin while the detail is open, and the check after
            // closing shows it reloaded.
            Assert.Equal("ATH000101", Heads(p)[0].ImageCharHead.sprite.name);
            p.Do("call ActorListController.CloseCharDetail");
            Assert.Equal("ATH000102", Heads(p)[0].ImageCharHead.sprite.name);

            // A second change moves past the winter skin and shows the first skin's name again.
            Call(p, "CharHead1", "CharHeadController.ButtonClick");
            p.Do("call CharDetailController.OnBtnChangeSkinClick");
            p.Idle();
            Assert.Equal("红白巫女服", d.CharSkinName.text);
        }
    }

    /// <summary>A one-skin card has the button disabled, and a forced change is refused and leaves the detail.</summary>
    [Fact]
    public void OneSkinCardCannotChangeOutfit()
    {
        using (Player p = OpenList(true))
        {
            // CharHead2 is the card from the extra redemption, which has one skin.
            Call(p, "CharHead2", "CharHeadController.ButtonClick");
            CharDetailController d = Detail(p);
            Assert.False(d.ChangeSkinButton.interactable);
            // The handler is called directly even though the button is disabled. The log shows the
            // request was still sent, and the image and stored skinid stay unchanged.
            p.Do("call CharDetailController.OnBtnChangeSkinClick");
            p.Idle();
            Assert.Contains("actor/changeSkin", p.Log.ToString());
            Assert.Equal("ATH000301", d.CharImage.sprite.name);
            Assert.Equal("ATH000301", PlayerData.Instance.getUserCardDataById("ATH0003").skinid);
        }
    }

    /// <summary>The weapon slot's list; choosing the equipped item takes it off, choosing it again equips it; stats follow.</summary>
    [Fact]
    public void EquipmentTabTakesOffAndEquips()
    {
        using (Player p = OpenList())
        {
            Call(p, "CharHead1", "CharHeadController.ButtonClick");
            CharDetailController d = Detail(p);
            CharDetailZbController zb = d.charDetailZbController;
            // The baseline ranged attack is 26 with the weapon on.
            Assert.Equal("26", d.charDetailSxController.TextAtkRang.text);
            p.Do("click CharDetail/ZBButton");
            Assert.Equal("御币", zb.TextWq.text);
            Assert.Equal("", zb.TextFj.text);
            // Argument 1 opens the weapon slot's list. Slot 2, checked at the end of the test,
            // lists nothing.
            p.Do("call CharDetailZbController.OnBtnSlotClick 1");
            Assert.True(d.charDetailFKListController.gameObject.activeSelf);
            Assert.Equal("弹幕+6 命中+2", p.Find<CharDetailFKListController>().TrfGroup.GetChild(0).GetComponent<CharCardEquipItem>().TextDes.text);
            // Choosing the equipped item takes it off. Ranged attack drops from 26 to 20, the +6
            // in its description.
            ChooseItem(p, "御币");
            Assert.False(d.charDetailFKListController.gameObject.activeSelf);
            Assert.Equal("", zb.TextWq.text);
            Assert.False(zb.ImageWq.gameObject.activeSelf);
            p.Do("click CharDetail/SXButton");
            Assert.Equal(new[] { "20", "12", "10" }, new[] { d.charDetailSxController.TextAtkRang.text, d.charDetailSxController.TextHitrate.text, d.charDetailSxController.TextCrit.text });

            // Switches back to the equipment tab, then reopens the weapon slot.
            p.Do("click CharDetail/ZBButton", "call CharDetailZbController.OnBtnSlotClick 1");
            ChooseItem(p, "御币");
            Assert.Equal("御币", zb.TextWq.text);
            Assert.Equal("10002", zb.ImageWq.sprite.name);
            p.Do("click CharDetail/SXButton");
            Assert.Equal("26", d.charDetailSxController.TextAtkRang.text);

            p.Do("click CharDetail/ZBButton", "call CharDetailZbController.OnBtnSlotClick 2");
            // Children are counted after one EngineLoop frame.
            EngineLoop.Frame();
            Assert.Equal(0, p.Find<CharDetailFKListController>().TrfGroup.childCount);
        }
    }

    /// <summary>A second weapon given to the card replaces the equipped one; a refused change shows the error and keeps the slot.</summary>
    [Fact]
    public void OtherWeaponReplacesEquippedAndRefusalKeepsSlot()
    {
        using (Player p = OpenList())
        {
            // Goes home, then gives an item from the warehouse to a character through the gift
            // pop-up. This puts a second weapon on the card before the list is opened again.
            p.Do("call HomeTopController.OnBtnClick");
            p.Idle();
            p.Do("call HomeMainController.WarehouseScene", "click WarehouseItem(Clone)/BtnClick", "call WarehouseUsePop.OnBtnNoamalGiftClick",
                "call CharHeadMiniController.ButtonClick", "call GeneralOptionPopwinController.OnConfirmClick");
            p.Idle();
            p.Do("call HomeTopController.OnBtnClick");
            p.Idle();
            p.Do("call HomeMainController.ActorListScene");
            Call(p, "CharHead1", "CharHeadController.ButtonClick");
            CharDetailController d = Detail(p);
            p.Do("click CharDetail/ZBButton", "call CharDetailZbController.OnBtnSlotClick 1");
            // Choosing the other weapon replaces the equipped one in the slot.
            ChooseItem(p, "木刀");
            Assert.Equal("木刀", d.charDetailZbController.TextWq.text);
            p.Do("click CharDetail/SXButton");
            Assert.Equal(new[] { "19", "20" }, new[] { d.charDetailSxController.TextAtkMel.text, d.charDetailSxController.TextAtkRang.text });

            // Adds an equipment record to the card directly in PlayerData, so it appears in the
            // list without having come through the normal flow.
            UserCardEquipment unknown = new UserCardEquipment { cardid = "ATH0001", equipmentid = "10003", equipmentData = GameData.Instance.getEquipmentData("10003") };
            PlayerData.Instance.updataUserCardEquipmentData(unknown);
            p.Do("click CharDetail/ZBButton", "call CharDetailZbController.OnBtnSlotClick 1");
            // The equip request for it is refused. The error pop-up shows, and both the slot text
            // and the stored weapon id keep the previous weapon.
            ChooseItem(p, "八卦炉");
            Assert.Equal("系统错误，请稍后重试。", p.GM.SureOptionPopwinController.Content.text);
            Assert.True(p.GM.SureOptionPopwinController.gameObject.activeSelf);
            Assert.Equal("木刀", d.charDetailZbController.TextWq.text);
            Assert.Equal("10001", PlayerData.Instance.getUserCardDataById("ATH0001").equipment_id_wq);
        }
    }

    /// <summary>Feat points raise stats one by one (no more than the feat), are sent, and the reply's card is shown.</summary>
    [Fact]
    public void StatPointsAreSpentAndSent()
    {
        using (Player p = OpenList())
        {
            Call(p, "CharHead1", "CharHeadController.ButtonClick");
            CharDetailSxController sx = Detail(p).charDetailSxController;
            // With no pending points, submit sends nothing, so no wait pop-up appears.
            p.Do("call CharDetailSxController.OnBtnSubmitClick");
            Assert.False(p.GM.WaitPopwinController.gameObject.activeSelf);
            // Four add clicks leave the displayed feat at 0. The displayed stats include the
            // pending points before anything is sent.
            p.Do("call CharDetailSxController.OnBtnAddClick 0", "call CharDetailSxController.OnBtnAddClick 0", "call CharDetailSxController.OnBtnAddClick 2",
                "call CharDetailSxController.OnBtnAddClick 7");
            Assert.Equal(new[] { "16", "141", "12", "0" }, new[] { sx.TextAtkMel.text, sx.TextHp.text, sx.TextLucky.text, sx.TextFeat.text });
            p.Do("call CharDetailSxController.OnBtnSubmitClick");
            p.Idle();
            UserCardData card = PlayerData.Instance.getUserCardDataById("ATH0001");
            // After the reply, the stored card is read back and compared with the values the panel
            // shows.
            Assert.Equal(new[] { 14, 121, 0 }, new[] { card.atk_mel, card.hp, card.feat });
            Assert.Equal(new[] { "16", "141", "0" }, new[] { sx.TextAtkMel.text, sx.TextHp.text, sx.TextFeat.text });
            // With one card, browsing right wraps to the same card, and the panel still shows the
            // sent value.
            p.Do("call ActorListController.OnBtnRightClick");
            Assert.Equal("16", sx.TextAtkMel.text);
        }
    }

    /// <summary>Raising more than the server's feat is refused: the error shows and the stored card and pending points stay.</summary>
    [Fact]
    public void RaisingMoreThanFeatIsRefused()
    {
        using (Player p = OpenList())
        {
            // Raises only the local feat to 4, so the client lets four points through while the
            // request exceeds what the server allows.
            PlayerData.Instance.getUserCardDataById("ATH0001").feat = 4;
            Call(p, "CharHead1", "CharHeadController.ButtonClick");
            CharDetailSxController sx = Detail(p).charDetailSxController;
            p.Do("call CharDetailSxController.OnBtnAddClick 3", "call CharDetailSxController.OnBtnAddClick 3", "call CharDetailSxController.OnBtnAddClick 3",
                "call CharDetailSxController.OnBtnAddClick 3", "call CharDetailSxController.OnBtnSubmitClick");
            p.Idle();
            Assert.Equal("系统错误，请稍后重试。", p.GM.SureOptionPopwinController.Content.text);
            // The stored defence stays at 8, while the panel keeps the pending points and a feat
            // of 0.
            Assert.Equal(8, PlayerData.Instance.getUserCardDataById("ATH0001").def);
            Assert.Equal(new[] { "14", "0" }, new[] { sx.TextDef.text, sx.TextFeat.text });
        }
    }
}
