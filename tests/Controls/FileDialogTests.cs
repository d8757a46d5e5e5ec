using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Syriren.Controls;
using Syriren.Domain.Coree;
using Syriren.FileSystem;
using Syriren.Tests.Pub;
using DataHandler = Syriren.V2v.SelfControl.DataHandler;
using FileViewer = Syriren.V2v.SelfControl.FileViewer;
using Xunit;
using FileNode = Syriren.FileSystem.FileNode;

namespace Syriren.Tests.Controls
{
    /// <summary>
    /// The open-file dialog and the file tree as the modules open them, over the core engine of the signed-in user
    /// (SyrirenProxy.Login) and the service stand-in's drive C:.
    /// </summary>
    [Collection("SilverlightStandIn")]
    public class FileDialogTests : IDisposable
    {
        private readonly CoreServiceFixture _service;
        private readonly CoreEngine _engine;
        /// <summary>
        /// The login that was in place before this test, put back by Dispose so that the other
        /// tests of the collection keep it.
        /// </summary>
        private readonly ILoginProxy _oldLogin;
        private readonly string _folder;

        public FileDialogTests(CoreServiceFixture service)
        {
            _service = service;
            // A fresh name, Dlg plus eight hex digits, gives each test its own folder under drive
            // C:, and every path the tests check is built from it, such as C:\Dlg1a2b3c4d\sub.
            _folder = "Dlg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(Path.Combine(Drive, _folder, "sub"));
            File.WriteAllText(Path.Combine(Drive, _folder, "sub", "a.txt"), "a");
            File.WriteAllText(Path.Combine(Drive, _folder, "sub", "b.txt"), "bb");
            _engine = new CoreEngine();
            ManualResetEventSlim connected = new ManualResetEventSlim();
            _engine.OnConnected += e => connected.Set();
            // ConnectAsync only starts the connection, so the wait of up to ten seconds for
            // OnConnected keeps the sign-in from running before the engine is connected.
            _engine.ConnectAsync("127.0.0.1", (ushort)_service.Port);
            Assert.True(connected.Wait(10000), "no OnConnected");
            // The test stops here unless AuthConnectionSync returns 0 for the service's own
            // control password.
            Assert.Equal(0u, _engine.AuthConnectionSync(_service.Server.Store.Data.ControlPassword));
            _oldLogin = SyrirenProxy.Login;
            // From here on, the dialogs reach the files through this engine as user admin.
            SyrirenProxy.Login = new EngineLogin(_engine, "admin");
        }

        /// <summary>
        /// The service store's folder for drive C:, where the constructor writes the test files.
        /// </summary>
        private string Drive { get { return _service.Server.Store.DriveFolder("C:"); } }

        public void Dispose()
        {
            // The login goes back first, then the engine closes, then the test folder and
            // everything under it is removed.
            SyrirenProxy.Login = _oldLogin;
            _engine.Close();
            Directory.Delete(Path.Combine(Drive, _folder), true);
        }

        /// <summary>Opens a dialog in a child window, as the modules do, and waits until it lists the drives.</summary>
        private SyrirenOpenFileDialog Open(Action<SyrirenOpenFileDialog> setup, Action closed)
        {
            Assert.NotNull(PubApp.LayoutRoot);
            SyrirenOpenFileDialog dlg = StandInHost.Run(() =>
            {
                var d = new SyrirenOpenFileDialog();
                setup(d);
                var win = new SyrirenChildWindow { Content = d };
                // The tests' closed flags turn true only through this chain: the dialog's Close
                // event closes the window, and the window's Closed event calls closed.
                win.Closed += (s, e) => closed();
                d.Close += (s, e) => win.Close();
                win.Show();
                return d;
            });
            // Returning before drive C: is listed would let the first OpenItem find no item.
            Assert.True(PubApp.WaitFor(() => Item(dlg, "C:") != null, 10000), "the dialog does not list drive C:");
            return dlg;
        }

        private static ListBox Viewer(SyrirenOpenFileDialog dlg)
        {
            // The viewer's list is lbFile inside the FileViewer held by the bdViewer border, and a
            // different layout makes these casts throw.
            return (ListBox)((FileViewer)((Border)dlg.FindName("bdViewer")).Child).FindName("lbFile");
        }

        private static ListBoxItem Item(SyrirenOpenFileDialog dlg, string path)
        {
            // Returns null while the path is not listed yet, which the WaitFor loops poll for.
            return Viewer(dlg).Items.Cast<ListBoxItem>().FirstOrDefault(i => ((FileNode)i.Content).Info.Path == path);
        }

