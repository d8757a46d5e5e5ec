using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syriren.Controls.FileTree;
using Syriren.FileSystem;

namespace Syriren.Controls
{
    /// <summary>
    /// The file tree (ISyrirenFileTree), written from its callers (026 MapDriveSetting, 030 through FileTree, the open-file
    /// dialog): a TreeView whose root item (rootName) holds the data provider's root files. A folder's items are listed
    /// from the provider when it is first expanded or opened (a DummyItem stands for them until then); opening a folder
    /// (click, GoPath, GoParent) selects it and raises FolderChanged with its files; a folder the provider cannot list
    /// raises FolderOpenFailed.
    /// </summary>
    public class SyrirenFileTree : UserControl, ISyrirenFileTree
    {
        private readonly TreeView _tree = new TreeView();
        private readonly FileTreeItem _root;
        private IFileSystemDataProvider _dataProvider;
        private FileNode _currentFolder;
        /// <summary>The listed files of each folder item that has been listed.</summary>
        private readonly Dictionary<TreeViewItem, List<FileNode>> _files = new Dictionary<TreeViewItem, List<FileNode>>();
        /// <summary>The callers waiting for each folder item's listing that has been asked for and not answered yet.</summary>
        private readonly Dictionary<TreeViewItem, Action<List<FileNode>>> _pending = new Dictionary<TreeViewItem, Action<List<FileNode>>>();

        public SyrirenFileTree() : this(string.Empty, null) { }

        public SyrirenFileTree(string rootName, IFileSystemDataProvider dataProvider)
        {
            _root = NewItem(new FileNode(rootName, string.Empty, FileFlag.COMPUTER | FileFlag.DIRECTORY));
            _tree.Items.Add(_root);
            Content = _tree;
            DataProvider = dataProvider;
        }

        #region ISyrirenFileTree
        public bool OnlyShowFolder { get; set; }

        public FileNode SelectedFile
        {
            get { TreeViewItem item = SelectedItem; return item == null ? null : item.Header as FileNode; }
            set { if (value != null) GoPath(value.Info.Path); }
        }

        public TreeViewItem SelectedItem
        {
            get { return _tree.SelectedItem as TreeViewItem; }
            set { if (value != null) Select(value); }
        }

        public IFileSystemDataProvider DataProvider
        {
            get { return _dataProvider; }
            set
            {
                _dataProvider = value;
                _files.Clear();
                _pending.Clear();
                ResetItems(_root);
                if (value != null) Load(_root, list => _root.IsExpanded = true);
            }
        }

        public List<FileNode> RootFiles
        {
            get { List<FileNode> list; return _files.TryGetValue(_root, out list) ? list : new List<FileNode>(); }
        }

        public ControlTemplate TreeViewTemplate { get { return _tree.Template; } set { _tree.Template = value; } }
        public Style TreeViewStyle { get { return _tree.Style; } set { _tree.Style = value; } }

        public event GetDataErrorEventHandler FolderOpenFailed;
        public event NodeClickEventHandler NodeDoubleClick;
        public event FolderChangedEventHandler FolderChanged;
        public event FileChangedEventHandler FileChanged;
        public event EventHandler<FileTree.SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<ItemLoadedEventArgs> ItemLoaded;
        public event NodeClickEventHandler NodeClick;

        /// <summary>Opens the folder at path (the root for an empty path), listing each folder on the way.</summary>
        public void GoPath(string path)
        {
            GoPath(_root, Trim(path));
        }

        public void GoParent(string basePath)
        {
            string path = Trim(basePath);
            int i = path.LastIndexOf('\\');
            GoPath(i <= 0 ? string.Empty : path.Substring(0, i));
        }

        public void RefreshPath(string fullpath, bool select)
        {
            TreeViewItem item = Find(Trim(fullpath));
            if (item == null) return;
            Load(item, list => { if (select) Open(item); });
        }

        public void RefreshPath(string fullpath, string selectPath)
        {
            TreeViewItem item = Find(Trim(fullpath));
            if (item == null) return;
            Load(item, list =>
            {
                TreeViewItem sel = Find(Trim(selectPath));
                if (sel != null) Select(sel);
            });
        }

        public void RefreshParentPath(string fullpath, bool select)
        {
            string path = Trim(fullpath);
            int i = path.LastIndexOf('\\');
            RefreshPath(i <= 0 ? string.Empty : path.Substring(0, i), select);
        }

        public void AddItem(FileNode node, string path)
        {
            TreeViewItem parent = Find(Trim(path));
            List<FileNode> list;
            if (parent == null || !_files.TryGetValue(parent, out list)) return;
            list.Add(node);
            if (!OnlyShowFolder || node.IsDirectory) AddChild(parent, node);
        }

        public void GetRootFiles(GetFilesCallback cb)
        {
            if (_files.ContainsKey(_root)) cb(RootFiles, true, null);
            else Load(_root, list => cb(list, true, null));
        }
        #endregion

        private static string Trim(string path)
        {
            return path == null ? string.Empty : path.TrimEnd('\\');
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(Trim(a), Trim(b), StringComparison.OrdinalIgnoreCase);
        }

        private FileTreeItem NewItem(FileNode node)
        {
            FileTreeItem item = new FileTreeItem(this) { Header = node };
            item.MouseLeftButtonDown += Item_MouseLeftButtonDown;
            item.Expanded += Item_Expanded;
            if (node.IsDirectory) item.Items.Add(new DummyItem());
            return item;
        }

