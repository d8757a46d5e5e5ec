/*
 * Runs Pub controls and helpers in this process on StandInHost's UI thread. PubApp builds the
 * single Application and its layout Grid on first use; tests then reach the controls through
 * StandInHost.Run, and either Drain queued UI work or poll with WaitFor before asserting. The
 * engine tests connect a CoreEngine to the shared CoreServiceFixture service and unlock it with
 * the store's control password. They then install EngineLogin as SyrirenProxy.Login, so User,
 * MemberCollection and DataProvider go through that engine. Global state the tests swap
 * (SyrirenProxy.Login, User, CurrentCulture) is restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Syriren.Collections;
using Syriren.Domain.Coree;
using Syriren.FileSystem;
using Syriren.Log;
using Xunit;

namespace Syriren.Tests.Pub
{
    using static PubApp;

    /// <summary>
    /// The application the UI tests run in: one for the process (Silverlight takes the root visual once), its root a
    /// UserControl whose first Grid holds the windows, as the desktop page is laid out.
    /// </summary>
    public static class PubApp
    {
        /// <summary>
        /// Null until LayoutRoot is first read. It is set inside StandInHost.Run on the UI thread
        /// and read after Run returns.
        /// </summary>
        private static Grid _layoutRoot;

        public static Grid LayoutRoot
        {
            get
            {
                // Later reads return the cached grid, so the Application and its root visual are
                // created once per process.
                if (_layoutRoot != null) return _layoutRoot;
                StandInHost.Run(() =>
                {
                    // an application of its own: other tests' applications have other roots
                    Application app = new Application();
                    // The 1024 × 768 Grid is the UserControl's Content, so it is the Grid that
                    // GetFirstElementByType returns from the root visual.
                    app.RootVisual = new UserControl { Content = new Grid { Width = 1024, Height = 768 } };
                    _layoutRoot = MyVisualTreeHelper.GetFirstElementByType((FrameworkElement)app.RootVisual, typeof(Grid)) as Grid;
                });
                // If no Grid is found, the "as" cast leaves this null, and callers that assert
                // NotNull fail.
                return _layoutRoot;
            }
        }

        /// <summary>An x:Name'd element of a page built from its XAML.</summary>
        public static T Named<T>(FrameworkElement page, string name) where T : class { return page.FindName(name) as T; }

        /// <summary>Waits until a condition holds on the UI thread (timers run meanwhile).</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            // Each check runs on the UI thread and the sleeps happen here, off that thread, so
            // timers there keep running between checks.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                if (StandInHost.Run(condition)) return true;
                Thread.Sleep(20);
            }
            // One last check after the deadline, so a condition that came true during the final 20
            // ms sleep still counts.
            return StandInHost.Run(condition);
        }
    }

    /// <summary>A page to open in a window: fixed neither in width nor height, so it can be maximised.</summary>
    public class PubTestPage : UserControl, IWindow
    {
        /// <summary>
        /// The WindowInfo title set here is what WindowPop_OpensAPageMaximisesAndCloses expects in
        /// the window's title bar.
        /// </summary>
        public PubTestPage() { Content = new TextBlock { Text = "page" }; WindowInfo = new WindowInfo { Title = "Test page" }; }
        public WindowInfo WindowInfo { get; set; }
    }

    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so these UI tests take turns on
    /// the shared UI thread with the other "SilverlightStandIn" tests.
    /// </summary>
    [Collection("SilverlightStandIn")]
    public class PubUiTests
    {
        private static MsgBox OpenToast(string text)
        {
            // Returns the open MsgBox whose lbItems holds an item with exactly this message, or
            // null. The Items check runs on the UI thread.
            return StandInHost.OpenPopups.Select(p => p.Child).OfType<MsgBox>()
                .FirstOrDefault(m => StandInHost.Run(() => Named<ListBox>(m, "lbItems").Items.OfType<MsgBoxItem>().Any(i => i.Message == text)));
        }

        private static string ShownText(MsgBox box)
        {
            return StandInHost.Run(() =>
            {
                // Reads the first item's generated container and expects its Content to be the
                // TextBlock that shows the message.
                ListBoxItem c = (ListBoxItem)Named<ListBox>(box, "lbItems").ItemContainerGenerator.ContainerFromIndex(0);
                return ((TextBlock)c.Content).Text;
            });
        }

        [Fact]
        public void MsgBox_ShowsItsMessageAndClosesAfterItsLifeTimeOrByGroup()
        {
            Assert.NotNull(PubApp.LayoutRoot);
            // A delay of 300 ms gives the toast a short life; WaitFor's default 5 s then bounds
            // how long the test waits for it to close.
            StandInHost.Run(() => MsgBox.Show("toast one", typeLog: LogType.Warning, delay: 300));
            MsgBox one = OpenToast("toast one");
            Assert.NotNull(one);
            Assert.Equal("toast one", ShownText(one));
            Assert.True(StandInHost.IsLive(one));
            Assert.True(PubApp.WaitFor(() => !StandInHost.IsLive(one)), "the toast did not close after its life time");

            // Delay 0 with group "pub-test" keeps the toast open past the 300 ms sleep. The Info
            // call on the same group joins this box, giving the two items checked below.
            StandInHost.Run(() => MsgBox.Show("kept", LogType.Info, 0, "pub-test"));
            StandInHost.Run(() => MsgBox.Info("joined", "pub-test"));
            MsgBox kept = OpenToast("kept");
            Assert.NotNull(kept);
            Assert.Equal(new[] { "kept", "joined" }, StandInHost.Run(() => Named<ListBox>(kept, "lbItems").Items.OfType<MsgBoxItem>().Select(i => i.Message).ToArray()));
            Thread.Sleep(300);
            Assert.True(StandInHost.IsLive(kept));
            // Closing by group name ends the kept toast at once, with no wait needed before the
            // IsLive check.
            StandInHost.Run(() => MsgBox.Close("pub-test"));
            Assert.False(StandInHost.IsLive(kept));
        }

        [Fact]
        public void Pop_AHiddenPopReusedForAMessageShowsIt()
        {
            Grid root = PubApp.LayoutRoot;
            // SetPopsWin comes first so the pop has a container. With type 0 and "hidden", this
            // pop is expected to start collapsed.
            Syriren.Pop pop = StandInHost.Run(() => { Syriren.Pop.SetPopsWin(root); return new Syriren.Pop("pub-test-pop", 0, "hidden", 0, null, null); });
            Assert.Equal(Visibility.Collapsed, StandInHost.Run(() => pop.Visibility));
            // A second Pop with the same name reuses the first: the assertions read the earlier
            // pop object, now visible and showing "shown".
            StandInHost.Run(() => new Syriren.Pop("pub-test-pop", PopType.ButtonClose | PopType.Stay, "shown", 0, null, null));
            Assert.Equal(Visibility.Visible, StandInHost.Run(() => pop.Visibility));
            Assert.Equal("shown", StandInHost.Run(() => Named<TextBlock>(pop, "MessageContent").Text));
            // Closed here so the later tests do not find it open.
            StandInHost.Run(() => pop.Close());
        }

        [Fact]
        public void LogPanel_ReceivesLogsAndFiltersThemByTypeAndLevel()
        {
            Assert.NotNull(PubApp.LayoutRoot);
            LogPanel panel = StandInHost.Run(() => new LogPanel());
            // A fresh GUID prefixes every message, so shown() ignores entries that other tests
            // logged into the same log.
            string tag = Guid.NewGuid().ToString("N");
            LogHelper.Log(tag + " error", LogType.Error, LogLevel.L0);
            LogHelper.Log(tag + " warn", LogType.WARRING, LogLevel.L1);
            LogHelper.Log(tag + " info", LogType.Tip, LogLevel.L2);
            LogHelper.Log(tag + " detail", LogType.Tip, LogLevel.L4);
            // Drain runs the queued UI work, so the panel has received all four logs before it is
            // read.
            StandInHost.Drain();

            Func<string[]> shown = () => StandInHost.Run(() =>
                Named<DataGrid>(panel, "lbLog").ItemsSource.Cast<LogEventArgs>().Where(e => e.Message.StartsWith(tag)).Select(e => e.Message.Substring(tag.Length + 1)).ToArray());
            // the panel starts at level 3: the L4 entry is kept but not shown
            Assert.Equal(new[] { "error", "warn", "info" }, shown());
            // the grid shows Message, Function and LV, not Type and Time
            Assert.Equal(new[] { "Message", "Function", "LV" }, StandInHost.Run(() => Named<DataGrid>(panel, "lbLog").Columns.Select(c => c.Header.ToString()).ToArray()));

            // The type buttons are found as siblings of rbLv1 by their Tag; with "Tip" on, only
            // the Tip entry at L2 is shown, since L4 is still above the level.
            RadioButton type = (RadioButton)StandInHost.Run(() => ((Panel)Named<RadioButton>(panel, "rbLv1").Parent).Children.OfType<RadioButton>().First(r => (string)r.Tag == "Tip"));
            StandInHost.Run(() => type.IsChecked = true);
            Assert.Equal(new[] { "info" }, shown());

            // The levels work as rbLvN showing levels below N: rbLv5 adds the L4 detail, rbLv3
            // shows L0 to L2, and rbLv2 shows only L0 and L1.
            StandInHost.Run(() => Named<RadioButton>(panel, "rbLv5").IsChecked = true);
            Assert.Equal(new[] { "info", "detail" }, shown());

            // a log that comes while the type filter is on is shown, and stays through a change of level
            LogHelper.Log(tag + " late", LogType.Tips, LogLevel.L2);
            LogHelper.Log(tag + " late error", LogType.Error, LogLevel.L0);
            StandInHost.Drain();
            // The LogType.Tips entry passes the Tip filter and the Error entry does not, though
            // both came after the filter was set.
            Assert.Equal(new[] { "info", "detail", "late" }, shown());
            StandInHost.Run(() => Named<RadioButton>(panel, "rbLv3").IsChecked = true);
            Assert.Equal(new[] { "info", "late" }, shown());

            RadioButton all = (RadioButton)StandInHost.Run(() => ((Panel)Named<RadioButton>(panel, "rbLv1").Parent).Children.OfType<RadioButton>().First(r => (string)r.Tag == "All"));
            // With "All" and rbLv2, L0 and L1 entries of every type are expected, in logging
            // order: error, warn, late error.
            StandInHost.Run(() => { all.IsChecked = true; Named<RadioButton>(panel, "rbLv2").IsChecked = true; });
            Assert.Equal(new[] { "error", "warn", "late error" }, shown());
        }

        [Fact]
        public void WindowPop_OpensAPageMaximisesAndCloses()
        {
            Grid root = PubApp.LayoutRoot;
            // Window pops are added to root.Children, which the later Contains and close checks
            // read.
            StandInHost.Run(() => Syriren.Window.Pop.SetPopsWin(root));
            PubTestPage page = StandInHost.Run(() => new PubTestPage());
            Syriren.Window.Pop pop = StandInHost.Run(() =>
            {
                Syriren.Window.Pop p = new Syriren.Window.Pop(page);
                // The width of 400 passed here is what MainGrid.Width is expected to be before
                // maximising.
                p.SetPosition(400, 300, -1, -1);
                p.Show();
                return p;
            });
            // Draining lets the work Show queued finish, so the window is in the container and
            // active before the checks.
            StandInHost.Drain();
            StandInHost.Run(() =>
            {
                Assert.Same(root, Syriren.Window.Pop.PopsContainer);
                Assert.Contains(pop, root.Children);
                Assert.Same(pop, Syriren.Window.Pop.Current);
                Assert.Same(pop, Syriren.Window.Pop.Find(page));
                Assert.True(pop.IsActive);
                Assert.Equal("Test page", pop.MainGrid.Title.Text);
                Assert.Equal(400, pop.MainGrid.Width);
                Assert.Equal(Visibility.Visible, pop.MainGrid.MaxButton.Visibility);
            });

            // The first click maximises: Size becomes Max, the fixed width gives way to NaN, and
            // the button's DataContext becomes "2". A second click brings back Auto.
            StandInHost.Click(StandInHost.Run(() => pop.MainGrid.MaxButton));
            StandInHost.Run(() =>
            {
                Assert.Equal(Syriren.Window.WindowSize.Max, pop.Size);
                Assert.True(double.IsNaN(pop.MainGrid.Width));
                Assert.Equal("2", pop.MainGrid.MaxButton.DataContext);
            });
            StandInHost.Click(StandInHost.Run(() => pop.MainGrid.MaxButton));
            StandInHost.Run(() => Assert.Equal(Syriren.Window.WindowSize.Auto, pop.Size));

            bool closed = false;
            // Sets closed only when the event names this pop, so an unrelated close cannot pass
            // the test.
            StandInHost.Run(() => pop.PopClose += (s, e) => closed = e.Pop == pop);
            StandInHost.Click(StandInHost.Run(() => pop.MainGrid.CloseButton));
            // Removal from the container is polled rather than checked right after the click.
            Assert.True(PubApp.WaitFor(() => !root.Children.Contains(pop)), "the window did not close");
            Assert.True(closed);
            StandInHost.Run(() => Assert.DoesNotContain(pop, Syriren.Window.Pop.Windows));
        }
    }

    /// <summary>The login slot as the missing login page fills it: the core engine it connected and unlocked.</summary>
    public sealed class EngineLogin : ILoginProxy
    {
        private readonly CoreEngine _engine;
        public EngineLogin(CoreEngine engine, string id) { _engine = engine; ID = id; }
        /// <summary>
        /// CoreEngine and GetCoreEngine hand out the engine given to the constructor; the account
        /// controller members return null.
        /// </summary>
        public ICoreEngine CoreEngine { get { return _engine; } }
        public IPrivateAccountController AccountController { get { return null; } }
        public object GetCoreEngine() { return _engine; }
        public object GetAccountController() { return null; }
        public string ID { get; private set; }
        public void LogOut() { }
        public event EventHandler OnLogOut;
        public event EventHandler OnConnectionClosed;
        public event EventHandler DetectBlock;
        public event EventHandler OnlineSuccess;
    }

    /// <summary>Through the core engine and the service stand-in the other engine tests share (CoreServiceFixture).</summary>
    [Collection("SilverlightStandIn")]
    public class PubEngineTests
    {
        private readonly CoreServiceFixture _service;
        public PubEngineTests(CoreServiceFixture service) { _service = service; }

        private CoreEngine Unlocked()
        {
            CoreEngine engine = new CoreEngine();
            ManualResetEventSlim connected = new ManualResetEventSlim();
            // Starts as SocketError.SocketError, so the Success check cannot pass unless
            // OnConnected actually reported it.
            SocketError result = SocketError.SocketError;
            engine.OnConnected += e => { result = e; connected.Set(); };
            engine.ConnectAsync("127.0.0.1", (ushort)_service.Port);
            Assert.True(connected.Wait(10000), "no OnConnected");
            Assert.Equal(SocketError.Success, result);
            // The connection is unlocked with the store's own control password and must return 0.
            Assert.Equal(0u, engine.AuthConnectionSync(_service.Server.Store.Data.ControlPassword));
            return engine;
        }

        [Fact]
        public void MemberCollection_FindsMembersByUinIpAndIdThroughTheCoreEngine()
        {
            CoreEngine engine = Unlocked();
            // The global login is saved so finally can put it back, along with clearing User, for
            // later tests.
            ILoginProxy old = SyrirenProxy.Login;
            try
            {
                var accounts = _service.Server.Store.Data.Accounts;
                var byUin = accounts[1];
                var byIp = accounts[2];
                var byId = accounts[3];
                // accounts[0] is the signed-in account; accounts 1 to 3 are each looked up by a
                // different key.
                var self = accounts[0];
                SyrirenProxy.Login = new EngineLogin(engine, self.Id);
                // Drops any user state from earlier tests before setting the current ID.
                User.Clear();
                // the member tree binds the signed-in account's ID; Self is looked up through the engine
                User.Current.ID = self.Id;
                MemberCollection members = User.Current.Members;

                // The int indexer looks up by UIN, while string keys are looked up both as an IP
                // and as an ID.
                Member m = members[(int)byUin.Uin];
                Assert.Equal(byUin.Id, m.ID);
                Assert.Equal(byUin.Ip, m.IP);

                m = members[byIp.Ip];
                Assert.Equal(byIp.Uin, m.Uin);
                Assert.Equal(byIp.Id, m.ID);

                m = members[byId.Id];
                Assert.Equal(byId.Uin, m.Uin);
                Assert.Equal(byId.Ip, m.IP);
                // GetMember by ID, IP or UIN string returns the same Member object, so lookups
                // share one instance per member.
                Assert.Same(m, members.GetMember(byId.Id, IndexType.ID));
                Assert.Same(m, members.GetMember(byId.Ip, IndexType.IP));
                Assert.Same(m, members.GetMember(byId.Uin.ToString(), IndexType.UIN));

                Assert.Equal(self.Uin, User.Current.Self.Uin);
                // Peers are expected in account order, without the signed-in account.
                Assert.Equal(new[] { byUin.Uin, byIp.Uin, byId.Uin }, User.Current.Peers.Select(p => p.Uin).ToArray());
                Assert.Null(members.GetMember("nobody-" + Guid.NewGuid().ToString("N"), IndexType.ID));
                // An unknown key makes the indexer throw ArgumentException, while GetMember
                // returns null.
                Assert.Throws<ArgumentException>(() => members["nobody"]);
            }
            finally
            {
                SyrirenProxy.Login = old;
                User.Clear();
                engine.Close();
            }
        }

        [Fact]
        public void DataProvider_ListsTheDrivesAndAFolder()
        {
            // The service maps drive "C:" to a local folder, so files written here are what the
            // engine lists.
            string driveFolder = _service.Server.Store.DriveFolder("C:");
            string folder = Path.Combine(driveFolder, "PubList");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "b.txt"), new string('x', 2048));
            // b.txt (2048 bytes) is written before a.txt (5 bytes), and the expected listing is
            // "sub", a.txt, b.txt: the folder first, then files by name.
            File.WriteAllText(Path.Combine(folder, "a.txt"), "hello");

            CoreEngine engine = Unlocked();
            try
            {
                DataProvider provider = new DataProvider(engine);

                List<FileNode> roots = null;
                ManualResetEventSlim done = new ManualResetEventSlim();
                // The callback sets done even when ok is false, so a failure shows as a null list
                // rather than a timeout.
                provider.GetRoot((list, ok, state) => { if (ok) roots = list; done.Set(); });
                Assert.True(done.Wait(10000), "GetRoot did not call back");
                Assert.NotNull(roots);
                FileNode c = Assert.Single(roots, r => r.Info.Path == "C:");
                Assert.Equal(Syriren.Resources.Lang.Strings.fixDrive.Replace("%1", "C:"), c.Name);
                Assert.True(c.IsDirectory);
                Assert.NotEqual(0u, c.Info.Flag & FileFlag.DRIVE);

                List<FileNode> files = null;
                done.Reset();
                // The folder is requested in the \\localhost\local\C:\ form, and entries come back
                // with full paths in that form.
                provider.GetFiles(@"\\localhost\local\C:\PubList\", (list, ok, state) => { if (ok) files = list; done.Set(); });
                Assert.True(done.Wait(10000), "GetFiles did not call back");
                Assert.NotNull(files);
                Assert.Equal(new[] { "sub", "a.txt", "b.txt" }, files.Select(f => f.Name).ToArray());
                Assert.Equal(@"\\localhost\local\C:\PubList\sub", files[0].Info.Path);
                Assert.True(files[0].IsDirectory);
                Assert.Equal(5ul, files[1].Info.BytesSize);
                // 2048 bytes are shown as 2048 / 1024 = 2.00KB.
                Assert.Equal("2.00KB", files[2].Size.ToString());
            }
            finally
            {
                engine.Close();
                // The folder is deleted because the drive folder belongs to the service that other
                // tests share.
                Directory.Delete(folder, true);
            }
        }
    }

    public class PubToolsTests
    {
        [Fact]
        public void Tools_ConvertsSizesAndTimes()
        {
            CultureInfo old = CultureInfo.CurrentCulture;
            // Invariant culture fixes '.' as the decimal point the expected strings use.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("512.00B", Tools.ByteSizeToString(512));
                // 1536 bytes is 1536 / 1024 = 1.5 KB, printed with two decimals; 3 << 30 bytes is
                // 3 GB.
                Assert.Equal("1.50KB", Tools.ByteSizeToString(1536));
                Assert.Equal("3.00GB", Tools.ByteSizeToString(3ul << 30));
                Assert.Equal(1.5 * 1024 * 1024, Tools.StrSize2Byte("1.5MB"));
                Assert.Equal(2048, Tools.StrSize2Byte("2 kb".Replace(" ", "")));
                // A string with no number or unit converts to 0, as does a speed without "/s".
                Assert.Equal(0, Tools.StrSize2Byte("lots"));
                Assert.Equal(2048, Tools.strSpeed2Byte("2KB/s"));
                Assert.Equal(0, Tools.strSpeed2Byte("2KB"));

                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // Times count seconds from 1970-01-01 UTC: 86400 × 365 seconds is 365 days after
                // it.
                Assert.Equal(epoch.AddSeconds(86400 * 365), Tools.v2vTimeToSysTime(86400u * 365).ToUniversalTime());
                Assert.Equal(default(DateTime), Tools.v2vTimeToSysTime(-1));
                Assert.Equal(86400 * 365, Tools.sysTimeTov2vTime(Tools.v2vTimeToSysTime(86400 * 365)));
                // -1 maps to default(DateTime), and a time before 1970 maps back to -1.
                Assert.Equal(-1, Tools.sysTimeTov2vTime(new DateTime(1960, 1, 1)));
                // 3661 seconds is 1 h 1 min 1 s; a full day of 86400 seconds is expected to print
                // as "99:99:99".
                Assert.Equal("01:01:01", Tools.intervalToString(3661));
                Assert.Equal("99:99:99", Tools.intervalToString(86400));
                Assert.Equal(TimeHelper.v2vTimeToSysTime(1000u), Basic.ConvertIntDateTime(1000));
            }
            finally { CultureInfo.CurrentCulture = old; }
        }
    }
}