        private static TreeViewItem TreeItem(SyrirenOpenFileDialog dlg, string path)
        {
            // A depth-first search with a stack over the tree items created so far, starting from
            // the top level; a header that is not a FileNode is skipped, but its children are
            // still searched.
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

        /// <summary>A user's double click on an item of the viewer (two quick presses on what the item shows).</summary>
        private static void OpenItem(SyrirenOpenFileDialog dlg, string path)
        {
            // The press goes to the item's first child, the part that shows it, not to the
            // ListBoxItem itself.
            UIElement shown = StandInHost.Run(() => StandInHost.ChildrenOf(Item(dlg, path))[0]);
            // A press with click count 1 and then one with count 2 stand for a double click, both
            // at the origin point.
            StandInHost.MouseDown(shown, new Point(), 1);
            StandInHost.MouseDown(shown, new Point(), 2);
            // Opening counts as done once any listed entry lies under the given path, such as
            // C:\Dlg1a2b3c4d for C:, so the opened folder must hold at least one entry or this
            // times out.
            Assert.True(PubApp.WaitFor(() => Viewer(dlg).Items.Cast<ListBoxItem>().Any(i => ((FileNode)i.Content).Info.Path.StartsWith(path + "\\")), 10000),
                "the viewer did not open " + path);
        }

        private static void Press(SyrirenOpenFileDialog dlg, string button)
        {
            StandInHost.Click(StandInHost.Run(() => (Button)dlg.FindName(button)));
        }

        [Fact]
        public void FolderDialog_OpensAFolderAndOkHandsBackTheChosenSubfolder()
        {
            bool closed = false;
            SyrirenOpenFileDialog dlg = Open(d => { d.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.Folder; d.OnlyShowFolder = true; }, () => closed = true);
            OpenItem(dlg, "C:");
            OpenItem(dlg, @"C:\" + _folder);
            Thread.Sleep(600);
            // A single press, count 1, on sub selects it without opening it, and OK must then hand
            // back that folder as dlg.File.
            StandInHost.MouseDown(StandInHost.Run(() => StandInHost.ChildrenOf(Item(dlg, @"C:\" + _folder + @"\sub"))[0]), new Point(), 1);
            Press(dlg, "btnOk");
            Assert.True(closed);
            Assert.Equal(@"C:\" + _folder + @"\sub", dlg.File.Info.Path);
        }

        [Fact]
        public void Dialog_CancelHandsBackNothing()
        {
            bool closed = false;
            SyrirenOpenFileDialog dlg = Open(d => d.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.SelectOne, () => closed = true);
            OpenItem(dlg, "C:");
            Press(dlg, "btnCancel");
            Assert.True(closed);
            // Cancel leaves both File and Files empty, even after a drive was opened.
            Assert.Null(dlg.File);
            Assert.Empty(dlg.Files);
        }

        [Fact]
        public void FileDialog_PicksTwoFiles()
        {
            SyrirenOpenFileDialog dlg = Open(d => d.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.Custom, () => { });
            // through the tree; in the viewer a click of this mode starts the rubber band over the item's cell
            foreach (string path in new[] { "C:", @"C:\" + _folder, @"C:\" + _folder + @"\sub" })
            {
                // Each level appears in the tree only after the level above it was pressed, hence
                // the wait for each path.
                Assert.True(PubApp.WaitFor(() => TreeItem(dlg, path) != null, 10000), "the tree does not show " + path);
                StandInHost.MouseDown(StandInHost.Run(() => TreeItem(dlg, path)), new Point(), 1);
            }
            Assert.True(PubApp.WaitFor(() => Item(dlg, @"C:\" + _folder + @"\sub\b.txt") != null, 10000), "the viewer does not show the files");
            // a click on a.txt, then a Ctrl+click on b.txt, each on what the item shows where it stands
            foreach (string name in new[] { "a.txt", "b.txt" })
            {
                UIElement shown = StandInHost.Run(() => StandInHost.ChildrenOf(Item(dlg, @"C:\" + _folder + @"\sub\" + name))[0]);
                // The press lands at the item's own position on screen, not at the origin.
                Point at = StandInHost.Run(() => StandInHost.PositionOf(shown));
                // Keyboard.Modifiers is shared state: None for a.txt makes a plain selection and
                // Control for b.txt adds to it. The line after the press sets it back, so that no
                // later press reads Control.
                System.Windows.Input.Keyboard.Modifiers = name == "a.txt" ? System.Windows.Input.ModifierKeys.None : System.Windows.Input.ModifierKeys.Control;
                StandInHost.MouseDown(shown, at, 1);
                StandInHost.MouseUp(shown, at);
                System.Windows.Input.Keyboard.Modifiers = System.Windows.Input.ModifierKeys.None;
                Thread.Sleep(600);
            }
            Press(dlg, "btnOk");
            Assert.Equal(new[] { "a.txt", "b.txt" }, dlg.Files.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void V2vFileTree_ListsAFolderThroughItsDataHandler()
        {
            List<FileNode> listed = null;
            Syriren.V2v.SelfControl.FileTree tree = StandInHost.Run(() =>
            {
                // FolderChanged hands over the files of the folder that GoPath opens, and the test
                // expects exactly a.txt and b.txt.
                var t = new Syriren.V2v.SelfControl.FileTree("root", new DataHandler());
                t.FolderChanged += (s, e) => listed = e.Files;
                PubApp.LayoutRoot.Children.Add(t);
                t.GoPath(@"C:\" + _folder + @"\sub");
                return t;
            });
            Assert.True(PubApp.WaitFor(() => listed != null, 10000), "the tree did not open the folder");
            Assert.Equal(new[] { "a.txt", "b.txt" }, listed.Select(f => f.Name).ToArray());
            // The tree comes off the shared layout root so that it does not stay there for later
            // tests.
            StandInHost.Run(() => PubApp.LayoutRoot.Children.Remove(tree));
        }

        /// <summary>Folders of this machine as a V2v provider lists them; one that is not there cannot be listed.</summary>
        private sealed class FolderProvider : IFileSystemDataProvider
        {
            private readonly string _root;
            public FolderProvider(string root) { _root = root; }
            public void GetRoot(GetFilesCallback callback) { GetFiles("", callback); }
            public void GetFiles(string folder, GetFilesCallback callback)
            {
                // Paths are relative to the root and use backslashes, so Dlg1a2b3c4d\gone becomes
                // root/Dlg1a2b3c4d/gone, and the empty path from GetRoot is the root itself.
                string dir = Path.Combine(_root, folder.Replace('\\', '/'));
                // A missing folder calls back with no list, false and state 2, the state the
                // failure test checks for.
                if (!Directory.Exists(dir)) { callback(null, false, 2u); return; }
                // Only subfolders are listed, each with its path relative to the root and
                // backslashes again, so these paths carry no drive prefix.
                callback(Directory.GetDirectories(dir).Select(d => new FileNode(Path.GetFileName(d), Path.GetRelativePath(_root, d).Replace('/', '\\'), FileFlag.DIRECTORY)).ToList(), true, null);
            }
        }

        [Fact]
        public void FileTree_AFolderThatCannotBeOpenedRaisesFolderOpenFailed()
        {
            // gone exists when the tree opens the test folder, so it is listed there; it is
            // deleted before GoPath, so the provider's lookup then fails.
            Directory.CreateDirectory(Path.Combine(Drive, _folder, "gone"));
            Syriren.FileSystem.GetDataErrorEventArgs failed = null;
            SyrirenFileTree tree = StandInHost.Run(() =>
            {
                var t = new SyrirenFileTree("root", new FolderProvider(Drive));
                t.FolderOpenFailed += (s, e) => failed = e;
                PubApp.LayoutRoot.Children.Add(t);
                return t;
            });
            // No C:\ prefix here, because FolderProvider's paths are relative to the drive folder.
            string gone = _folder + @"\gone";
            StandInHost.Run(() => tree.GoPath(_folder));
            // SelectedFile reaching the test folder shows that the first GoPath has finished
            // before gone is deleted.
            Assert.True(PubApp.WaitFor(() => tree.SelectedFile != null && tree.SelectedFile.Info.Path == _folder, 10000), "the tree did not open the folder");
            Directory.Delete(Path.Combine(Drive, _folder, "gone"));
            StandInHost.Run(() => tree.GoPath(gone));
            Assert.True(PubApp.WaitFor(() => failed != null, 10000), "no FolderOpenFailed");
            Assert.Equal(gone, failed.File.Info.Path);
            // The state matches the 2u that FolderProvider reports for a missing folder.
            Assert.Equal(2u, failed.State);
            StandInHost.Run(() => PubApp.LayoutRoot.Children.Remove(tree));
        }
    }
}