        private void ResetItems(TreeViewItem item)
        {
            item.Items.Clear();
            item.Items.Add(new DummyItem());
        }

        private void AddChild(TreeViewItem parent, FileNode node)
        {
            FileTreeItem child = NewItem(node);
            ItemLoadedEventArgs e = new ItemLoadedEventArgs(child, parent == _root ? FileTreeItemType.FirstLevel : FileTreeItemType.Normal);
            if (ItemLoaded != null) ItemLoaded(this, e);
            if (!e.Cancel) parent.Items.Add(child);
        }

        /// <summary>
        /// Lists the folder of item from the provider (the root through GetRoot) and shows its folders (and its files,
        /// unless OnlyShowFolder) as its items; then runs done on the UI thread. A folder that cannot be listed keeps
        /// its items and raises FolderOpenFailed. While a listing of item is pending, done waits for its reply; a reply
        /// meant for an earlier data provider is dropped.
        /// </summary>
        private void Load(TreeViewItem item, Action<List<FileNode>> done)
        {
            if (_dataProvider == null) return;
            Action<List<FileNode>> waiting;
            if (_pending.TryGetValue(item, out waiting)) { _pending[item] = waiting + done; return; }
            _pending[item] = done;
            IFileSystemDataProvider provider = _dataProvider;
            FileNode node = (FileNode)item.Header;
            GetFilesCallback cb = (list, ok, state) => Dispatcher.BeginInvoke(() =>
            {
                if (provider != _dataProvider || !_pending.TryGetValue(item, out done)) return;
                _pending.Remove(item);
                if (!ok)
                {
                    item.IsExpanded = false;
                    if (FolderOpenFailed != null) FolderOpenFailed(this, new GetDataErrorEventArgs(node, state));
                    return;
                }
                list = list ?? new List<FileNode>();
                _files[item] = list;
                item.Items.Clear();
                foreach (FileNode f in list)
                    if (!OnlyShowFolder || f.IsDirectory) AddChild(item, f);
                if (done != null) done(list);
            });
            if (item == _root) _dataProvider.GetRoot(cb);
            else _dataProvider.GetFiles(node.Info.Path, cb);
        }

        /// <summary>Runs then once the folder of item has been listed (listing it first when it has not been).</summary>
        private void Listed(TreeViewItem item, Action<List<FileNode>> then)
        {
            List<FileNode> list;
            if (_files.TryGetValue(item, out list)) then(list);
            else Load(item, then);
        }

        private void GoPath(TreeViewItem item, string path)
        {
            FileNode node = (FileNode)item.Header;
            if (item == _root ? path.Length == 0 : Same(node.Info.Path, path)) { Open(item); return; }
            Listed(item, list =>
            {
                foreach (TreeViewItem child in item.Items.OfType<FileTreeItem>())
                {
                    string p = Trim(((FileNode)child.Header).Info.Path);
                    if (Same(p, path) || path.StartsWith(p + "\\", StringComparison.OrdinalIgnoreCase))
                    {
                        item.IsExpanded = true;
                        GoPath(child, path);
                        return;
                    }
                }
            });
        }

        /// <summary>Selects item; a folder is listed and expanded, then FolderChanged; a file raises FileChanged.</summary>
        private void Open(TreeViewItem item)
        {
            Select(item);
            FileNode node = (FileNode)item.Header;
            if (!node.IsDirectory)
            {
                if (FileChanged != null) FileChanged(this, new FileChangedEventArgs(node.Info.Path));
                return;
            }
            Listed(item, list =>
            {
                item.IsExpanded = true;
                FileNode old = _currentFolder;
                _currentFolder = node;
                List<FileNode> shown = OnlyShowFolder ? list.Where(f => f.IsDirectory).ToList() : new List<FileNode>(list);
                if (FolderChanged != null) FolderChanged(this, new FolderChangedEventArgs(node, old, shown));
            });
        }

        private void Select(TreeViewItem item)
        {
            if (item.IsSelected) return;
            item.IsSelected = true;
            if (SelectionChanged != null) SelectionChanged(this, new FileTree.SelectionChangedEventArgs(item.Header as FileNode));
        }

        /// <summary>The item of a listed folder or file at path (the root for an empty path), or null.</summary>
        private TreeViewItem Find(string path)
        {
            TreeViewItem item = _root;
            while (path.Length > 0)
            {
                TreeViewItem next = null;
                foreach (TreeViewItem child in item.Items.OfType<FileTreeItem>())
                {
                    string p = Trim(((FileNode)child.Header).Info.Path);
                    if (Same(p, path)) return child;
                    if (path.StartsWith(p + "\\", StringComparison.OrdinalIgnoreCase)) { next = child; break; }
                }
                if (next == null) return null;
                item = next;
            }
            return item;
        }

        private void Item_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            if (!_files.ContainsKey(item)) Load(item, null);
        }

        private void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            e.Handled = true;
            NodeClickEventArgs args = new NodeClickEventArgs(item, !_files.ContainsKey(item));
            if (e.ClickCount >= 2)
            {
                if (NodeDoubleClick != null) NodeDoubleClick(this, args);
                return;
            }
            if (NodeClick != null) NodeClick(this, args);
            Open(item);
        }
    }
}
