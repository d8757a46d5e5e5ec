/*
 * Runs the desktop through the host program and checks what it prints or keeps. DesktopTests
 * starts the host as a separate process through HostProcess.Run with a data folder and console
 * commands. It then searches the output for page calls, ClientBin requests and visual-tree lines.
 * One test passes the same data folder to several runs, so what a restart keeps can be checked.
 * DesktopInProcessTests builds a Host in this process and reads the application's objects through
 * StandInHost.Run; its Collection attribute keeps xUnit from running it in parallel with other
 * classes of that collection.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SilverlightHost;
using Xunit;

namespace Syriren.Tests.Desktop
{
    /// <summary>The desktop (002) from its start, as App starts it in the host stand-in.</summary>
    public class DesktopTests
    {
        [Fact]
        public void Start_EnablesThePageAndTellsTheHostPage()
        {
            string output = HostProcess.Run(HostProcess.NewData(), false, "tree Page");
            Assert.Contains("page: SLPageLoaded", output);
            // First throws when no line starts with "- Page", so a missing Page element fails here
            // instead of passing the DoesNotContain check.
            string pageLine = output.Split('\n').First(l => l.TrimStart().StartsWith("- Page"));
            Assert.DoesNotContain("IsEnabled=False", pageLine);
            Assert.Contains("winContent Grid", output);
        }

        [Fact]
        public void Language_IsSavedAndTheNextStartComesUpInIt()
        {
            // All three runs share this data folder, so the language saved by one run is what the
            // next run starts in.
            string data = HostProcess.NewData();
            string first = HostProcess.Run(data, false, "SL.Call Language CN");
            Assert.Contains("page: LoadingMainSL", first);
            // Choosing CN only saves the choice and asks the page to reload; the Chinese resource
            // assembly is not fetched in that same run.
            Assert.DoesNotContain("Syriren.Resources.Lang.Resources.dll", first);

            // the next start loads the Chinese strings with the language module, and goes back to English
            string second = HostProcess.Run(data, false, "SL.Call Language EN");
            Assert.Contains("GET /ClientBin/Syriren.Resources.Lang.Resources.dll 200", second);
            Assert.Contains("page: LoadingMainSL", second);

            // After EN was chosen, a plain start must not fetch the Chinese resources.
            Assert.DoesNotContain("Syriren.Resources.Lang.Resources.dll", HostProcess.Run(data, false));
        }

        [Fact]
        public void Modules_AreDownloadedAndLoadedOrShowTheirLoadError()
        {
            // the load-error pop closes itself after 2 s: look for it a few times
            string[] lookForThePop = Enumerable.Repeat(new[] { "wait 250", "tree LoadDllError" }, 8).SelectMany(c => c).ToArray();
            // PortMap loads its module during the 3000 ms wait, SaveIso and the winContent tree
            // follow, and then SelfControl runs; the eight wait/tree pairs cover 8 × 250 = 2000
            // ms, the time the load-error pop stays open.
            string output = HostProcess.Run(HostProcess.NewData(), false,
                new[] { "SL.Call PortMap", "wait 3000", "SL.Call SaveIso", "tree winContent", "SL.Call SelfControl" }.Concat(lookForThePop).ToArray());
            foreach (string dll in new[] { "System.Windows.Controls.dll", "System.Windows.Controls.Data.dll", "Syriren.Options.Lang.dll",
                                           "Syriren.Options.Lang.resources.dll", "Syriren.Options.dll" })
                Assert.Contains("GET /ClientBin/" + dll + " 200", output);
            // a call that loads no module (SaveIso) leaves the loaded page in place
            Assert.Contains("- PortMap", output);
            // every assembly of SelfControl's list is served, so no load-error pop shows
            foreach (string dll in new[] { "Syriren.V2v.SelfControl.FileTree.dll", "Syriren.V2v.SelfControl.FileViewer.dll",
                                           "Syriren.V2v.SelfControl.Pub.dll", "Syriren.V2v.SelfControl.PageRoot.dll" })
                Assert.Contains("GET /ClientBin/" + dll + " 200", output);
            // No request in the whole run may be answered with 404, including assemblies not named
            // above.
            Assert.DoesNotContain(" 404", output);
            Assert.DoesNotContain("MessageContent TextBlock Text=\"Error:", output);
        }

        [Fact]
        public void DesktopMode_MenuOpensAWindowThatTheTaskManagerListsTogglesAndHides()
        {
            string output = HostProcess.Run(HostProcess.NewData(), true,
                "tree TopMenuContainer", "select menus#2 端口映射", "wait 3000", "tree taskList",
                "click taskList/StackPanel#2", "tree Syriren.Options.PortMap",
                "click taskList/StackPanel#2", "tree Syriren.Options.PortMap",
                "click TaskManager/Button", "tree Syriren.Options.PortMap");
            Assert.Contains("menuName TextBlock Text=\"工具\"", output);
            Assert.Contains("- TextBlock Text=\"Syriren.Options.PortMap\"", output);
            string[] lines = output.Split('\n');
            // Keeps the line that follows each "Syriren.Options.PortMap Pop" line, one for each of
            // the three tree commands.
            string[] template = lines.Where((l, i) => i > 0 && lines[i - 1].StartsWith("Syriren.Options.PortMap Pop")).ToArray();
            // The window is collapsed after the first click on its task entry, shown after the
            // second, and collapsed again by the task manager's button.
            Assert.Equal(new[] { "  - PopTemplate Visibility=Collapsed", "  - PopTemplate", "  - PopTemplate Visibility=Collapsed" }, template.Select(l => l.TrimEnd()));
        }
    }

    /// <summary>What the desktop keeps in the plug-in itself: saved logins, the user's state, and its buttons.</summary>
    [Collection("SilverlightStandIn")]
    public class DesktopInProcessTests
    {
        [Fact]
        public void SaveIso_KeepsLoginsOverARestart_Logout_AndTheButtons()
        {
            string data = HostProcess.NewData();
            Assert.NotNull(typeof(Syriren.Desktop.Page));
            // With a null output the host prints nothing here, so the checks read state through
            // StandInHost.Run and host.PageCalls.
            Host host = new Host(HostOptions.Parse(new[] { "--clientbin", Path.Combine(HostProcess.Repo(), "ClientBin"), "--port", "0", "--data", data }), null);
            host.Start();
            try
            {
                // The saved login is set on the application's side; SaveIso stores it, and after
                // the reload it must still be there with savePs true.
                StandInHost.Run(() => Cache.Logins["alice"] = new MyInfo { id = "alice", savePs = true });
                host.Command("SL.Call SaveIso");
                host.Command("reload");
                Assert.True(StandInHost.Run(() => Cache.Logins.ContainsKey("alice") && Cache.Logins["alice"].savePs));

                StandInHost.Run(() => Cache.myInfo.state = UserStatus.Manage);
                host.Command("SL.Call Logout");
                // Logout must bring the user from Manage back to UnLogin.
                Assert.Equal(UserStatus.UnLogin, StandInHost.Run(() => Cache.myInfo.state));
                // while a sign-out waits for the page's answer, the page is still asked for the V2v port
                Assert.Equal(4518, StandInHost.Run(() => { Syriren.Data.Ajax.Signout(null); return Syriren.Data.Ajax.GetV2vPort(null); }));
                StandInHost.Drain();
                Assert.Null(StandInHost.Run(() => Syriren.Data.Packet.Current));

                Syriren.Desktop.Page page = StandInHost.Run(() => (Syriren.Desktop.Page)Application.Current.RootVisual);
                host.Command("click FullButton");
                Assert.True(page.IsFullScreen);
                // FullButton switches the page to full screen and sets its DataContext to "2".
                Assert.Equal("2", StandInHost.Run(() => ((Button)page.FindName("FullButton")).DataContext));

                host.Command("click RefreshButton");
                host.Command("wait 3000");
                Grid winContent = StandInHost.Run(() => (Grid)page.FindName("winContent"));
                // Single fails unless winContent holds exactly one child after the 3000 ms wait.
                Assert.IsType<Syriren.Options.PortMap>(StandInHost.Run(() => winContent.Children.Single()));

                host.Command("click CloseButton");
                Assert.Equal(0, StandInHost.Run(() => winContent.Children.Count));
                // CloseButton empties winContent and asks the hosting page to hide the plug-in,
                // which shows up as HideMainSL in PageCalls.
                Assert.Contains("HideMainSL", host.PageCalls);
            }
            finally { host.Stop(); }
        }
    }
}
