/*
 * Checks start-up in two ways. One test runs the example program as a separate dotnet process
 * against the in-process server, feeding console commands on its standard input and reading what
 * it prints. The other uses the in-process Player to check that the table download fills the data
 * folder, reaches the login screen and loads the tables.
 */
using System.Diagnostics;
using System.IO;
using GameServer;
using Xunit;

public class StartTests
{
    /// <summary>Issue 4: the program started as the README starts it: the download, the login screen, then home.</summary>
    [Fact]
    public void ExampleProgramShowsLoginThenHomeAfterLogin()
    {
        GameServerHost server = GameServerHost.Start(0);
        try
        {
            string example = Path.Combine(Path.GetDirectoryName(typeof(GameScene).Assembly.Location), "Example.dll");
            // Port 0 lets the server pick a free port; the program receives that port and a new
            // data folder on its command line.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + example + "\" --port " + server.Port
                + " --data \"" + Directory.CreateTempSubdirectory("game").FullName + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process game = Process.Start(start))
            {
                // All commands are written at once. The waits give time for the download and the
                // login reply, and the final quit ends the process so that ReadToEnd can return.
                game.StandardInput.Write("wait 5\nshow\ntype LoginScene/Username tester01\ntype LoginScene/Password 123456\n"
                    + "click LoginScene/BtnLogin\nwait 3\nshow\nquit\n");
                string output = game.StandardOutput.ReadToEnd();
                game.WaitForExit();
                int home = output.IndexOf("GameManager/HomeScene");
                Assert.True(output.IndexOf("GameManager/LoginScene/BtnLogin") > 0, output);
                // The home path must appear after the login button, so the second show printed
                // home, and the player's name must follow it.
                Assert.True(home > output.IndexOf("GameManager/LoginScene/BtnLogin"), output);
                Assert.Contains("测试者", output.Substring(home));
            }
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>The download saves every table, reaches 100 % and opens the login screen; the tables load.</summary>
    [Fact]
    public void DownloadSavesTablesAndOpensLogin()
    {
        using (Player p = new Player())
        {
            p.WaitFor(() => p.Screen == "LoginScene");
            foreach (string table in new[] { "Spell", "Banquet", "Blueprint", "Card", "Equipment", "Map", "Quests", "Skin", "Dialog" })
            {
                Assert.True(File.Exists(Path.Combine(p.DataPath, table)), table);
            }
            Assert.Contains("100 %", p.Find<PreLoadingController>().ProgressText.text);
            Assert.NotNull(GameData.Instance.getDialogGroup("firstlogin"));
        }
    }
}
