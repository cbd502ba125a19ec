// Test helpers: a fresh program per test — the server stand-in in-process on a free port, the example's scene
// with its persistent data in a new folder, and the player console to drive it.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Player : IDisposable
{
    public readonly GameServerHost Server;
    public readonly GameManager GM;
    public readonly string DataPath;
    /// <summary>Everything the console and Debug.Log printed so far.</summary>
    public readonly StringWriter Log = new StringWriter();

    /// <summary>Starts the server stand-in and the game; the scene is built as the example does.</summary>
    public Player(GameServerHost server = null, string dataPath = null)
    {
        Server = server ?? GameServerHost.Start(0);
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game").FullName;
        Console.SetOut(Log);
        EngineLoop.Reset();
        // The project's singletons are created on first use; a new program starts without them.
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (f.FieldType == type && !f.IsLiteral && !f.IsInitOnly)
                {
                    f.SetValue(null, null);
                }
            }
        }
        Application.SetPersistentDataPath(DataPath);
        GM = GameScene.Build(gm =>
        {
            gm.LocalServer = false;
            gm.START_IP = Server.BaseUrl;
            gm.RES_LIST_URL = Server.ResListUrl;
        }).GetComponent<GameManager>();
    }

    /// <summary>Runs console commands; returns what they printed.</summary>
    public string Do(params string[] lines)
    {
        StringWriter w = new StringWriter();
        foreach (string line in lines)
        {
            PlayerConsole.Execute(line, w);
        }
        Log.Write(w.ToString());
        return w.ToString();
    }

    /// <summary>Runs frames in real time until the condition holds; fails after the timeout.</summary>
    public void WaitFor(Func<bool> condition, float seconds = 15)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out; log:\n" + Log);
            EngineLoop.Frame();
            Thread.Sleep(5);
        }
    }

    public string Screen
    {
        get { return GM.nowObject.name; }
    }

    /// <summary>The first component of that type in the scene, active or not.</summary>
    public T Find<T>(Transform from = null) where T : Component
    {
        from = from ?? GM.transform;
        T found = from.GetComponent<T>();
        for (int i = 0; found == null && i < from.childCount; i++)
        {
            found = Find<T>(from.GetChild(i));
        }
        return found;
    }

    /// <summary>Waits for the download and the login screen, then logs in (by default the server's test account).</summary>
    public Player LogIn(string user = "tester01", string password = "123456")
    {
        WaitFor(() => Screen == "LoginScene");
        Do("type LoginScene/Username " + user, "type LoginScene/Password " + password, "click LoginScene/BtnLogin");
        // Home asks for the player data; the top bar is filled from its reply.
        WaitFor(() => Screen == "HomeScene" && GM.HomeTopController.GameName.text != "");
        Idle();
        return this;
    }

    /// <summary>Waits until no server call is pending: NetFunc runs each as a coroutine of the game manager, and the wait
    /// pop-up has closed (an earlier call's late close can hide it while a reply is still due).</summary>
    public void Idle()
    {
        WaitFor(() => !GM.WaitPopwinController.gameObject.activeSelf
            && !((IEnumerable)Running.GetValue(null)).Cast<object>().Any(c => Owner.GetValue(c) == (object)GM));
    }

    private static readonly FieldInfo Running = typeof(EngineLoop).GetField("coroutines", BindingFlags.NonPublic | BindingFlags.Static);
    private static readonly FieldInfo Owner = typeof(Coroutine).GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);

    public void Dispose()
    {
        Server.Stop();
    }
}
