/*
 * xUnit tests that run the game client through a Player harness against a local GameServerHost,
 * from start-up table downloads through login, saved passwords, the debug panel, registration, the
 * first-login dialog, a lost session and bad server replies. Said and Expect read and dismiss the
 * confirm pop-up that carries every message the tests check, and Answering puts up a throwaway
 * HTTP server that gives one fixed reply. Tests that need a second start build two Players over
 * one server and one temp directory, so the second start sees the files the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EntryTests
{
    /// <summary>
    /// Gives the pop-up text only while the confirm pop-up's game object is active and null
    /// otherwise, so null stands for "no message showing".
    /// </summary>
    private static string Said(Player p)
    {
        SureOptionPopwinController pop = p.GM.SureOptionPopwinController;
        return pop.gameObject.activeSelf ? pop.Content.text : null;
    }

    private static void Expect(Player p, string message)
    {
        // Waits for this exact text, confirms it, then waits for the pop-up to hide; without the
        // last wait the next Expect in a loop could match a pop-up that is still open from the
        // case before.
        p.WaitFor(() => Said(p) == message);
        p.Do("call SureOptionPopwinController.OnConfirmClick");
        p.WaitFor(() => Said(p) == null);
    }

    /// <summary>An HTTP server on a free port that answers every call with one body; returns its START_IP.</summary>
    private static string Answering(string body, out HttpListener http)
    {
        // Binding to port 0 lets the OS choose a free port, which is read back and released so the
        // HttpListener can take it.
        TcpListener t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int port = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        HttpListener l = http = new HttpListener();
        l.Prefixes.Add("http://localhost:" + port + "/");
        l.Start();
        // Background loop that answers every request with the same UTF-8 body, whatever its path
        // or method, until the listener is closed.
        Task.Run(async () =>
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx = await l.GetContextAsync();
                byte[] b = Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(b, 0, b.Length);
                ctx.Response.Close();
            }
        });
        // The prefix covers the whole root, so this server path is also answered with the fixed
        // body.
        return "http://localhost:" + port + "/TouHouServer/";
    }

    /// <summary>A second start downloads only the table whose MD5 no longer matches, and opens login after 3 s; a failed download keeps the saved copies and still opens login.</summary>
    [Fact]
    public void SecondStartDownloadsOnlyChangedTables()
    {
        // Port 0 lets the host pick its own port; the first Player fills the temp directory with
        // every table, and their write times are kept to be compared later.
        GameServerHost server = GameServerHost.Start(0);
        string dir = Directory.CreateTempSubdirectory("game").FullName;
        Player first = new Player(server, dir);
        first.WaitFor(() => first.Screen == "LoginScene");
        string[] tables = Tables.ClientTables;
        DateTime[] times = tables.Select(t => File.GetLastWriteTimeUtc(Path.Combine(dir, t))).ToArray();
        // New content gives Card a different MD5 from the server's copy, so only Card should be
        // downloaded again.
        File.WriteAllText(Path.Combine(dir, "Card"), "changed");
        using (Player p = new Player(server, dir))
        {
            // Progress reaches 100 % while the PreLoading screen is still shown; login follows
            // only after the delay checked below.
            p.WaitFor(() => p.Find<PreLoadingController>().ProgressText.text.Contains("100 %"));
            Assert.Equal("PreLoading", p.Screen);
            p.WaitFor(() => p.Screen == "LoginScene");
            Assert.True(Time.time > 3);
            for (int i = 0; i < tables.Length; i++)
            {
                // Any table other than Card must keep its earlier write time; passing the table
                // name as the message names the one that was rewritten.
                Assert.True(tables[i] == "Card" || File.GetLastWriteTimeUtc(Path.Combine(dir, tables[i])) == times[i], tables[i]);
            }
            Assert.Equal(server.Game.T.Served("Card"), File.ReadAllBytes(Path.Combine(dir, "Card")));
        }
        // A list that fails, then a table that fails: the saved copies stay and the start still opens login.
        string info = File.ReadAllText(Path.Combine(dir, "ResInfo")), failingCard = "Card,http://localhost:1/Card,X,1#";
        HttpListener list;
        // The first URL makes the list download itself fail; the second serves a list whose Card
        // download fails. Answering runs while the array is built, so list is assigned before the
        // loop starts.
        foreach (string url in new[] { "http://localhost:1/DownLoadList.txt", Answering(failingCard, out list) })
        {
            using (Player p = new Player(server, dir))
            {
                p.GM.RES_LIST_URL = url;
                p.WaitFor(() => p.Screen == "LoginScene");
            }
            // In the first round ResInfo must be unchanged; in the second it must hold the list
            // text the server sent, because info is set to failingCard below.
            Assert.Equal(info, File.ReadAllText(Path.Combine(dir, "ResInfo")));
            info = failingCard;
        }
        list.Close();
        // The failed Card download leaves the bytes from the first test part in place.
        Assert.Equal(server.Game.T.Served("Card"), File.ReadAllBytes(Path.Combine(dir, "Card")));
    }

    /// <summary>Typed user and password, the login button, then home with the top bar filled.</summary>
    [Fact]
    public void LogInOpensHomeWithTopBar()
    {
        using (Player p = new Player())
        {
            p.LogIn();
            // "show" dumps the shown UI as path, type and value lines, which the asserts match as
            // plain text.
            string shown = p.Do("show");
            Assert.Contains("HomeTopController/GameName [Text] text=\"测试者\"", shown);
            Assert.Contains("HomeTopController/Gold [Text] text=\"3000\"", shown);
            Assert.Contains("HomeTopController/Level [Text] text=\"1\"", shown);
            Assert.DoesNotContain("LoginScene", shown);
            // A call that starts while the last one's wait pop-up fades out keeps it shown.
            p.GM.WaitPopwinController.CloseView();
            p.GM.WaitPopwinController.OpenView();
            p.Do("wait 0.5");
            Assert.True(p.GM.WaitPopwinController.gameObject.activeSelf);
        }
    }

    /// <summary>The length checks and the server's refusal codes 200, 202, 201, 211 and 100 give their messages.</summary>
    [Fact]
    public void LogInRefusalsGiveTheirMessages()
    {
        using (Player p = new Player())
        {
            p.WaitFor(() => p.Screen == "LoginScene");
            // Each row is user, password and expected message; the first two fail the client's 6
            // to 12 length check before anything is sent, and the rest are refused by the server.
            string[][] cases =
            {
                new[] { "abc", "123456", "出入证号必须在6~12位之间" },
                new[] { "tester01", "1234567890123", "出入口令必须在6~12位之间" },
                new[] { "nobody01", "123456", GobleMessage.login_u_error },
                new[] { "tester01", "654321", GobleMessage.login_p_error },
                new[] { "banned01", "123456", GobleMessage.login_state },
                new[] { "banned02", "123456", GobleMessage.login_state2 },
            };
            foreach (string[] c in cases)
            {
                p.Do("type LoginScene/Username " + c[0], "type LoginScene/Password " + c[1], "click LoginScene/BtnLogin");
                Expect(p, c[2]);
            }
            // Setting an older client version than the server expects turns a correct login into
            // the version message and keeps the login screen.
            p.GM.GAME_VERSION = "0.9.0";
            p.Do("type LoginScene/Username tester01", "type LoginScene/Password 123456", "click LoginScene/BtnLogin");
            Expect(p, GobleMessage.login_version);
            Assert.Equal("LoginScene", p.Screen);
        }
    }

    /// <summary>With "save password" ticked the pair is stored and filled in at the next start.</summary>
    [Fact]
    public void SavedPasswordIsFilledInNextTime()
    {
        GameServerHost server = GameServerHost.Start(0);
        string dir = Directory.CreateTempSubdirectory("game").FullName;
        Player first = new Player(server, dir);
        first.WaitFor(() => first.Screen == "LoginScene");
        // The save-password toggle is ticked before login so that this login stores the pair.
        first.Do("click LoginScene/BtnCheck");
        first.LogIn();
        using (Player p = new Player(server, dir))
        {
            p.WaitFor(() => p.Screen == "LoginScene");
            string shown = p.Do("show");
            Assert.Contains("LoginScene/BtnCheck [Toggle] toggle=on", shown);
            Assert.Contains("LoginScene/Username [InputField] input=\"tester01\"", shown);
            Assert.Contains("LoginScene/Password [InputField] input=\"123456\"", shown);
            p.Do("click LoginScene/BtnLogin");
            p.WaitFor(() => p.Screen == "HomeScene");
        }
    }

    /// <summary>The debug panel opens only after DebugClick 0, 1, 2 in that order.</summary>
    [Fact]
    public void DebugClicksInOrderOpenDebugPanel()
    {
        using (Player p = new Player())
        {
            p.WaitFor(() => p.Screen == "LoginScene");
            GameObject panel = p.Find<LoginMainController>().DebugObject;
            // The orders 0,2,1 and then 0,2 must leave the panel shut, so only the sequence 0,1,2
            // opens it.
            p.Do("call LoginMainController.DebugClick 0", "call LoginMainController.DebugClick 2", "call LoginMainController.DebugClick 1");
            p.Do("call LoginMainController.DebugClick 0", "call LoginMainController.DebugClick 2");
            Assert.False(panel.activeSelf);
            p.Do("call LoginMainController.DebugClick 0", "call LoginMainController.DebugClick 1", "call LoginMainController.DebugClick 2");
            Assert.True(panel.activeSelf);
            Assert.Contains("LoginScene/DebugObject/TestServerCheck [Toggle] toggle=off", p.Do("show"));
            // The test server is used while ticked, and no longer once unticked.
            p.Do("type LoginScene/Username tester01", "type LoginScene/Password 123456");
            // The flag is read right after the click, so it shows whether the toggle was on when
            // the login began.
            p.Do("click LoginScene/DebugObject/TestServerCheck", "click LoginScene/BtnLogin");
            Assert.True(p.GM.TestServer);
            p.Do("click LoginScene/DebugObject/TestServerCheck", "click LoginScene/BtnLogin");
            Assert.False(p.GM.TestServer);
        }
    }

    /// <summary>
    /// Types all five register fields and then calls Regis on the controller directly instead of
    /// clicking a button.
    /// </summary>
    private static void FillRegister(Player p, string name, string user, string password, string repeat, string email)
    {
        p.Do("type RegisScene/GameName " + name, "type RegisScene/UserName " + user, "type RegisScene/Password " + password,
            "type RegisScene/PasswordT " + repeat, "type RegisScene/Email " + email, "call RegisMainController.Regis");
    }

    /// <summary>The register screen opens with its dialog; a new player registers, returns to login and logs in.</summary>
    [Fact]
    public void RegisterThenLogInAsNewPlayer()
    {
        using (Player p = new Player())
        {
            p.WaitFor(() => p.Screen == "LoginScene");
            p.Do("click LoginScene/BtnReg");
            Assert.Equal("RegisScene", p.Screen);
            // Opening the register screen shows a dialog first; it is skipped before the form can
            // be filled in.
            Assert.Contains("DialogPopWinController/TextDialog [Text] text=\"想要进入这里，需要先登记。\"", p.Do("show"));
            p.Do("click DialogPopWinController/SkipButton");
            FillRegister(p, "新玩家", "newuser1", "654321", "654321", "new@example.com");
            Expect(p, "注册成功！");
            Assert.Equal("LoginScene", p.Screen);
            p.LogIn("newuser1", "654321");
            Assert.Contains("HomeTopController/GameName [Text] text=\"新玩家\"", p.Do("show"));
        }
    }

    /// <summary>The field checks, a taken name or user (the server's message), and Exit back to login.</summary>
    [Fact]
    public void RegisterRefusalsAndExit()
    {
        using (Player p = new Player())
        {
            p.WaitFor(() => p.Screen == "LoginScene");
            p.Do("click LoginScene/BtnReg", "click DialogPopWinController/SkipButton");
            string nick = "昵称必须为2-6个中文 或者 4~12个英文字母";
            // Columns are name, user, password, repeat, email and expected message; the name rows
            // show that one or seven Chinese characters and three Latin letters all fail, and the
            // last two rows reach the server, which rejects a name and a user that the seed data
            // already has.
            string[][] cases =
            {
                new[] { "新", "newuser1", "654321", "654321", "a@b.com", nick },
                new[] { "一二三四五六七", "newuser1", "654321", "654321", "a@b.com", nick },
                new[] { "abc", "newuser1", "654321", "654321", "a@b.com", nick },
                new[] { "Alice", "abc", "654321", "654321", "a@b.com", "出入证号必须在6~12位之间" },
                new[] { "Alice", "newuser1", "12345", "12345", "a@b.com", "出入口令必须在6~12位之间" },
                new[] { "Alice", "newuser1", "654321", "654322", "a@b.com", "出入口令不一致" },
                new[] { "Alice", "newuser1", "654321", "654321", "ab.com", "电子邮箱格式不正确" },
                new[] { "测试者", "newuser1", "654321", "654321", "a@b.com", "姓名已存在。" },
                new[] { "Mari", "tester01", "654321", "654321", "a@b.com", "出入证号已存在。" },
            };
            foreach (string[] c in cases)
            {
                FillRegister(p, c[0], c[1], c[2], c[3], c[4]);
                Expect(p, c[5]);
            }
            Assert.Equal("RegisScene", p.Screen);
            p.Do("call RegisMainController.Exit");
            Assert.Equal("LoginScene", p.Screen);
        }
    }

    /// <summary>The first-login dialog shows a line per click with names ("P" is the player), backgrounds, and runs its follow-up at the end.</summary>
    [Fact]
    public void DialogStepsLineByLineThenRunsFollowUp()
    {
        using (Player p = new Player())
        {
            p.LogIn();
            DialogPopWinController d = p.GM.DialogPopWinController;
            // The first line is spoken on the right, so only the right name is on, with a
            // background and a character image.
            Assert.Equal("你就是新来的人吗？", d.TextDialog.text);
            Assert.True(d.CharNameR.enabled && !d.CharNameL.enabled);
            Assert.Equal("巫女", d.CharNameR.text);
            Assert.True(d.BgDialog.enabled);
            Assert.Equal("bg_shrine", d.BgDialog.sprite.name);
            Assert.Equal("ATH000101", d.CharImageR.sprite.name);
            // Each click comes after a 0.25 s wait so that it counts as a fresh click on a line
            // that is already shown.
            p.Do("wait 0.25", "click DialogPopWinController/ActionButton");
            Assert.Equal("是的，请多关照。", d.TextDialog.text);
            Assert.True(d.CharNameL.enabled && !d.CharNameR.enabled);
            Assert.Equal("测试者", d.CharNameL.text);
            Assert.False(d.BgDialog.enabled);
            p.Do("wait 0.25");
            // Two clicks 20 ms apart move on by one line only: the text is the third line, and one
            // more click still ends the dialog.
            d.OnActionButtonClick();
            System.Threading.Thread.Sleep(20);
            d.OnActionButtonClick();
            Assert.Equal("那就先去看看委托板吧。", d.TextDialog.text);
            // The follow-up that sets firstLogin runs only after the last line is clicked past.
            Assert.Equal(0, PlayerPrefs.GetInt("firstLogin", 0));
            p.Do("wait 0.25", "click DialogPopWinController/ActionButton");
            Assert.Equal(1, PlayerPrefs.GetInt("firstLogin", 0));
            p.WaitFor(() => !d.gameObject.activeSelf);
        }
    }

    /// <summary>Skip closes the dialog at once and still runs the follow-up.</summary>
    [Fact]
    public void DialogSkipRunsFollowUp()
    {
        using (Player p = new Player())
        {
            p.LogIn();
            DialogPopWinController d = p.GM.DialogPopWinController;
            Assert.True(d.gameObject.activeSelf);
            p.Do("click DialogPopWinController/SkipButton");
            // Skip runs the follow-up at once but leaves the text as it was, since the dialog only
            // fades out.
            Assert.Equal(1, PlayerPrefs.GetInt("firstLogin", 0));
            Assert.Equal("你就是新来的人吗？", d.TextDialog.text);
            // A second skip while it fades out does not run the follow-up again.
            PlayerPrefs.SetInt("firstLogin", 0);
            p.Do("click DialogPopWinController/SkipButton");
            Assert.Equal(0, PlayerPrefs.GetInt("firstLogin", 0));
            p.WaitFor(() => !d.gameObject.activeSelf);
        }
    }

    /// <summary>A call whose session the server does not know gives the lost-login message, then the login screen.</summary>
    [Fact]
    public void UnknownSessionReturnsToLogin()
    {
        // A freshly started host has no sessions, so pointing the client at it makes its session
        // unknown to the server.
        GameServerHost restarted = GameServerHost.Start(0);
        try
        {
            using (Player p = new Player())
            {
                p.LogIn();
                p.Do("click DialogPopWinController/SkipButton");
                p.GM.START_IP = restarted.BaseUrl;
                p.Do("click HomeScene/BtnNews");
                p.WaitFor(() => Said(p) == GobleMessage.login_unlogin);
                // The message shows while the home screen is still open; only confirming it goes
                // back to login.
                Assert.Equal("HomeScene", p.Screen);
                p.Do("call SureOptionPopwinController.OnConfirmClick");
                Assert.Equal("LoginScene", p.Screen);
            }
        }
        finally
        {
            restarted.Stop();
        }
    }

    /// <summary>A "500" or "error" reply gives the system error message; no server gives the request's error.</summary>
    [Fact]
    public void ErrorRepliesAndNoServerGiveMessages()
    {
        HttpListener fail = null, error = null;
        // Starting and then stopping a host gives a URL that nothing answers.
        GameServerHost gone = GameServerHost.Start(0);
        gone.Stop();
        try
        {
            using (Player p = new Player())
            {
                p.WaitFor(() => p.Screen == "LoginScene");
                p.Do("type LoginScene/Username tester01", "type LoginScene/Password 123456");
                // Both fixed replies, "500" and "error", must give the same system error message.
                foreach (string url in new[] { Answering("500", out fail), Answering("error", out error) })
                {
                    p.GM.START_IP = url;
                    p.Do("click LoginScene/BtnLogin");
                    Expect(p, GobleMessage.shop_code_4);
                }
                p.GM.START_IP = gone.BaseUrl;
                p.Do("click LoginScene/BtnLogin");
                // With no server the message text is not fixed, so the test only needs a non-empty
                // message that also shows up in the log after "错误：".
                p.WaitFor(() => Said(p) != null);
                Assert.NotEmpty(Said(p));
                Assert.Contains("错误：" + Said(p), p.Log.ToString());
                Assert.Equal("LoginScene", p.Screen);
            }
        }
        finally
        {
            fail?.Close();
            error?.Close();
        }
    }
}
