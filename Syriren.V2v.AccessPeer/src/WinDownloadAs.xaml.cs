/*
 * Dialog that picks a destination folder and name for downloading one or more peer file nodes,
 * then passes each node to the owner page's HandleDownload. DownloadFile must run first: it fills
 * _files, _saveFolder and _currentDiskSize, and when a path is given it goes straight to the OK
 * path. TryDownload works out the bytes needed, locally for plain files or through an async peer
 * query when directories are present. TryDownload2 then checks free space and name clashes.
 * HasDuplicateName reads the target folder listing once and caches it in _cacheDestFiles until the
 * folder changes. Each step reports through a WaitCallback whose bool decides whether downloads
 * start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syriren.Controls;
using Syriren.Domain.Coree;
using Syriren.Domain.V2v2;
using Syriren.FileSystem;
using Syriren.Log;
using Syriren.Net;

namespace Syriren.V2v.AccessPeer
{
    public partial class WinDownloadAs : SyrirenChildWindow
    {
        /// <summary>
        /// Type chooses which replace options are offered and whether a name clash disables OK. The
        /// core engine comes from the login proxy through an as-cast, which gives null if the
        /// object does not implement ICoreEngine.
        /// </summary>
        public WinDownloadAs(Page owner, WinDownloadDialogType type)
        {
            InitializeComponent();
            Type = type;
            _coreEngine = SyrirenProxy.Login.GetCoreEngine() as ICoreEngine;
            _owner = owner;
        }

        /// <summary>
        /// Read live from the text box. It is used as the target name only when exactly one file is
        /// downloaded.
        /// </summary>
        string SaveName { get { return tbNewName.Text; } }

        Syriren.Domain.V2v2.Self V2vEngine { get { return _owner.V2vEngine; } }

        /// <summary>
        /// Returns the last backslash segment after trimming trailing backslashes. For example,
        /// "\\id1\c\dir\" becomes "\\id1\c\dir", and the text after the last backslash is "dir".
        /// With no backslash, -1 + 1 gives 0, so the whole string is returned.
        /// </summary>
        private string GetFileName(string path)
        {
            path = path.TrimEnd('\\');
            return path.Substring(path.LastIndexOf('\\') + 1);
        }

        public WinDownloadDialogType Type { get; set; }

        ICoreEngine _coreEngine;
        Page _owner;
        /// <summary>
        /// Destination folder, set by DownloadFile and by the browse dialog; GetDestFiles lists
        /// this folder.
        /// </summary>
        string _saveFolder;
        List<FileNode> _files;
        /// <summary>
        /// Key is the drive's total bytes and Value its free bytes, for the drive holding
        /// _saveFolder; TryDownload2 compares against Value.
        /// </summary>
        KeyValuePair<UInt64, UInt64> _currentDiskSize;
        /// <summary>
        /// Makes the Show override call base.Show at most once, although several error and rename
        /// paths call Show.
        /// </summary>
        bool _showed;
        /// <summary>
        /// Names found in _saveFolder; null means the folder has not been listed yet or must be
        /// listed again.
        /// </summary>
        List<string> _cacheDestFiles;

        /// <summary>
        /// Because this uses new rather than override, only calls made through a WinDownloadAs
        /// reference reach this guard.
        /// </summary>
        public new void Show()
        {
            if(!_showed)
            {
                _showed = true;
                base.Show();
            }
        }

        /// <summary>
        /// The assert checks for a non-empty list only in debug builds. The two branches below
        /// differ in the caption text and in whether the name can be edited.
        /// </summary>
        public void DownloadFile(List<FileNode> files,string toPath)
        {
            Debug.Assert(files!=null && files.Count>0);

            // 提示文字初始化
            tbRenameTip.Visibility = Visibility.Collapsed;

            _files = files;

            // 获取磁盘大小信息
            if (files.Count == 1)
            {
                tbFileName.Text = _files[0].Name;
                _saveFolder = GetSavePath(toPath);
                _currentDiskSize = PathToDiskSize(_saveFolder);
                tbTotalSize.Text = Tools.ByteSizeToString(_currentDiskSize.Key);
                tbFreeSize.Text = Tools.ByteSizeToString(_currentDiskSize.Value);
                tbSavePath.Text = _saveFolder;
                tbNewName.Text = _files[0].Name;
            }
            else
            {
                // The caption shows the first node's name and the item count.
                tbFileName.Text = string.Format(Syriren.V2v.Resources.Strings.winDownloadTip1, _files[0].Name, _files.Count);
                _saveFolder = GetSavePath(toPath);
                _currentDiskSize = PathToDiskSize(_saveFolder);
                tbTotalSize.Text = Tools.ByteSizeToString(_currentDiskSize.Key);
                tbFreeSize.Text = Tools.ByteSizeToString(_currentDiskSize.Value);
                tbSavePath.Text = _saveFolder;
                tbNewName.Text = _files[0].Name;
                // With several files each keeps its own name, taken in btnOk_Click from its path,
                // so the single-name box is locked.
                tbNewName.IsEnabled = false;
            }

            // 总文件大小计算 directory不计算大小
            bool knownSize=true;
            // Any directory makes the total unknown locally. TryDownload then asks the peer for
            // the size instead.
            foreach (var item in files)
            {
                if (item.IsDirectory)
                    knownSize = false;
            }
            if (knownSize)
                tbSize.Text = Tools.ByteSizeToString(CalcTotalSize(_files));
            else
                tbSize.Text = Syriren.V2v.Resources.Strings.unknown;

            // 如果指定了路径就直接下载
            if (!string.IsNullOrEmpty(toPath))
            {
                //目录下文件重名检查、磁盘剩余空间、访问节点仍然在线检查
                btnOk_Click(null, null);
            }
        }

        /// <summary>
        /// A non-empty toPath wins; otherwise the engine's default save folder is used.
        /// </summary>
        private string GetSavePath(string toPath)
        {
            if (!string.IsNullOrEmpty(toPath))
                return toPath;

            string defaultSavePath;
            V2vEngine.GetDefaultSavePath(out defaultSavePath);
            return defaultSavePath;
        }

        KeyValuePair<UInt64, UInt64> PathToDiskSize(string path)
        {
            // Appending one backslash turns a bare "D:" into "D:\". The regex then takes the first
            // drive root in the path, so "D:\dl" gives "D:\dl\" and matches "D:\". The sizes for
            // that drive are read from the result dictionary under the same key.
            path = path.TrimEnd('\\') + "\\";
            string diskDriver = null;
            Regex regex = new Regex(@"([a-zA-Z][:]\\)");
            var m = regex.Match(path);
            Debug.Assert(m.Success);
            diskDriver = m.Groups[1].Value;
            Dictionary<string, KeyValuePair<UInt64, UInt64>> retVal;
            _coreEngine.Tools.GetDiskSize(new String[] { diskDriver }, out retVal);
            return retVal[diskDriver];
        }

        /// <summary>
        /// Opens a single-folder picker in a child window. On close with a selection, it switches
        /// the folder, clears the listing cache, covers the UI and checks names again. If the
        /// listing fails, it shows an error and reopens the picker.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Syriren.Controls.SyrirenOpenFileDialog();
            dialog.OnlyShowFolder = true;
            dialog.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.SelectOne;
            var win = new Syriren.Controls.SyrirenChildWindow();
            win.Width = 500;
            win.Height = 500;
            win.OverlayBrush = null;
            win.FontSize = 13.333d;
            win.Title = Syriren.V2v.Resources.Strings.selectFolder;
            win.Content = dialog;
            win.Closed += (v, s) =>
            {
                if (dialog.File != null)
                {
                    _saveFolder = dialog.File.Info.Path;
                    tbSavePath.Text = _saveFolder;
                    ResetDestFilesCache();
                    UIWait();
                    HasDuplicateName(
                        (ret) =>
                        {
                            UIActive();
                            if (!ret.HasValue)
                            {
                                MsgBox.Error(Syriren.V2v.Resources.Strings.winDownloadT1);
                                UpdateHasDuplicateName(false);
                                btnBrowse_Click(sender, e);
                            }
                            else
                                if (ret.Value)
                                    UpdateHasDuplicateName(true);
                                else
                                    UpdateHasDuplicateName(false);
                        }
                        );
                }
                // Runs on every close, even when nothing was picked, so the drive figures are
                // re-read for the current folder.
                _currentDiskSize = PathToDiskSize(_saveFolder);
                tbTotalSize.Text = Tools.ByteSizeToString(_currentDiskSize.Key);
                tbFreeSize.Text = Tools.ByteSizeToString(_currentDiskSize.Value);
            };

            // The picker's own Close event closes the host window, which fires the Closed handler
            // above.
            dialog.Close += (v, s) =>
            {
                win.Close();
            };

            win.Show();
        }

        /// <summary>
        /// Sums BytesSize over the nodes. Callers use it only when no directory is in the list.
        /// </summary>
        private UInt64 CalcTotalSize(List<FileNode> files)
        {
            UInt64 retVal = 0;
            foreach (var item in files)
            {
                retVal += item.Info.BytesSize;
            }
            return retVal;
        }

        /// <summary>
        /// Splits a peer path into host, virtual folder and path through V2vDataProvider. It
        /// returns only the path part, or null when the split fails.
        /// </summary>
        private string GetPathFromV2vPath(string v2vPath)
        {
            // eg. \\id1\c\虚位以待.mkv
            string host;
            string vfolder;
            string path;

            if (!V2vDataProvider.GetHostTypeAndPath(v2vPath, out host, out vfolder, out path))
                return null;

            return path;
        }


        // 尝试下载
        // 1 目录下文件重名检查 
        // 2 获取文件名和空间大小
        // 3 磁盘剩余空间检查（包含了已存在文件的大小）
        private void TryDownload(WaitCallback callback)
        {
            string account, vfolder, path;
            if ( _files.Where((node) => node.IsDirectory).Count() == 0)
            {
                UInt64 needSize = CalcTotalSize(_files);
                TryDownload2(needSize,callback);
                return;
            }

            // 取第一个目录的Account 和 ip
            var idStr = _files[0].Info.Path;
            if(!V2vDataProvider.GetHostTypeAndPath(idStr,out account,out vfolder,out path))
            {
                callback(false);
                return;
            }

            // The peer's IP is looked up by account in the current user's member list.
            string ip = User.Current.Members.GetMember(account,Collections.IndexType.Account).IP;

            // Each node's path has its host part removed before it is sent.
            var paths = _files.Select((node)=>GetPathFromV2vPath(node.Info.Path)).ToArray();
            var getfileArg = new PeerGetFileSizeArg(IPAddress.fromString(ip),paths);
            getfileArg.Completed+=(e,v)=>{
                // The completion is posted to the dispatcher so the handler runs on the window's
                // thread, where it updates controls and shows message boxes.
                Dispatcher.BeginInvoke(
                    new Action(
                        ()=>{
                            var error = getfileArg.Error;
                            Tools.NotifyFail(error);
                            if(error==0)
                            {
                                UInt64 needSize = getfileArg.ResultSize;
                                TryDownload2(needSize,callback);
                            }
                            else
                            {
                                // On failure the window is re-enabled and the loading box closed
                                // here, because TryDownload2 is not reached.
                                IsEnabled=true; // 启用操作
                                MsgBox.Close("PeerGetFileSizeAsync");
                                if(error==0xFE000004) // 访问地址簿中对应目录不存在
                                {
                                    // 提示获取目录大小失败，无法确定磁盘剩余空间是否足够 当前添加的目录可能已经被访问节点删除
                                    MsgBox.Error(Syriren.V2v.Resources.Strings.checkSizeVerF);
                                    callback(false);

                                }
                                else
                                {
                                    // 提示获取目录大小失败，无法确定磁盘剩余空间是否足够 且（H2） 对方的计算机不存在
                                    MsgBox.Error(string.Format(Syriren.V2v.Resources.Strings.getPeerFileSizeF,HistoryInfo.StateToText(error)));
                                    callback(false);
                                }
                            }
                        }
                    )
                );
            };
            IsEnabled=false; // 禁止操作
            MsgBox.Show(Syriren.V2v.Resources.Strings.checkingFreeSpace,LogType.Loading,0,"PeerGetFileSizeAsync",null);
            // 2,400,000 ms is 40 minutes, allowing for sizing large directory trees on the peer.
            getfileArg.MillisecondsTimeout = 2400000;
            V2vEngine.PeerGetFileSizeAsync(getfileArg);
        }

        // 判断磁盘剩余空间检查
        private void TryDownload2(UInt64 needSize, WaitCallback callback)
        {
            // 需要空间比空余 -> false 
            // 文件重名检查

            IsEnabled=true; // 启用操作
            MsgBox.Close("PeerGetFileSizeAsync");
            if(needSize > _currentDiskSize.Value)
            {
                // On the direct-download path the window may not be visible yet, so it is shown
                // before the error.
                Show();
                MsgBox.Error(Syriren.V2v.Resources.Strings.freeSpaceNE);
                callback(false);
                return;
            }

            HasDuplicateName(
                (ret)=>{
                    if (!ret.HasValue)
                    {
                        Show();
                        MsgBox.Error(Syriren.V2v.Resources.Strings.winDownloadT1);
                        UpdateHasDuplicateName(false);
                        callback(false);
                        return;
                    }
                    else
                        if (ret.Value == true)
                        {
                            // 存在重名
                            WinReplace win = null;
                            // Download mode offers Replace, Rename or Cancel. Cancel closes the
                            // whole dialog without calling the callback. Rename reports false and
                            // shows the window so the user can edit the name.
                            if (Type == WinDownloadDialogType.Download)
                            {
                                win = new WinReplace(WinReplaceButton.ReplaceRenameCancel);
                                win.OverlayBrush = null;
                                win.Closed+=(e,v)=>{
                                    if (win.Result == WinReplaceResult.Cancel)
                                    {
                                        DialogResult = false;
                                        return;
                                    }
                                    else
                                        if (win.Result == WinReplaceResult.Replace)
                                        {
                                            callback(true);
                                            return;
                                        }
                                        else
                                            if (win.Result == WinReplaceResult.Rename)
                                            {
                                                callback(false);
                                                Show();
                                                return;
                                            }
                                };
                            }
                            else if (Type == WinDownloadDialogType.SaveAs)
                            {
                                win = new WinReplace(WinReplaceButton.ReplaceCancel);
                                win.OverlayBrush = null;
                                win.Closed+=(e,v)=>{
                                    if (win.Result == WinReplaceResult.Cancel)
                                    {
                                        callback(false);
                                    }
                                    else
                                        if (win.Result == WinReplaceResult.Replace)
                                        {
                                            callback(true);
                                        }
                                };
                            }
                            // The replace dialog is not awaited, so the clash tip is set straight
                            // away, before the user chooses.
                            win.Show();
                            UpdateHasDuplicateName(true);

                        }
                        else
                        {
                            callback(true);
                            return;
                        }

                }
            );
        }

        /// <summary>
        /// Lists _saveFolder through the core tools and caches the file names, which are the keys
        /// of arg.Files. On an error code or a null Files, the cache is cleared and the callback
        /// gets false and a null list. A cached listing is returned to the callback at once,
        /// without listing again.
        /// </summary>
        private void GetDestFiles(Action<bool, List<string>> cb)
        {
            List<string> fileList = null;
            if (_cacheDestFiles == null)
            {
                var arg = new EnumFileArgs();
                // Trimming first means "D:\dl\" and "D:\dl" both become "D:\dl\*".
                arg.Match = _saveFolder.TrimEnd('\\') + "\\*";
                arg.Completed += (e, v) =>
                {
                    UInt32 error = arg.Error;
                    if (error == 0 && arg.Files != null)
                    {
                        _cacheDestFiles = new List<string>();
                        foreach (var item in arg.Files.Keys)
                        {
                            _cacheDestFiles.Add(item);
                        }
                        fileList = _cacheDestFiles;
                        cb(true, fileList);
                    }
                    else
                    {
                        ResetDestFilesCache();
                        cb(false, fileList);
                    }
                };

                _coreEngine.Tools.EnumFileSystem(arg);
            }
            else
            {
                fileList = _cacheDestFiles;
                cb(true, fileList);
            }

        }

        private void ResetDestFilesCache()
        {
            _cacheDestFiles = null;
        }

        /// <summary>
        /// 检查给定的目标路径是否有和当前_files中重名的文件项
        /// </summary>
        private void HasDuplicateName(Action<bool?> cb)
        {
            // Gives null when the listing failed, true on the first match and false otherwise.
            // Names are compared ignoring case under the current culture. A single file is checked
            // by the typed SaveName rather than the node name, so typing "Movie.MKV" matches an
            // existing "movie.mkv".
            GetDestFiles(
                (succ, files) =>
                {
                    if (!succ)
                    {
                        cb(null);
                    }
                    else
                    {
                        foreach (var item in _files)
                        {
                            var saveMame = _files.Count == 1 ? SaveName : item.Name;

                            if (files.Where(
                                (name) =>
                                {
                                    return name.Equals(saveMame, StringComparison.CurrentCultureIgnoreCase);
                                }
                                ).Any()
                                )
                            {
                                cb(true);
                                return;
                            }
                        }
                        cb(false);
                    }
                }
             );
        }

        /// <summary>
        /// Reached from the OK button, from DownloadFile and from Enter. Only a true result starts
        /// downloads, and DialogResult = true then closes the window.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            TryDownload(
                (obj) =>
                {
                    if ((bool)obj)
                    {
                        // 下载之
                        if (_files.Count == 1)
                        {
                            // For example, folder "D:\dl\" with name "a.mkv" gives "D:\dl\a.mkv".
                            _owner.HandleDownload(_files[0], _saveFolder.TrimEnd('\\') + "\\" + SaveName);
                        }
                        else
                        {
                            foreach (var item in _files)
                            {
                                // Each node keeps the last segment of its own path, not its Name,
                                // as the target file name.
                                _owner.HandleDownload(item, _saveFolder.TrimEnd('\\') + "\\" + GetFileName(item.Info.Path));
                            }
                        }
                        DialogResult = true;
                    }
                }
            );
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Escape acts as Cancel and Enter as OK.
        /// </summary>
        private void ChildWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btnCancel_Click(null, null);
            }
            else
                if (e.Key == Key.Enter)
                {
                    btnOk_Click(null, null);
                }

        }

        /// <summary>
        /// The null check guards against the event firing before the named field is assigned. An
        /// empty name clears the tip. Each edit is checked against the cached listing, so the
        /// folder is listed only on the first check.
        /// </summary>
        private void tbNewName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbNewName != null && !string.IsNullOrEmpty(tbNewName.Text))
            {
                HasDuplicateName(
                    (ret) =>
                    {
                        if (!ret.HasValue)
                        {
                            MsgBox.Error(Syriren.V2v.Resources.Strings.winDownloadT1);
                            UpdateHasDuplicateName(false);
                        }
                        else
                            if (ret.Value == true)
                            {
                                UpdateHasDuplicateName(true);
                            }
                            else
                            {
                                UpdateHasDuplicateName(false);
                            }
                    }
                );
            }
            else
            {
                UpdateHasDuplicateName(false);
            }
        }

        /// <summary>
        /// Only Download mode toggles OK. In save-as mode OK stays enabled, and a clash is handled
        /// later through the replace dialog.
        /// </summary>
        public void UpdateHasDuplicateName(bool has)
        {
            if (has)
            {
                tbRenameTip.Visibility = Visibility.Visible;
                if (Type == WinDownloadDialogType.Download) btnOk.IsEnabled = false;
            }
            else
            {
                tbRenameTip.Visibility = Visibility.Collapsed;
                if (Type == WinDownloadDialogType.Download) btnOk.IsEnabled = true;
            }
        }

        #region 界面相关代码
        // UI 等待
        void UIWait()
        {
            // The cover blocks input while the browse-triggered name check runs; UIActive removes
            // it.
            bdCover.Visibility = Visibility.Visible;
        }

        // UI 激活
        void UIActive()
        {
            bdCover.Visibility = Visibility.Collapsed;
        }

        #endregion


    }
}
