/*
 * Central singleton that sets up the app in Awake and acts as the game's screen switcher and popup
 * front end. Awake applies frame rate, background, touch and sleep settings and chooses server
 * URLs from inspector flags. It then registers Instance and hands itself to the resource updater
 * and network helpers. LoadScene swaps between child GameObjects in gameObjects rather than Unity
 * scenes, hiding the current one, activating the one for the given name, showing the top resource
 * bar where needed and calling that screen's DoAwake. The remaining methods open toasts, the error
 * popup, dialogs and the top bar.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; code reading it before this Awake runs sees null.
    /// </summary>
    public static GameManager Instance;
    [Header("全局组件")]
    public WaitPopwinController WaitPopwinController;
    public GeneralOptionPopwinController GeneralOptionPopwinController;
    public SureOptionPopwinController SureOptionPopwinController;
    public LogPopwinController LogPopwinController;
    public SettlementPopwinController SettlementPopwinController;
    public SettlementResPopWinController SettlementResPopWinController;
    public DialogPopWinController DialogPopWinController;
    public HomeTopController HomeTopController;
    public SoundManage SoundManage;
    public GameObject SystemPoint;
    /// <summary>
    /// Order matters: LoadScene maps fixed indices 0 to 12 to screen names, so the list needs at
    /// least 13 entries in that order.
    /// </summary>
    public List<GameObject> gameObjects;
    /// <summary>
    /// Must reference an object before the first LoadScene, which deactivates it unconditionally.
    /// </summary>
    public GameObject nowObject;
    Dictionary<string, int> gameObjectsIndex;
    bool isBGBlured;
    [HideInInspector]
    public bool Waiting = false;
    [Header("ServerOption")]
    public bool LocalServer;
    public bool TestServer;
    public bool MainServer;
    [HideInInspector]
    public string RES_LIST_URL;
    [HideInInspector]
    public string START_IP;
    public string GAME_VERSION;
    [HideInInspector]
    public Stack<string> OprStack;
    public Queue<string> SceneQueue;
    public GameObject RootObj;
    void Awake()
    {
        // Runs first so START_IP and RES_LIST_URL are set before the updater and network helpers
        // are initialized.
        ResetIP();
        Application.targetFrameRate = 60;
        Application.runInBackground = true;
        // Instance is set before the Inst calls below, so it is already non-null if they read it
        // during setup.
        Instance = this;
        Input.multiTouchEnabled = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Solsavik_ResUpdater.Instance().Inst(transform, this);
        RenriNix.NetFunc.Instance().Inst(this);
        Debug.Log("初始化网络组件");
        gameObjectsIndex = new Dictionary<string, int>();
    }
    /// <summary>
    /// Checks run in order Test, Local, Main, so Main overrides Local, which overrides Test; with
    /// no flag set, both URLs keep their previous values.
    /// </summary>
    public void ResetIP()
    {
        if (TestServer)
        {
            START_IP = "http://203.0.113.10:8080/TouHouServer/";
            RES_LIST_URL = "http://203.0.113.10:8080/TouHouServer/DownLoadList.txt";
        }
        if (LocalServer)
        {
            START_IP = "http://localhost:8080/TouHouServer/";
            RES_LIST_URL = "http://localhost:8080/TouHouServer/DownLoadList.txt";
        }
        if (MainServer)
        {
            START_IP = "http://203.0.113.10:8070/TouHouServer/";
            RES_LIST_URL = "http://203.0.113.10:8070/TouHouServer/DownLoadList.txt";
        }
    }

    // [ RuntimeInitializeOnLoadMethod ] 标签添加到静态方法时，会告诉 Unity 在加载游戏时自动执行该方法。这可以帮助设置特定的游戏方面
    //而无需开发人员对代码初始化对象。
    [RuntimeInitializeOnLoadMethod]
    private static void Initialize()
    {

    }
    /// <summary>
    /// 跳转场景
    /// </summary>
    /// <param name="sceneName"></param>
    public void LoadScene(string sceneName)
    {
        // Names are matched exactly; an unknown name leaves the previous screen and the top bar
        // hidden while nowObject still points to the hidden screen.
        Debug.Log(sceneName);
        SoundManage.stopEffect();
        nowObject.SetActive(false);
        // The bar is hidden up front and re-shown through ShowTopRes only by screens that want it:
        // Home shows all of it, most others part of it, and Login, Regis, Map, SetTeam and Battle
        // show none.
        HomeTopController.gameObject.SetActive(false);
        if (sceneName == "LoginScene")
        {
            nowObject = gameObjects[0];
            LoginMainController c = nowObject.GetComponent<LoginMainController>();
            // The screen is activated before DoAwake so its controller runs on an active object.
            nowObject.SetActive(true);
            c.DoAwake();
        }

        if (sceneName == "RegisScene")
        {
            nowObject = gameObjects[1];
            nowObject.SetActive(true);
        }

        if (sceneName == "HomeScene")
        {
            nowObject = gameObjects[2];
            HomeMainController c = nowObject.GetComponent<HomeMainController>();
            nowObject.SetActive(true);
            ShowTopRes(0);
            c.DoAwake();
        }
        if (sceneName == "ActorListScene")
        {
            nowObject = gameObjects[3];
            ActorListController c = nowObject.GetComponent<ActorListController>();
            nowObject.SetActive(true);
            ShowTopRes(1);
            c.DoAwake();
        }

        if (sceneName == "BanquetScene")
        {
            nowObject = gameObjects[4];
            BanquetMainController c = nowObject.GetComponent<BanquetMainController>();
            nowObject.SetActive(true);
            ShowTopRes(1);
            c.DoAwake();
        }

        if (sceneName == "DevelopScene")
        {
            nowObject = gameObjects[5];
            DevelopController c = nowObject.GetComponent<DevelopController>();
            nowObject.SetActive(true);
            ShowTopRes(1);
            c.DoAwake();
        }

        if (sceneName == "MapScene")
        {
            nowObject = gameObjects[6];
            MapMainController c = nowObject.GetComponent<MapMainController>();
            nowObject.SetActive(true);
            c.DoAwake();
        }
        if (sceneName == "MapSelectScene")
        {
            nowObject = gameObjects[7];
            MapSelectController c = nowObject.GetComponent<MapSelectController>();
            nowObject.SetActive(true);
            ShowTopRes(1);
            c.DoAwake();
        }
        // Pasture, like Regis, only becomes active and has no DoAwake call.
        if (sceneName == "PastureScene")
        {
            nowObject = gameObjects[8];
            nowObject.SetActive(true);
            ShowTopRes(1);
        }
        if (sceneName == "QuestScene")
        {
            nowObject = gameObjects[9];
            QuestController c = nowObject.GetComponent<QuestController>();
            nowObject.SetActive(true);
            ShowTopRes(1);
            c.DoAwake();
        }
        if (sceneName == "SetTeamScene")
        {
            nowObject = gameObjects[10];
            SetTeamController c = nowObject.GetComponent<SetTeamController>();
            nowObject.SetActive(true);
            c.DoAwake();
        }
        if (sceneName == "WarehouseScene")
        {
            nowObject = gameObjects[11];
            WarehouseController c = nowObject.GetComponent<WarehouseController>();
            nowObject.SetActive(true);
            ShowTopRes(1);
            c.DoAwake();
        }

        if (sceneName == "BattleScene")
        {
            nowObject = gameObjects[12];
            BattleController c = nowObject.GetComponent<BattleController>();
            nowObject.SetActive(true);
            c.DoAwake();
        }
    }
    public void StartWaitEffect()
    {
        Waiting = true;
    }
    public void EndWaitEffect()
    {
        Waiting = false;
    }
    /// <summary>
    /// 正常提示
    /// </summary>
    /// <param name="message"></param>
    public void ShowSystemPoin(string message)
    {
        // Loads the prefab through ResourcesManager on every call and creates a new instance each
        // time.
        GameObject prefab = ResourcesManager.Instance.getPrefab(PrefabsName.SystemPoint);
        GameObject temp = GameObject.Instantiate(prefab);
        SystemPointController systemPointController = temp.GetComponent<SystemPointController>();
        // Passing false keeps the prefab's local layout relative to the SystemPoint container
        // instead of preserving its world position.
        temp.transform.SetParent(SystemPoint.transform, false);
        systemPointController.show(message);
    }
    /// <summary>
    /// 异常提示框
    /// </summary>
    /// <param name="log"></param>
    public void ShowLogError(string log)
    {
        // Opens the error popup with null as the second argument.
        LogPopwinController.OpenView(log, null);
    }
    /// <summary>
    /// 显示对话框 如果没有对话内容则直接跳转下一步
    /// </summary>
    /// <param name="dialogid"></param>
    /// <param name="action"></param>
    public void ShowDialog(string dialogid, Action action)
    {
        DialogGroup data = GameData.Instance.getDialogGroup(dialogid);
        // A known dialog id opens the popup and passes the action to it; an unknown id runs the
        // action at once, and with no action nothing happens.
        if (data != null)
        {
            DialogPopWinController.OpenView(data, action);
            return;
        }

        if (action != null)
        {
            action();
            return;
        }
    }


    public void ClostRes()
    {
        HomeTopController.gameObject.SetActive(false);
    }
    /// <summary>
    /// 显示顶部资源栏信息
    /// </summary>
    /// <param name="type">0 全部 1 部分</param>
    public void ShowTopRes(int type)
    {
        // The type is set before activation; each call also closes the settings popup on the bar.
        HomeTopController.SetType(type);
        HomeTopController.gameObject.SetActive(true);
        HomeTopController.PopSettingController.CloseView();
    }
    public void UpdateTopRes()
    {
        HomeTopController.UpdateData();
    }

}
