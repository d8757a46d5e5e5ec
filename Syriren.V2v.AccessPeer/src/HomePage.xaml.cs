using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syriren.Controls;
using Syriren.FileSystem;

namespace Syriren.V2v.AccessPeer
{
    /// <summary>
    /// The AccessPeer page's Home: the group's peers, a peer's share folders and their files (the page's
    /// _shareDataHandler). Checked files are downloaded (WinDownloadAs) to the default save path or saved as; local
    /// files picked in the open-file dialog are uploaded (WinUploadAs) into the open folder of a share.
    /// </summary>
    public partial class HomePage : UserControl
    {
        public static HomePage Current { get; private set; }

        private string _folder;
        private readonly List<FileNode> _checked = new List<FileNode>();

        public HomePage()
        {
            Current = this;
            InitializeComponent();
            MouseWheelHelper.AddClient(this.lbFiles);
        }

        private Page Owner { get { return Page.Current; } }

        /// <summary>
        /// Lists the peers again and, when a folder is open, its files.
        /// </summary>
        public void Refresh()
        {
            Active();
            Owner._shareDataHandler.GetRoot((list, succ, state) =>
            {
                string selected = lbPeers.SelectedItem is FileNode ? (lbPeers.SelectedItem as FileNode).Name : null;
                lbPeers.ItemsSource = list;
                if (selected != null) lbPeers.SelectedItem = list.FirstOrDefault(n => n.Name == selected);
            });
            if (_folder != null) Open(_folder);
        }

        /// <summary>
        /// Covers the page while the V2v page signs out.
        /// </summary>
        public void Wait()
        {
            bCover.Visibility = Visibility.Visible;
        }

        void Active()
        {
            bCover.Visibility = Visibility.Collapsed;
        }

        void Open(string folder)
        {
            Owner._shareDataHandler.GetFiles(folder, (list, succ, state) =>
            {
                if (!succ)
                {
                    MsgBox.Error(HistoryInfo.StateToText(state is uint ? (uint)state : 0xFFFFFFFF), "HomePageOpen");
                    return;
                }
                _folder = folder;
                _checked.Clear();
                tbPath.Text = folder;
                lbFiles.ItemsSource = list;
            });
        }

        private void lbPeers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FileNode peer = lbPeers.SelectedItem as FileNode;
            if (peer != null) Open(peer.Info.Path);
        }

        /// <summary>
        /// Opens the selected (else the only checked) folder.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            FileNode node = (lbFiles.SelectedItem as FileNode) ?? (_checked.Count == 1 ? _checked[0] : null);
            if (node != null && node.IsDirectory) Open(node.Info.Path);
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            if (_folder != null && _folder.TrimStart('\\').Contains('\\'))
                Open(_folder.Substring(0, _folder.LastIndexOf('\\')));
        }

        private void cbFile_Checked(object sender, RoutedEventArgs e)
        {
            FileNode node = (sender as FrameworkElement).DataContext as FileNode;
            if (node != null && !_checked.Contains(node)) _checked.Add(node);
        }

        private void cbFile_Unchecked(object sender, RoutedEventArgs e)
        {
            _checked.Remove((sender as FrameworkElement).DataContext as FileNode);
        }

        List<FileNode> Selection()
        {
            if (_checked.Count > 0) return new List<FileNode>(_checked);
            FileNode node = lbFiles.SelectedItem as FileNode;
            return node == null ? new List<FileNode>() : new List<FileNode> { node };
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            Download(WinDownloadDialogType.Download);
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            Download(WinDownloadDialogType.SaveAs);
        }

        void Download(WinDownloadDialogType type)
        {
            List<FileNode> files = Selection();
            if (files.Count == 0 || _folder == null || !_folder.TrimStart('\\').Contains('\\')) return;
            var win = new WinDownloadAs(Owner, type);
            win.Show();
            win.DownloadFile(files, null);
        }

        /// <summary>
        /// Picks a file of this machine (the open-file dialog in a child window, as WinDownloadAs browses) and uploads
        /// it into the open folder of a share.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            if (_folder == null || !_folder.TrimStart('\\').Contains('\\')) return;
            string folder = _folder;
            var dialog = new SyrirenOpenFileDialog();
            dialog.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.SelectOne;
            var pick = new SyrirenChildWindow();
            pick.Width = 500;
            pick.Height = 500;
            pick.Title = Syriren.V2v.Resources.Strings.addFile;
            pick.Content = dialog;
            dialog.Close += (s, v) => pick.Close();
            pick.Closed += (s, v) =>
            {
                if (dialog.File == null) return;
                var win = new WinUploadAs(Owner, WinUploadDialogType.Upload);
                win.Show();
                win.UploadFile(new List<FileNode> { dialog.File }, folder);
            };
            pick.Show();
        }
    }
}
