using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Syriren.FileSystem;
using Syriren.Resources.Lang;
using FileViewer = Syriren.V2v.SelfControl.FileViewer;
using FileViewerSelectionMode = Syriren.V2v.SelfControl.FileViewerSelectionMode;
using ItemMouseHoverEventArgs = Syriren.V2v.SelfControl.ItemMouseHoverEventArgs;

namespace Syriren.Controls
{
    /// <summary>
    /// The open-file dialog the control panel (018 V2vBasic) and the V2v modules (025, 026) put in a child window: the
    /// file tree of this machine (through the core engine, SyrirenProxy.Login.CoreEngine) beside a FileViewer of the
    /// folder opened in it. Ok hands the choice over in File and Files, Cancel clears them; both raise Close, on which
    /// the caller closes its window. Written from its callers.
    /// </summary>
    public partial class SyrirenOpenFileDialog : UserControl
    {
        private readonly SyrirenFileTree _tree = new SyrirenFileTree(Strings.myComputer, null);
        private readonly FileViewer _viewer = new FileViewer();
        private OpenFileDialog.SelectMode _selectMode;

        public SyrirenOpenFileDialog()
        {
            InitializeComponent();
            btnOk.Content = Strings.okButton;
            btnCancel.Content = Strings.cancelButton;
            Files = new List<FileNode>();
            SelectMode = OpenFileDialog.SelectMode.SelectOne;
            bdTree.Child = _tree;
            bdViewer.Child = _viewer;

            _tree.FolderChanged += (s, e) =>
            {
                tbPath.Text = e.Folder.Info.Path;
                _viewer.FillListBox(e.Files, e.Folder, null);
            };
            _viewer.ItemDoubleClick += (s, e) =>
            {
                if (e.isFolder) _tree.GoPath(e.Path);
                else Ok();
            };
            _viewer.ItemMouseHover += Viewer_ItemMouseHover;
            Loaded += (s, e) =>
            {
                if (_tree.DataProvider != null) return;
                _tree.DataProvider = new DataProvider(SyrirenProxy.Login.CoreEngine);
                _tree.GoPath(null);
            };
        }

        public OpenFileDialog.SelectMode SelectMode
        {
            get { return _selectMode; }
            set
            {
                _selectMode = value;
                bool many = value == OpenFileDialog.SelectMode.SelectFileAndFolder || value == OpenFileDialog.SelectMode.Custom;
                _viewer.SelectionMode = many ? FileViewerSelectionMode.Extended : FileViewerSelectionMode.Single;
            }
        }

        public bool OnlyShowFolder
        {
            get { return _tree.OnlyShowFolder; }
            set { _tree.OnlyShowFolder = value; }
        }

        /// <summary>Tells the size of the item the pointer rests on (Custom mode's callers: the V2v engine's sizes).</summary>
        public IFileSizeProvider FileSizeProvider { get; set; }

        /// <summary>The chosen item (the folder in SelectFolder mode); null after Cancel or when nothing was chosen.</summary>
        public FileNode File { get; private set; }

        /// <summary>The chosen items; empty after Cancel.</summary>
        public List<FileNode> Files { get; private set; }

        public event EventHandler Close;

        /// <summary>
        /// Takes the viewer's selection; in SelectFolder mode (and SelectOne with OnlyShowFolder) the folder that is
        /// open counts when no folder is selected in it.
        /// </summary>
        public void Ok()
        {
            List<FileNode> chosen = _viewer.SelectedFiles;
            bool folderOnly = _selectMode == OpenFileDialog.SelectMode.SelectFolder || OnlyShowFolder;
            if (folderOnly) chosen.RemoveAll(f => !f.IsDirectory);
            if (_selectMode == OpenFileDialog.SelectMode.SelectFolder || _selectMode == OpenFileDialog.SelectMode.SelectOne)
            {
                if (chosen.Count > 1) chosen.RemoveRange(1, chosen.Count - 1);
                FileNode open = _viewer.CurrentFolder;
                if (chosen.Count == 0 && folderOnly && !string.IsNullOrEmpty(open.Info.Path)) chosen.Add(open);
            }
            Files = chosen;
            File = chosen.Count > 0 ? chosen[0] : null;
            OnClose();
        }

        public void Cancel()
        {
            File = null;
            Files = new List<FileNode>();
            OnClose();
        }

        private void OnClose()
        {
            if (Close != null) Close(this, EventArgs.Empty);
        }

        private void Viewer_ItemMouseHover(object sender, ItemMouseHoverEventArgs e)
        {
            FileNode node = e.Item == null ? null : e.Item.Content as FileNode;
            if (FileSizeProvider == null || node == null) return;
            FileSizeProvider.GetFileSize(node.Info.Path, size => Dispatcher.BeginInvoke(() =>
                tbInfo.Text = node.Name + ": " + Tools.ByteSizeToString(size)));
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Ok();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }
    }
}
