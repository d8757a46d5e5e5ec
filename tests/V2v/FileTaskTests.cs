/*
 * Drives the V2v task, history, event-log and drive-mapping pages end to end through their
 * controls. A shared Session fixture starts a CoreService.Server on free ports, then a Host that
 * reaches it through its query string, signs a user in and opens the task page once for every test
 * in the class. Helpers find controls by searching open popups first and then the visual tree from
 * the root, and they touch controls only through StandInHost calls. Tests check three things: the
 * page's bound items, the engine's own task or resource lists, and the files the server writes
 * under its data folder. Tests share one server and page, so each test uses its own random folder
 * and task names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SilverlightHost;
using Syriren.Controls;
using Syriren.FileSystem;
using Syriren.Tests.Desktop;
using Syriren.Tests.Pub;
using Syriren.V2v.FileTask;
using Syriren.V2v.Resources;
using Xunit;

namespace Syriren.Tests.V2v
{
    /// <summary>
    /// 026's task module as the V2v page opens it from its menu, in the desktop that the host stand-in starts (SL.Call
    /// SelfControl): alice signs in, the
    /// V2v engine connects, and the user works the task page against a service stand-in of the test's own.
    /// </summary>
    [Collection("SilverlightStandIn")]
    public class FileTaskTests : IClassFixture<FileTaskTests.Session>
    {
        /// <summary>
        /// Copies of the fixture's members; xUnit builds one Session per class, so every test sees
        /// the same server, host, page and message list.
        /// </summary>
        private readonly CoreService.Server _server;
        private readonly string _data;
        private readonly Host _host;
        private readonly Syriren.V2v.FileTask.Page _page;
        private readonly List<string> _messages;

        public FileTaskTests(Session session)
        {
            _server = session.Server;
            _data = session.Data;
            _host = session.Host;
            _page = session.Page;
            _messages = session.Messages;
        }

        /// <summary>One desktop for the jobs (the program keeps static state over a reload in one process).</summary>
        public sealed class Session : IDisposable
        {
            /// <summary>
            /// Created here but started only in the Session constructor, once the ports are chosen.
            /// </summary>
            public readonly CoreService.Server Server = new CoreService.Server();
            /// <summary>
            /// A unique temp folder for each run (GUID in "N" form, 32 hex digits); it holds the
            /// server's store and the peers' Received folders, and Dispose deletes it.
            /// </summary>
            public readonly string Data = Path.Combine(Path.GetTempPath(), "filetask-test-" + Guid.NewGuid().ToString("N"));
            public readonly Host Host;
            public readonly Syriren.V2v.FileTask.Page Page;
            /// <summary>
            /// Text of every MessageBox the program shows, filled by the handler set below; it is
            /// locked because the handler and the tests' reads can run on different threads.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            public Session()
            {
                // the event log is read from the service's HTTP port that 012 names (19293); the V2v port (which the
                // engine wants in 4502-4532) from the top of the range, the core port from its bottom
                // (another test's service may hold 19293 for a while: wait for it)
                for (int i = 0; i < 300 && !IsFree(19293); i++) System.Threading.Thread.Sleep(100);
                // If 19293 is still busy after up to 300 waits of 100 ms (30 s), any free port is
                // used instead, and the event-log test then fails its first assert. gw counts down
                // from 4532 to the first port that binds.
                int http = IsFree(19293) ? 19293 : FreePort(), gw = 4532;
                while (!IsFree(gw)) gw--;
                // Core ports are tried upward from 4502. The filter swallows a failed Start only
                // while port < gw - 1, so with gw = 4532 the last failure swallowed is at 4530; a
                // failure at 4531 propagates and fails the fixture.
                for (int port = 4502; ; port++)
                {
                    try { Server.Start(Data, port, http, gw); break; }
                    catch (Exception) when (port < gw - 1) { }
                }
                // The host gets its own new data folder and a query string carrying the server's
                // actual TCP and HTTP ports, so the client talks to this server and not to a
                // default one.
                Host = new Host(HostOptions.Parse(new[] { "--clientbin", Path.Combine(HostProcess.Repo(), "ClientBin"), "--port", "0",
                    "--data", HostProcess.NewData(), "--query", "port=" + Server.TcpPort + "&http=" + Server.HttpPort }), null);
                // The host must be running before StandInHost.Run can reach the program's UI
                // thread below.
                Host.Start();
                // Remembers whatever task page exists before the sign-in, which may be left from
                // an earlier session in this process, so that the wait below accepts only a new
                // instance.
                Syriren.V2v.FileTask.Page old = StandInHost.Run(() => Syriren.V2v.FileTask.Page.Current);
                StandInHost.Run(() =>
                {
                    // Every message box is recorded and answered with OK, so no dialog blocks a
                    // test; tests read the list through Messages().
                    MessageBox.Handler = (text, caption, button) => { lock (Messages) Messages.Add(text); return MessageBoxResult.OK; };
                    // a new start: no engine, user or sign-in of an earlier one in this process
                    SyrirenProxy.V2v.Engine = null;
                    // Static sign-in and member state would otherwise carry over from an earlier
                    // Session in the same process.
                    User.Clear();
                    Syriren.Manage.MemberList.MemberTree.Clear();
                    // (014's class Syriren.Manage.Login hides the namespace of LoginPage here)
                    object login = System.Type.GetType("Syriren.Manage.Login.LoginPage, Syriren.Manage.Login").GetProperty("Current").GetValue(null);
                    // Current is null when no login page has been made yet; only a page that
                    // exists is cleared.
                    if (login != null) login.GetType().GetMethod("Clear").Invoke(login, null);
                });
                // the desktop loads the V2v page, which signs alice in; its menu opens the task page
                foreach (string c in new[] { "SL.Call SelfControl", "wait 3000", "type tbID alice", "type pbPasswd alice123", "click btLogin" }) Host.Command(c);
                // Waits up to 15 s for both the engine and an element tagged V2vTaskHome, because
                // Menu below clicks that element.
                Assert.True(PubApp.WaitFor(() => SyrirenProxy.V2v.Engine != null && Find<FrameworkElement>(e => "V2vTaskHome".Equals(e.Tag)) != null, 15000), "the V2v page did not show");
                Menu("V2vTaskHome");
                // Compared by reference with the page saved before the sign-in, so an old page
                // cannot pass the check.
                Assert.True(PubApp.WaitFor(() => Syriren.V2v.FileTask.Page.Current != old, 5000), "the task page did not show");
                Page = StandInHost.Run(() => Syriren.V2v.FileTask.Page.Current);
            }

            public void Dispose()
            {
                // The handler is removed first, so later code in this process gets the normal
                // MessageBox behaviour.
                StandInHost.Run(() => MessageBox.Handler = null);
                Host.Stop();
                Server.Stop();
                // An IOException (for example a file still open) leaves the folder behind instead
                // of failing the run; other exceptions propagate.
                try { Directory.Delete(Data, true); } catch (IOException) { }
            }
        }

        /// <summary>A click on the V2v page's menu item (or a home page's item) with this command.</summary>
        private static void Menu(string command)
        {
            // item is set inside the lambda so the value found in the last poll survives the wait;
            // string.Equals(object) means an element whose Tag is not a string never matches.
            FrameworkElement item = null;
            Assert.True(PubApp.WaitFor(() => (item = Find<FrameworkElement>(e => command.Equals(e.Tag))) != null, 5000), "no item " + command);
            // The click is a mouse-up at (0,0) relative to the item.
            StandInHost.MouseUp(item, new Point());
        }

        private static bool IsFree(int port)
        {
            // Bind and release on loopback only; a port that passes here can still be taken before
            // the server binds it.
            try { TcpListener l = new TcpListener(IPAddress.Loopback, port); l.Start(); l.Stop(); return true; }
            catch (SocketException) { return false; }
        }

        private static int FreePort()
        {
            // Port 0 makes the OS choose a free port, which is released again before the caller
            // uses it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static T Find<T>(Func<T, bool> which = null) where T : DependencyObject
        {
            // Open popups are searched in the reverse of OpenPopups' order, each in its own Run
            // call, and the first match wins; only then is the root visual searched. The result is
            // null if nothing matches.
            foreach (Popup p in StandInHost.OpenPopups.Reverse())
            {
                T t = StandInHost.Run(() => Descendants(p.Child).OfType<T>().FirstOrDefault(x => which == null || which(x)));
                if (t != null) return t;
            }
            return StandInHost.Run(() => Descendants((UIElement)Application.Current.RootVisual).OfType<T>().FirstOrDefault(x => which == null || which(x)));
        }

        /// <summary>
        /// Yields the element and then its children depth-first, in pre-order, through nested
        /// iterators; a null element yields nothing.
        /// </summary>
        private static IEnumerable<DependencyObject> Descendants(UIElement e)
        {
            if (e == null) yield break;
            yield return e;
            foreach (UIElement c in StandInHost.ChildrenOf(e))
                foreach (DependencyObject d in Descendants(c)) yield return d;
        }

        private static T Named<T>(FrameworkElement scope, string name) where T : class
        {
            // FindName looks in the scope's namescope; "as T" gives null for a wrong type, which
            // callers such as Click then pass on.
            return StandInHost.Run(() => scope.FindName(name) as T);
        }

        private static void Click(FrameworkElement scope, string name)
        {
            StandInHost.Click(Named<ButtonBase>(scope, name));
        }

        private static void MouseDown(FrameworkElement scope, string name)
        {
            StandInHost.MouseDown(Named<UIElement>(scope, name), new Point(), 1);
        }

        private string[] Messages()
        {
            // Returns a copy taken under the lock, so callers can enumerate it while the handler
            // keeps adding.
            lock (_messages) return _messages.ToArray();
        }

        /// <summary>Text a MsgBox pop shows (the program's message pops stay in the page's popups for a while).</summary>
        private static bool Shown(string text)
        {
            // A substring match on any TextBlock in any open popup, so a formatted message can be
            // found from its fixed part.
            return StandInHost.OpenPopups.Any(p => StandInHost.Run(() => Descendants(p.Child).OfType<TextBlock>().Any(t => t.Text != null && t.Text.Contains(text))));
        }

        private static string Pops()
        {
            // Joins the texts of every open popup with " | "; it is used only to explain a failed
            // wait.
            return string.Join(" | ", StandInHost.OpenPopups.SelectMany(p => StandInHost.Run(() => Descendants(p.Child).OfType<TextBlock>().Select(t => t.Text).ToList())));
        }

        private SendPage OpenTasks()
        {
            // The menu and the hyperlink are clicked each time, so a test does not depend on which
            // page the one before it left open.
            Menu("V2vTaskHome");
            Click(_page, "hybTaskView");
            Assert.True(PubApp.WaitFor(() => Find<SendPage>() != null, 5000));
            return Find<SendPage>();
        }

        /// <summary>Picks files in AddTask's file dialog through its tree (drive, folder), all of the folder's files.</summary>
        private void AddFiles(AddTask add, string folder)
        {
            // The file dialog opens on a mouse-down on the image, not on a button click.
            MouseDown(add, "imgAddFile");
            SyrirenOpenFileDialog dlg = Find<SyrirenOpenFileDialog>();
            Assert.NotNull(dlg);
            // Opens the drive and then the folder; each node is looked up again after every click,
            // because the tree fills in after the click.
            foreach (string path in new[] { "C:", folder })
            {
                Assert.True(PubApp.WaitFor(() => TreeItem(dlg, path) != null, 10000), "the tree does not show " + path);
                StandInHost.MouseDown(StandInHost.Run(() => TreeItem(dlg, path)), new Point(), 1);
                // a drive that does not open at the first click is clicked again, as a user would
                if (path == "C:" && !PubApp.WaitFor(() => TreeItem(dlg, folder) != null, 3000))
                    StandInHost.MouseDown(StandInHost.Run(() => TreeItem(dlg, path)), new Point(), 1);
            }
            // Waits until the viewer lists a file whose path starts with folder + "\", so it shows
            // this folder and not an earlier one; SelectAll then takes every file in it (a.txt and
            // b.txt for a folder made by Folder).
            Assert.True(PubApp.WaitFor(() => ((ListBox)((FrameworkElement)((Border)dlg.FindName("bdViewer")).Child).FindName("lbFile")).Items
                .Cast<ListBoxItem>().Any(i => ((FileNode)i.Content).Info.Path.StartsWith(folder + "\\")), 10000), "the viewer does not show " + folder);
            StandInHost.Run(() => ((Syriren.V2v.SelfControl.FileViewer)((Border)dlg.FindName("bdViewer")).Child).SelectAll());
            Click(dlg, "btnOk");
        }

        private static TreeViewItem TreeItem(SyrirenOpenFileDialog dlg, string path)
        {
            // Depth-first search with an explicit stack over the items the tree has already
            // loaded, matching Info.Path exactly; it returns null until the node is loaded, which
            // is why callers poll.
            Stack<TreeViewItem> items = new Stack<TreeViewItem>(((TreeView)((SyrirenFileTree)((Border)dlg.FindName("bdTree")).Child).Content).Items.OfType<TreeViewItem>());
            while (items.Count > 0)
            {
                TreeViewItem i = items.Pop();
                FileNode node = i.Header as FileNode;
                if (node != null && node.Info.Path == path) return i;
                foreach (TreeViewItem c in i.Items.OfType<TreeViewItem>()) items.Push(c);
            }
            return null;
        }

        /// <summary>Picks peers in WinPickPeerDialog: the first by a click, the others by Ctrl+clicks; then OK.</summary>
        private void PickPeers(AddTask add, params string[] ids)
        {
            MouseDown(add, "imgAddPeer");
            WinPickPeerDialog win = Find<WinPickPeerDialog>();
            Assert.NotNull(win);
            WrapBox box = Named<WrapBox>(win, "wbPeers");
            for (int i = 0; i < ids.Length; i++)
            {
                // First() throws when no listed member has the ID; Run returns within this
                // iteration, so the captured i is still the current one.
                ListBoxItem item = StandInHost.Run(() => ((ListBox)box.FindName("lbItems")).Items.Cast<ListBoxItem>().First(x => ((Member)x.DataContext).ID == ids[i]));
                // The first pick clears the selection and later ones add to it: for ("bob",
                // "carol") the clicks run with None and then Control, which leaves both selected.
                StandInHost.Run(() => Keyboard.Modifiers = i == 0 ? ModifierKeys.None : ModifierKeys.Control);
                StandInHost.MouseDown(item, new Point(), 1);
            }
            // Reset so later clicks elsewhere are not taken as Ctrl+clicks.
            StandInHost.Run(() => Keyboard.Modifiers = ModifierKeys.None);
            Click(win, "OKButton");
        }

        private string[] Peers(AddTask add)
        {
            // IDs come in the list's order, and the tests compare ordered arrays.
            return StandInHost.Run(() => ((ListBox)add.FindName("lstPeerList")).Items.Cast<Member>().Select(m => m.ID).ToArray());
        }

        /// <summary>Picks the peers of the advanced view's row (from 0): the row's first cell is the "sendTo" column's,
        /// and a click opens its PeerPicker.</summary>
        private void PickRowPeers(int row, string peers)
        {
            // The command counts rows from 1, so row 0 is "#1"; the click opens the row's peer
            // picker.
            _host.Command("click dgFileList/DataGridRow#" + (row + 1) + "/DataGridCell");
            // Several peers are typed as one string separated by ";", as in "bob;carol"; Enter
            // then closes the picker.
            _host.Command("type dgFileList/txtPeer " + peers);
            _host.Command("key dgFileList/txtPeer Enter");
        }

        private string Folder(string name)
        {
            // The path the client sees; Resolve maps it into the server's store. For the name
            // "send-1a2b3c" it gives C:\send-1a2b3c, whose b.txt holds "second send-1a2b3c", and
            // folder.Substring(3) gives the name back.
            string folder = @"C:\" + name;
            Directory.CreateDirectory(_server.Store.Resolve(folder));
            File.WriteAllText(_server.Store.Resolve(folder + @"\a.txt"), "first " + name);
            File.WriteAllText(_server.Store.Resolve(folder + @"\b.txt"), "second " + name);
            return folder;
        }

        private static Task TaskNamed(SendPage send, string name)
        {
            // Reads the grid's bound items, not its rows; null when no task has the name.
            return StandInHost.Run(() => ((IEnumerable<Task>)((DataGrid)send.FindName("dgTaskList")).ItemsSource).FirstOrDefault(t => t.Name == name));
        }

        private void Select(Task task)
        {
            DataGrid grid = Named<DataGrid>(Find<SendPage>(), "dgTaskList");
            // IndexOf gives -1 when the task is not listed, and that index is still sent to the
            // host.
            int index = StandInHost.Run(() => ((IEnumerable<Task>)grid.ItemsSource).ToList().IndexOf(task));
            _host.Command("select dgTaskList " + index);
        }

        private static string[] EngineTaskNames()
        {
            return StandInHost.Run(() =>
            {
                // Asks the engine directly, so tests can tell the engine's state apart from the
                // grid's.
                Dictionary<uint, Syriren.Domain.V2v2.TaskAttribute> tasks;
                SyrirenProxy.V2v.Engine.GetTasks(out tasks);
                return tasks.Values.Select(t => t.NickName).ToArray();
            });
        }

        [Fact]
        public void Task_TwoFilesToBobAndCarol_RunsNow_ArrivesAndIsInTheHistory_ThenEditPauseResumeStopDelete()
        {
            // Six hex digits of a GUID keep folder and task names apart from other tests that
            // share this server's store.
            string folder = Folder("send-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            SendPage send = OpenTasks();
            Click(send, "imgNewTask");
            AddTask add = Find<AddTask>();
            _host.Command("type txtName to bob and carol");
            AddFiles(add, folder);
            PickPeers(add, "bob", "carol");
            Assert.Equal(new[] { "bob", "carol" }, Peers(add));
            Click(add, "btnAddTask");

            // The failure text adds the popups' texts and the files that lstFile held, to show why
            // the task was refused.
            Assert.True(PubApp.WaitFor(() => TaskNamed(send, "to bob and carol") != null, 5000), "the task is not listed " + Pops() + string.Join(",", StandInHost.Run(() => ((ListBox)add.FindName("lstFile")).Items.Cast<FileNode>().Select(f => f.Info.Path).ToArray())));
            Task task = TaskNamed(send, "to bob and carol");
            // Status is compared with the localized resource string, the same one the page shows;
            // the wait is up to 15 s.
            Assert.True(PubApp.WaitFor(() => task.ScheduleStatus == Syriren.V2v.Resources.Strings.taskDone, 15000), "the task did not finish");
            Assert.Equal(ProgressString.Finished, StandInHost.Run(() => task.Progress));
            foreach (string peer in new[] { "bob", "carol" })
                Assert.Equal("second " + folder.Substring(3), File.ReadAllText(Path.Combine(_data, "peers", peer, "Received", "b.txt")));
            Menu("LogHome");
            Menu("V2vTaskHistory");
            ReceivePage history = Find<ReceivePage>();
            // Only history entries under this folder are kept, which leaves out earlier tests'
            // entries; each is "file>peer", sorted, so two files for two peers give four entries.
            string[] names = StandInHost.Run(() => ((IEnumerable<Syriren.V2v.AccessPeer.HistoryInfo>)((Syriren.V2v.AccessPeer.History)history.FindName("hisTask")).ItemsSource)
                .Where(h => h.Path.StartsWith(folder)).Select(h => h.Name + ">" + h.PeerIp).OrderBy(n => n).ToArray());
            Assert.Equal(new[] { "a.txt>Bob", "a.txt>Carol", "b.txt>Bob", "b.txt>Carol" }, names);

            // edit its name
            Menu("V2vTaskHome");
            // Back to the task list; Select then finds the row by its index in ItemsSource.
            Click(_page, "hybTaskView");
            Select(task);
            Click(send, "imgEditTask");
            AddTask edit = Find<AddTask>();
            _host.Command("type txtName renamed");
            Click(edit, "btnAddTask");
            Assert.Equal("renamed", StandInHost.Run(() => task.Name));
            // The rename is checked both on the bound Task and in the engine's task list.
            Assert.Contains("renamed", EngineTaskNames());

            // a task that runs a while: pause and resume it; it cannot be deleted while it runs; stop it, then delete it
            string big = @"C:\big-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Directory.CreateDirectory(_server.Store.Resolve(big));
            // 12 × 1024 × 1024 = 12,582,912 zero bytes, enough that the task is still sending
            // while it is paused and resumed.
            File.WriteAllBytes(_server.Store.Resolve(big + @"\big.bin"), new byte[12 * 1024 * 1024]);
            Click(send, "imgNewTask");
            AddTask add2 = Find<AddTask>();
            _host.Command("type txtName slow");
            AddFiles(add2, big);
            PickPeers(add2, "bob");
            Click(add2, "btnAddTask");
            Assert.True(PubApp.WaitFor(() => TaskNamed(send, "slow") != null && TaskNamed(send, "slow").ScheduleStatus == Strings.sending, 5000), "the slow task does not run");
            Task slow = TaskNamed(send, "slow");
            Select(slow);
            // Delete stays disabled while the task sends and while it is paused.
            Assert.False(StandInHost.Run(() => Named<Button>(send, "imageDel").IsEnabled));
            Click(send, "imgPause");
            Assert.True(PubApp.WaitFor(() => slow.ScheduleStatus == Strings.paused, 5000), "not paused " + slow.ScheduleStatus + Pops());
            Assert.False(StandInHost.Run(() => Named<Button>(send, "imageDel").IsEnabled));
            Click(send, "imgResume");
            Assert.True(PubApp.WaitFor(() => slow.ScheduleStatus == Strings.sending, 5000), "not resumed " + slow.ScheduleStatus + Pops());
            Click(send, "imageStop");
            // Stopping gives the same taskDone status as finishing, and only then is delete
            // enabled.
            Assert.True(PubApp.WaitFor(() => slow.ScheduleStatus == Strings.taskDone, 5000), "not stopped");
            Assert.True(StandInHost.Run(() => Named<Button>(send, "imageDel").IsEnabled));
            Click(send, "imageDel");
            Assert.Null(TaskNamed(send, "slow"));
            // A deleted task is gone from both the grid and the engine.
            Assert.DoesNotContain("slow", EngineTaskNames());
        }

        [Fact]
        public void AdvancedView_EachFilesSendToCellPicksItsPeer_AndTheTaskSendsEachFileToItsPeer()
        {
            string folder = Folder("adv-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            SendPage send = OpenTasks();
            Click(send, "imgNewTask");
            AddTask add = Find<AddTask>();
            _host.Command("type txtName per file");
            AddFiles(add, folder);
            // The advanced view lists each file as its own row with its own peers.
            Click(add, "hybGoAdvancedView");
            DataGrid grid = Named<DataGrid>(add, "dgFileList");
            // The rows' TaskItem objects are taken before editing, so later checks read the same
            // objects the picker changes.
            TaskItem[] items = StandInHost.Run(() => grid.ItemsSource.Cast<TaskItem>().ToArray());
            string[] peers = { "bob", "carol" };
            for (int i = 0; i < 2; i++)
            {
                PickRowPeers(i, peers[i]);
                // After Enter the row holds just its one peer, and no PeerPicker is left open in
                // the grid.
                Assert.Equal(new[] { peers[i] }, StandInHost.Run(() => items[i].Peers.Select(p => p.Peer.ID).ToArray()));
                Assert.Null(StandInHost.Run(() => Descendants(grid).OfType<Syriren.Manage.MemberList.PeerPicker>().FirstOrDefault()));
            }
            Click(add, "btnAddTask");

            // Waits up to 15 s for a row with this name whose status is taskDone.
            Assert.True(PubApp.WaitFor(() => TaskNamed(send, "per file") != null && TaskNamed(send, "per file").ScheduleStatus == Strings.taskDone, 15000), "the task did not finish " + Pops());
            // each peer has its own file of this folder, and not the other one
            string Received(string peer, string file)
            {
                // A missing file reads as "", so the check below passes when the other peer's file
                // never arrived.
                string path = Path.Combine(_data, "peers", peer, "Received", file);
                return File.Exists(path) ? File.ReadAllText(path) : "";
            }
            // Names in row order: row i's file was sent to peers[i].
            string[] names = StandInHost.Run(() => items.Select(t => t.Name).ToArray());
            for (int i = 0; i < 2; i++)
            {
                // The received copy must equal the source file; the other row's file would contain
                // the folder name, so its absence shows it was not sent here.
                Assert.Equal(File.ReadAllText(_server.Store.Resolve(folder + "\\" + names[i])), Received(peers[i], names[i]));
                Assert.DoesNotContain(folder.Substring(3), Received(peers[i], names[1 - i]));
            }
        }

        [Fact]
        public void AdvancedView_AFileForFewerPeersThanTheFirst_CannotGoToTheBasicView()
        {
            string folder = Folder("subset-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            SendPage send = OpenTasks();
            Click(send, "imgNewTask");
            AddTask add = Find<AddTask>();
            AddFiles(add, folder);
            Click(add, "hybGoAdvancedView");
            // Row 0 goes to both peers and row 1 only to the first, so one shared peer list cannot
            // hold both rows.
            string[] peers = { "bob;carol", "bob" };
            for (int i = 0; i < 2; i++)
            {
                PickRowPeers(i, peers[i]);
            }
            // the basic view shows one peer list for all files, so it would send the second file to carol too
            Click(add, "hybGoBasicView");
            // The refusal shows as a popup with addTaskTip1, and the advanced grid stays visible.
            Assert.True(Shown(Strings.addTaskTip1), "the basic view was not refused");
            StandInHost.Run(() => Assert.Equal(Visibility.Visible, Named<Grid>(add, "gdAdvancedView").Visibility));
        }

        [Fact]
        public void NewTask_WithoutFiles_Peers_OrName_IsRefusedWithTheCodesMessage_AndOnePeerIsPicked()
        {
            string folder = Folder("refused-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            SendPage send = OpenTasks();
            // Counted first, so the end can show that no refused attempt added a task to the
            // engine.
            int before = EngineTaskNames().Length;
            Click(send, "imgNewTask");
            AddTask add = Find<AddTask>();
            AddFiles(add, folder);
            Click(add, "btnAddTask");
            // The checks come in order: peers first (named after the first file, "a.txt"), then
            // the name, then the files.
            Assert.True(Shown(string.Format(Strings.addTaskTip3, "a.txt")), "no message for a file without peers");
            PickPeers(add, "carol");
            Assert.Equal(new[] { "carol" }, Peers(add));
            Click(add, "btnAddTask");
            Assert.True(Shown(Strings.addTaskTip4), "no message for an empty name");
            _host.Command("type txtName no files");
            // Clearing the files after the name and peer are set leaves only the file check to
            // fail.
            MouseDown(add, "imgClearFile");
            Click(add, "btnAddTask");
            Assert.True(Shown(Strings.addTaskTip2), "no message for a task without files");
            Assert.Equal(before, EngineTaskNames().Length);
        }

        [Fact]
        public void V2vLog_ListsTheServicesEvents_NewestFirst()
        {
            // The log page reads from this port, so a session that fell back to another port fails
            // here.
            Assert.Equal(19293, _server.HttpPort);
            Menu("LogHome");
            Menu("V2vTaskLog");
            CoreEngineEvent log = Find<CoreEngineEvent>();
            DataGrid grid = Named<DataGrid>(log, "dgEvent");
            Assert.True(PubApp.WaitFor(() => grid.ItemsSource != null && grid.ItemsSource.Cast<object>().Any(), 10000), "no events listed");
            // Records are split on ';' after CRLFs are removed, with empty pieces dropped; each
            // record's first tab-separated field is its time.
            string[] records = File.ReadAllText(_server.Store.PathOf(CoreService.Store.EventLog)).Replace("\r\n", "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] times = StandInHost.Run(() => grid.ItemsSource.Cast<CoreEngineEvent.Event>().Select(e => e.Time).ToArray());
            // The grid shows at least two events and no more than the file holds.
            Assert.True(times.Length >= 2 && times.Length <= records.Length);
            // Newest first: the first row's time is the time of the file's last record.
            Assert.Equal(records.Last().Split('\t')[0], times[0]);
            string[] texts = StandInHost.Run(() => grid.ItemsSource.Cast<CoreEngineEvent.Event>().Select(e => e.Description).ToArray());
            // The sign-in is expected to have left an event that mentions the user.
            Assert.Contains(texts, t => t.Contains("alice"));
        }

        private static void Type(FrameworkElement scope, string name, string text)
        {
            StandInHost.Run(() =>
            {
                object e = scope.FindName(name);
                // Sets Password or Text directly instead of typing keys; the cast throws for any
                // other element.
                if (e is PasswordBox) ((PasswordBox)e).Password = text;
                else ((TextBox)e).Text = text;
            });
        }

        private MapDriveSetting OpenDriveMapping()
        {
            // The current instance is saved, so the wait below accepts only a newly opened page.
            MapDriveSetting old = Find<MapDriveSetting>();
            Menu("ConfigHome");
            Menu("DriveMapping");
            MapDriveSetting m = null;
            Assert.True(PubApp.WaitFor(() => (m = Find<MapDriveSetting>()) != null && m != old, 5000), "no drive mapping page");
            return m;
        }

        private static TreeViewItem Resource(MapDriveSetting map, string name)
        {
            TreeViewItem found = null;
            // WaitFor's result is ignored; Assert.NotNull reports the failure.
            PubApp.WaitFor(() => (found = ResourceItem(map, name)) != null, 10000);
            Assert.NotNull(found);
            return found;
        }

        private static TreeViewItem ResourceItem(MapDriveSetting map, string name)
        {
            TreeView tree = (TreeView)((SyrirenFileTree)((Border)map.FindName("bFileSystem")).Child).Content;
            // Only root items and their direct children are searched, matched on FileNode.Name.
            return tree.Items.OfType<TreeViewItem>().SelectMany(r => new[] { r }.Concat(r.Items.OfType<TreeViewItem>()))
                .FirstOrDefault(i => i.Header is FileNode && ((FileNode)i.Header).Name == name);
        }

        /// <summary>Connects a resource and maps it to a drive in WinConnectResource, as the Connect link opens it.</summary>
        private void Connect(MapDriveSetting map, string remote, string drive, string user, string password)
        {
            Click(map, "bConnectResource");
            WinConnectResource win = Find<WinConnectResource>();
            Type(win, "tbResourceName", remote);
            Type(win, "tbDriveName", drive);
            Type(win, "tbUserName", user);
            Type(win, "tbPasswd", password);
            Click(win, "bConnect");
        }

        private string[] Mapped()
        {
            return StandInHost.Run(() =>
            {
                Syriren.Domain.V2v2.SYRIREN_NETRESOURCEW[] resources;
                SyrirenProxy.V2v.Engine.EnumNetResource(out resources);
                // Only resources with a local drive are kept, as drive plus remote name, e.g. "R:"
                // and "\\fileserver\docs" give "R:\\fileserver\docs".
                return resources.Where(r => r.localName != "").Select(r => r.localName + r.remoteName).ToArray();
            });
        }

        [Fact]
        public void DriveMapping_AsksForTheServiceAccountAndRestarts_ThenMapsAndDisconnects_ABusyOneAsksFirst()
        {
            // The test expects the service to start as LocalSystem and leaves it changed for the
            // rest of the session.
            Assert.Equal("LocalSystem", _server.Store.Data.LogonUser);
            MapDriveSetting first = OpenDriveMapping();
            // gdLink is the link shown while the service account is not set yet.
            Assert.Equal(Visibility.Visible, StandInHost.Run(() => Named<Grid>(first, "gdLink").Visibility));
            Click(first, "hybStartConfig");
            PromptUserPasswd prompt = Find<PromptUserPasswd>();
            Type(prompt, "tbDomain", "LAB");
            Type(prompt, "tbUser", "v2vservice");
            Type(prompt, "tbPasswd", "secret");
            Click(prompt, "btOk");
            // Waits up to 5 s for the event log to hold the marker that the test takes as the
            // restart.
            Assert.True(PubApp.WaitFor(() => File.ReadAllText(_server.Store.PathOf(CoreService.Store.EventLog)).Contains("[100007]"), 5000), "the service did not restart");
            Assert.Equal(@"LAB\v2vservice", _server.Store.Data.LogonUser);

            MapDriveSetting map = OpenDriveMapping();
            // After the restart the page shows its content grid instead of the link.
            Assert.Equal(Visibility.Visible, StandInHost.Run(() => Named<Grid>(map, "gdContent").Visibility));
            // Waits for the tree to list a known resource before connecting, so the tree has
            // loaded.
            Resource(map, "media on fileserver");
            Connect(map, @"\\fileserver\docs", "R", "", "");
            Assert.Contains(@"R:\\fileserver\docs", Mapped());
            // Once mapped, the resource's name gains its drive in brackets, and clicking it shows
            // that drive.
            TreeViewItem docs = Resource(map, "docs on fileserver (R:)");
            StandInHost.MouseDown(docs, new Point(), 1);
            Assert.Equal("R", StandInHost.Run(() => Named<TextBlock>(map, "tbDriveName").Text));
            Click(map, "bDisconnect");
            Assert.DoesNotContain(@"R:\\fileserver\docs", Mapped());

            // media wants its user and password; files are open on it
            Connect(map, @"\\fileserver\media", "S", "media", "wrong");
            // A wrong password shows a popup naming the server part of the path, and the dialog
            // stays open, so it is cancelled before retrying.
            Assert.True(Shown(string.Format(Strings.mapDriveF1, @"\\fileserver")), "no message for a wrong password");
            Click(Find<WinConnectResource>(), "bCancel");
            Connect(map, @"\\fileserver\media", "S", "media", "media123");
            Assert.Contains(@"S:\\fileserver\media", Mapped());
            // the user name is remembered for the host, its password is not stored
            string stored = File.ReadAllText(Path.Combine(_host.DataFolder, "isostore", "SiteSettings.xml"));
            Assert.Contains(">media<", stored);
            Assert.DoesNotContain("media123", stored);
            StandInHost.MouseDown(Resource(map, "media on fileserver (S:)"), new Point(), 1);
            Click(map, "bDisconnect");
            // Disconnecting a share with open files first asks through a message box; the recorded
            // handler answers OK, so the disconnect then goes ahead.
            Assert.Contains(Strings.mapDriveF6, Messages());
            Assert.DoesNotContain(@"S:\\fileserver\media", Mapped());
        }
    }
}
