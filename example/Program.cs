// The start: builds the scene the engine would have loaded (objects, components, scene values, prefabs) and runs
// the player loop with typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's one scene. Object references that a scene file would hold are filled by SceneWiring (a child named
/// after each empty field); this class adds what the wiring cannot know: arrays, shared references, values, which
/// objects start hidden, and the prefabs.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Builds the scene with its root inactive, wires it, sets the scene values, registers the prefabs, calls
    /// configure (e.g. to point START_IP/RES_LIST_URL elsewhere with the server flags off), then activates the root
    /// so that the objects wake as at a scene load. Returns the root (the GameManager object).
    /// </summary>
    public static GameObject Build(Action<GameManager> configure = null)
    {
        GameObject root = new GameObject("GameManager");
        root.SetActive(false);
        GameManager gm = root.AddComponent<GameManager>();
        gm.GAME_VERSION = "1.0.0";
        gm.LocalServer = true;
        // The test and main servers that GameManager names are reached on this machine.
        UnityEngine.Networking.UnityWebRequest.Hosts["203.0.113.10"] = "localhost";

        Camera camera = Add<Camera>(gm, "Main Camera");
        camera.gameObject.tag = "MainCamera";
        camera.gameObject.AddComponent<CameraController>();
        PreLoadingController preLoading = Add<PreLoadingController>(gm, "PreLoading");
        preLoading.canvasGroup = preLoading.gameObject.AddComponent<CanvasGroup>();
        gm.nowObject = preLoading.gameObject;

        // The screens, in the order of the indexes in GameManager.LoadScene.
        gm.gameObjects = new List<GameObject>();
        LoginMainController login = AddScreen<LoginMainController>(gm, "LoginScene");
        AddScreen<RegisMainController>(gm, "RegisScene");
        HomeMainController home = AddScreen<HomeMainController>(gm, "HomeScene");
        ActorListController actors = AddScreen<ActorListController>(gm, "ActorListScene");
        BanquetMainController banquet = AddScreen<BanquetMainController>(gm, "BanquetScene");
        DevelopController develop = AddScreen<DevelopController>(gm, "DevelopScene");
        MapMainController map = AddScreen<MapMainController>(gm, "MapScene");
        MapSelectController mapSelect = AddScreen<MapSelectController>(gm, "MapSelectScene");
        AddScreen<PastureController>(gm, "PastureScene");
        QuestController quest = AddScreen<QuestController>(gm, "QuestScene");
        SetTeamController setTeam = AddScreen<SetTeamController>(gm, "SetTeamScene");
        WarehouseController warehouse = AddScreen<WarehouseController>(gm, "WarehouseScene");
        BattleController battle = AddScreen<BattleController>(gm, "BattleScene");

        // Login: the test-server toggle sits in the hidden debug panel (DebugClick 0, 1, 2 opens it).
        login.DebugObject = Obj(login, "DebugObject", false);
        login.TestServerCheck = Add<Toggle>(login.DebugObject.transform, "TestServerCheck");

        // Home: the redeem-code and news pop-ups, opened by the buttons' scene hooks.
        home.PopShopController = Add<PopShopController>(home, "PopShopController", false);
        Add<Button>(home, "BtnShop").onClick.AddListener(home.PopShopController.OpenView);
        Add<Button>(home, "BtnNews").onClick.AddListener(Add<PopNewController>(home, "PopNewController", false).OpenView);

        // Character list: the list view with its content and its row prefab (5 heads); the detail view, whose
        // equipment tab and the detail itself share one item list.
        LoopListView2 list = actors.mLoopListView = Add<LoopListView2>(actors, "mLoopListView");
        actors.rectTransform = (RectTransform)Obj(list, "Content").transform;
        CharHeadGroup row = Add<CharHeadGroup>(list, "CharHeadGroup", false);
        row.gameObject.AddComponent<LoopListViewItem2>();
        row.mItemList = Kids<CharHeadController>(row, Names("CharHead", 1, 5));
        list.ItemPrefabDataList.Add(new ItemPrefabConfData { mItemPrefab = row.gameObject });
        CharDetailController detail = actors.charDetailController = Add<CharDetailController>(actors, "CharDetail", false);
        detail.charDetailZbController = Add<CharDetailZbController>(detail, "charDetailZbController");
        detail.charDetailFKListController = detail.charDetailZbController.CharDetailFKListController =
            Add<CharDetailFKListController>(detail.charDetailZbController, "CharDetailFKListController", false);

        // Banquet: one button a banquet type (1 to 4) on the type panel.
        banquet.BanquetType = Obj(banquet, "BanquetType");
        banquet.buttons = Kids<Button>(banquet.BanquetType.transform, Names("BtnBanquet", 1, 4)).ToList();

        // Develop: one card and one title sprite for each of the 7 blueprint types.
        develop.UserCardIdArray = Names("ATH000", 1, 7);
        develop.SpriteArray = Sprites(Names("develop_type", 0, 7));

        // Map: an item is placed by its own rect.
        map.MapItemPre = Add<MapItem>(map, "MapItemPre", false);
        map.MapItemPre.RectTrf = (RectTransform)map.MapItemPre.transform;

        // Stage select: 7 slots, the team tabs' "on" marks, and the difficulty pop-up's images and sprites.
        mapSelect.MapCharInfoPanelArray = Kids<MapCharInfoPanel>(mapSelect, Names("MapCharInfoPanel", 1, 7));
        mapSelect.BtnTeamOnArray = Kids<Transform>(mapSelect, Names("BtnTeamOn", 1, 3));
        DifficultyChoicePop difficulty = mapSelect.DifficultyChoicePop = Add<DifficultyChoicePop>(mapSelect, "DifficultyChoicePop", false);
        string[] levels = { "easy", "normal", "hard", "lunatic" };
        difficulty.ImageNdArray = Kids<Image>(difficulty, levels.Select(l => "ImageNd_" + l).ToArray());
        difficulty.SpriteNormalArray = Sprites(levels.Select(l => "mapselect_nd_" + l).ToArray());
        difficulty.SpriteOnArray = Sprites(levels.Select(l => "mapselect_nd_" + l + "_on").ToArray());
        difficulty.SpriteOffArray = Sprites(levels.Select(l => "mapselect_nd_" + l + "_off").ToArray());

        // Team setup: the six named slots under the team, the item pop-up, and the drag template, whose ghost,
        // team and canvas are shared by all its copies.
        Transform team = Obj(setTeam, "TrfTeam").transform;
        setTeam.TrfPointArray = Kids<Transform>(team, "ATK1Point", "ATK2Point", "DEF1Point", "DEF2Point", "ZY1Point", "ZY2Point");
        setTeam.CJButtons = Kids<Button>(setTeam, "CJButton1", "CJButton2");
        setTeam.TrfUserItemPop = Obj(setTeam, "TrfUserItemPop", false).transform;
        setTeam.TrfItemRoot = Obj(setTeam.TrfUserItemPop, "TrfItemRoot").transform;
        setTeam.TempWarehouseItem = Add<WarehouseItem>(setTeam.TrfUserItemPop, "WarehouseItem", false);
        DragCharItem drag = setTeam.TempDragCharItem = Add<DragCharItem>(setTeam, "DragCharItem", false);
        drag.CGRoot = drag.gameObject.AddComponent<CanvasGroup>();
        drag.TrfTeam = team;
        drag.CanvasRectangle = (RectTransform)setTeam.transform;
        drag.TempCharItem = (RectTransform)Obj(setTeam, "TempCharItem", false).transform;

        // Warehouse: one tab mark for each equipment type (1 to 5).
        warehouse.TrfBtnSelectedArray = Kids<Transform>(warehouse, Names("BtnSelected", 1, 5));

        // Battle: one effect manager shared by the actors; hit effects are hidden templates whose clips (0.5 s) end
        // them with EfficeScript.End; the result panel sits on the settlement button.
        EfficManager effic = battle.EfficManager = Add<EfficManager>(battle, "EfficManager");
        effic.Fire = Add<EfficeScript>(effic, "Fire", false).gameObject;
        effic.Block = Add<EfficeScript>(effic, "Block", false).gameObject;
        effic.Da = Add<EfficeScript>(effic, "Da", false).gameObject;
        effic.Zhan = Add<EfficeScript>(effic, "Zhan", false).gameObject;
        foreach (GameObject hit in new[] { effic.Fire, effic.Block, effic.Da, effic.Zhan })
        {
            hit.AddComponent<Animator>().SetClip(hit.name, 0.5f, "End");
        }
        effic.Servitor = Obj(effic, "Servitor", false);
        battle.BattleActorItem = Add<BattleActorItem>(battle, "BattleActorItem", false);
        battle.BattleActorItem.EfficManager = effic;
        battle.SettlementButton = Add<Button>(battle, "SettlementButton", false);
        BattleSettlementItem result = battle.SettlementButton.gameObject.AddComponent<BattleSettlementItem>();
        result.Actor = Obj(result, "Actor", false);
        result.ActorHead = Add<Image>(result.Actor.transform, "ActorHead");
        result.Name = Add<Text>(result.Actor.transform, "Name");
        result.Exp = Add<Text>(result.Actor.transform, "Exp");
        result.Item = Add<Image>(result, "Item", false);
        result.Number = Add<Text>(result.Item, "Number");

        // Sound: both sources on one object; the click effect draws into a texture.
        SoundManage sound = gm.SoundManage = Add<SoundManage>(gm, "SoundManage");
        sound.SoundSource = sound.gameObject.AddComponent<AudioSource>();
        sound.BackMusicSource = sound.gameObject.AddComponent<AudioSource>();
        Add<ClickMoveEffect>(gm, "ClickMoveEffect").ShowTexture = new RenderTexture();

        SceneWiring.Wire(root);

        // Values of wired objects, and the objects that start hidden (pop-ups that hide themselves in Awake stay
        // active so that they wake at load).
        gm.HomeTopController.SprintArray = Sprites("home_btn_setting", "home_btn_back");
        quest.QuestItem.SpriteArray = Sprites("quest_state_0", "quest_state_1", "quest_state_2");
        Scroll(actors.rectTransform, false);
        Scroll(quest.TrfGroup, true);
        Scroll(warehouse.TrfGroup, true);
        BattleActorItem actor = battle.BattleActorItem;
        Hide(gm.HomeTopController, gm.HomeTopController.PopSettingController, develop.DevelopItem, develop.DevelopItem.NeedItem,
            mapSelect.MapDataItem, quest.QuestItem, warehouse.WarehouseItem, warehouse.WarehouseUsePop,
            battle.RunSpeed.transform, actor.None, actor.Miss, actor.Recover, actor.Decover, actor.Crit,
            detail.charDetailFKListController.CharCardEquipItem);
        // The buff icon template stays active but clear: its copies are never shown, they fade in.
        actor.BuffName.color = new Color(1, 1, 1, 0);

        // Parts that the code shows and hides as one hold the objects inside them.
        Into(home.HomeCharController.TextBg, home.HomeCharController.Text);
        foreach (MapCharInfoPanel p in mapSelect.MapCharInfoPanelArray)
        {
            Into(p.TrfInfo, p.ImageChar, p.TextName, p.TxtX, p.TxtLv, p.TxtP, p.TxtL, p.TxtHp, p.TxtDef, p.ImageAtk, p.ImageDef, p.ImageAid);
        }
        Into(banquet.BanquetDetail.transform, banquet.GoldText, banquet.FoodText, banquet.TimeText, banquet.ImageType,
            banquet.ButtonYHZB, banquet.ButtonYHKS, banquet.ButtonKSCB, banquet.ButtonBack);
        Into(banquet.ButtonKSCB, banquet.KSCBTextNumber);
        Into(setTeam.RectLeader, setTeam.ImageLeaderChar, setTeam.ImageHpSlider, setTeam.TextHpValue);
        Into(drag.Body, drag.ImageChar, drag.ImageMask);
        WarehouseUsePop use = warehouse.WarehouseUsePop;
        Into(use.TrfNoamal, use.BtnNormalSell, use.BtnNormalGift);
        Into(use.TrfSell, use.TextCurrSellCount);
        Into(use.TrfGift, use.TextCurrGiftCount);
        Into(battle.RunSpeed.transform, battle.MinButton, battle.AddButton, battle.SpeedImage);
        Into(actor.HUD, actor.HpImg, actor.HpText);
        Into(actor.canvas, actor.HUD, actor.ActorImage, actor.SpellName, actor.BuffName, actor.None, actor.Miss, actor.Recover,
            actor.Decover, actor.Crit);
        SettlementPopwinController settlement = gm.SettlementPopwinController;
        Into(settlement.ResourcesObject.transform, settlement.TextGold, settlement.TextFaith, settlement.TextFood);
        Into(settlement.EquipmentObject.transform, settlement.EquipmentImage, settlement.EquipmentName, settlement.EquipmentCount);
        Into(settlement.CharObject.transform, settlement.CharImage, settlement.NewImage, settlement.TextSkinname, settlement.TextName,
            settlement.TextDescription);
        SettlementResPopWinController res = gm.SettlementResPopWinController;
        Into(res.CGRoot, res.RectRoot);
        Into(res.RectRoot, res.TrfResGold, res.TrfResFoot, res.TrfResFaith);
        Into(res.TrfResGold, res.TextGold);
        Into(res.TrfResFoot, res.TextFoot);
        Into(res.TrfResFaith, res.TextFaith);

        Prefab("Prefabs/SystemPoint", typeof(SystemPointController), typeof(CanvasGroup));
        Hide(Prefab("Prefabs/CharHeadMini", typeof(CharHeadMiniController)).GetComponent<CharHeadMiniController>().ImageState1);

        if (configure != null)
        {
            configure(gm);
        }
        root.SetActive(true);
        return root;
    }

    private static T AddScreen<T>(GameManager gm, string name) where T : Component
    {
        T screen = Add<T>(gm, name, false);
        gm.gameObjects.Add(screen.gameObject);
        return screen;
    }

    /// <summary>A new child of parent; it is parented before any component is added, so nothing wakes early.</summary>
    private static GameObject Obj(Component parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    private static T Add<T>(Component parent, string name, bool active = true) where T : Component
    {
        return Obj(parent, name, active).AddComponent<T>();
    }

    private static T[] Kids<T>(Component parent, params string[] names) where T : Component
    {
        return names.Select(n => Add<T>(parent, n)).ToArray();
    }

    /// <summary>prefix + first .. prefix + (first + count - 1).</summary>
    private static string[] Names(string prefix, int first, int count)
    {
        return Enumerable.Range(first, count).Select(i => prefix + i).ToArray();
    }

    /// <summary>Blank sprites named as the art would be.</summary>
    private static Sprite[] Sprites(params string[] names)
    {
        return names.Select(n => new Sprite { name = n }).ToArray();
    }

    private static void Hide(params Component[] components)
    {
        foreach (Component c in components)
        {
            c.gameObject.SetActive(false);
        }
    }

    private static void Into(Component container, params Component[] parts)
    {
        foreach (Component part in parts)
        {
            part.transform.SetParent(container.transform, false);
        }
    }

    /// <summary>A scroll content: a drop that barely moved it clicks the pressed button.</summary>
    private static void Scroll(Transform content, bool moveX)
    {
        ContentTool tool = content.gameObject.AddComponent<ContentTool>();
        tool.moveX = moveX;
        tool.canMoveValue = 10;
    }

    /// <summary>A prefab for Resources.Load: registered first (out of the scene, so nothing wakes), then built and wired.</summary>
    private static GameObject Prefab(string path, params Type[] components)
    {
        GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Prefabs.Register(path, go);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        SceneWiring.Wire(go);
        return go;
    }
}

public static class Program
{
    /// <summary>Arguments: [--data DIR] (persistent data folder) [--port N] (server at http://localhost:N/TouHouServer/).</summary>
    public static void Main(string[] args)
    {
        Action<GameManager> configure = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data")
            {
                Application.SetPersistentDataPath(args[i + 1]);
            }
            else if (args[i] == "--port")
            {
                string ip = "http://localhost:" + int.Parse(args[i + 1]) + "/TouHouServer/";
                configure = gm =>
                {
                    gm.LocalServer = false;
                    gm.START_IP = ip;
                    gm.RES_LIST_URL = ip + "DownLoadList.txt";
                };
            }
        }
        GameScene.Build(configure);
        PlayerConsole.Run(Console.In, Console.Out);
    }
}
