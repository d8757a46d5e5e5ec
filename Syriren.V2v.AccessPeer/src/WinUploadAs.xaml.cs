/*
 * Drives a child dialog that confirms uploading, or saving under a new name, one or more FileNode
 * items into a destination folder on the owning page. UploadFile fills the labels, resolves the
 * folder and covers the dialog. It then asks the owner's share data handler for the names already
 * in that folder, and these cached names are checked, ignoring case, against the chosen name
 * whenever the text changes and when OK is pressed. OK goes through TryUpload, which may raise a
 * WinReplace prompt; a true answer hands a queue of the files to the owner's Upload before
 * closing. The same file also holds plain parameter holder classes, a small notifying view model
 * and three bool-to-brush converters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Syriren.FileSystem;
using Syriren.Log;
using Syriren.Domain.Coree;
using Syriren.Domain;
using System.Threading;
using Syriren.Controls;
using Syriren.Domain.V2v2;

namespace Syriren.V2v.AccessPeer
{
    public partial class WinUploadAs : SyrirenChildWindow
    {
        /// <summary>
        /// Used only by PathToDiskSize, for the disk size query.
        /// </summary>
        private ICoreEngine _coreEngine;
        /// <summary>
        /// The owning page supplies the V2v engine, the share data handler that lists the
        /// destination, and the Upload call that does the transfer.
        /// </summary>
        private Page _owner;
        /// <summary>
        /// Destination folder, taken from the caller's path or from the engine's default save path;
        /// trailing backslashes are trimmed only when it is passed to Upload.
        /// </summary>
        private string _saveFolder;
        private List<FileNode> _files;
        /// <summary>
        /// Makes Show one-shot: once set, later calls do nothing.
        /// </summary>
        private bool _showed;
        /// <summary>
        /// Names in the destination folder. It is null before a listing arrives or after one fails,
        /// and HasDuplicateName treats null as no clash.
        /// </summary>
        private List<string> _cacheDestFiles;

        /// <summary>
        /// Holds the name typed by the user. With several files the box is disabled and holds the
        /// first file's name, and HasDuplicateName then checks each file's own name instead.
        /// </summary>
        private string SaveName
        {
            get { return this.tbNewName.Text; }
        }

        /// <summary>
        /// Read through _owner on every access rather than stored.
        /// </summary>
        private Self V2vEngine
        {
            get { return _owner.V2vEngine; }
        }

        /// <summary>
        /// 是上传界面 还是 另存为界面
        /// </summary>
        public WinUploadDialogType Type { get; set; }

        public WinUploadAs(Page owner, WinUploadDialogType type)
        {
            InitializeComponent();
            this.Type = type;
            // Cast with as, so _coreEngine is null if the proxy returns something that is not an
            // ICoreEngine.
            _coreEngine = SyrirenProxy.Login.GetCoreEngine() as ICoreEngine;
            _owner = owner;
        }

        /// <summary>
        /// Returns the last backslash-separated segment after trailing backslashes are dropped; for
        /// example, C:\a\b\ gives b. With no backslash, LastIndexOf gives -1, so the whole string
        /// comes back.
        /// </summary>
        private string GetFileName(string path)
        {
            path = path.TrimEnd('\\');
            return path.Substring(path.LastIndexOf('\\') + 1);
        }

        /// <summary>
        /// Hides the base Show so the dialog opens at most once per instance.
        /// </summary>
        public new void Show()
        {
            if (!_showed)
            {
                _showed = true;
                base.Show();
            }
        }

        /// <summary>
        /// The list must be non-empty, which is asserted in debug builds only. A non-empty toPath
        /// both fixes the folder and makes OK fire by itself once the listing succeeds. A failed
        /// listing closes the dialog with DialogResult false.
        /// </summary>
        public void UploadFile(List<FileNode> files, string toPath)
        {
            System.Diagnostics.Debug.Assert(files != null && files.Count > 0);
            this.tbRenameTip.Visibility = Visibility.Collapsed;
            _files = files;
            // A single file can be renamed in tbNewName. For several files, the label shows the
            // first name and the count, and renaming is disabled.
            if (files.Count == 1)
            {
                this.tbFileName.Text = _files[0].Name;
                _saveFolder = GetSavePath( toPath);
                this.tbNewName.Text = _files[0].Name;
            }
            else
            {
                this.tbFileName.Text = string.Format(Syriren.V2v.Resources.Strings.winDownloadTip1, _files[0].Name, _files.Count);
                _saveFolder = GetSavePath( toPath);
                this.tbNewName.Text = _files[0].Name;
                this.tbNewName.IsEnabled = false;
            }
            // The size is summed only when no node is a directory; one directory in the list makes
            // it show as unknown.
            bool flag = true;
            
            foreach (var item in files)
            {

                if (item.IsDirectory)
                    flag = false;
            }
            if (flag)
                this.tbSize.Text = Tools.ByteSizeToString(CalcTotalSize(_files));
            else
                this.tbSize.Text = Syriren.V2v.Resources.Strings.unknown;
            // The cover stays up until the destination listing answers, so OK cannot run before
            // the name cache is filled.
            UIWait();
            RefreshDestFilesCache(succ =>
                                      {
                                          if (succ)
                                          {
                                              UIActive();
                                              if (!string.IsNullOrEmpty(toPath))
                                              {
                                                  this.btnOk_Click(null,null);
                                              }
                                          }
                                          else
                                              DialogResult = false;
                                              
                                      });
        }

        /// <summary>
        /// A null or empty toPath falls back to the default save path, which the V2v engine fills
        /// through its out parameter.
        /// </summary>
        private string GetSavePath(  string toPath)
        {
            if (!string.IsNullOrEmpty( toPath))
                return toPath;
            else
            {
                string v2vPath;
                V2vEngine.GetDefaultSavePath(out v2vPath);
              
                return v2vPath;
            }
        }
      
        /// <summary>
        /// Forces the path to end in one backslash, so a bare drive such as D: becomes D:\ and
        /// matches the drive pattern; for D:\Movies the key is D:\. The engine fills a dictionary
        /// keyed by that drive, and the indexer throws KeyNotFoundException if the key is absent.
        /// </summary>
        private KeyValuePair<ulong, ulong> PathToDiskSize(string path)
        {
            path = path.TrimEnd('\\') + @"\";
            
            string disk = null;

            var regex = new System.Text.RegularExpressions.Regex(@"([a-zA-Z][:]\\)");
            var m = regex.Match(path);
            System.Diagnostics.Debug.Assert(m.Success);
            disk = m.Groups[1].Value;

            Dictionary<string, KeyValuePair<ulong, ulong>> dic;
            _coreEngine.Tools.GetDiskSize(new string[] { disk }, out dic);

            return dic[disk];
        }

        /// <summary>
        /// Adds each node's BytesSize; an empty list gives 0.
        /// </summary>
        private ulong CalcTotalSize(List<FileNode> files)
        {
            ulong total = 0;
            foreach (var node in files)
            {
                total += node.Info.BytesSize;
            }
            return total;
        }

        /// <summary>
        /// Returns null when the path cannot be split into host, type and path; only the path
        /// part is kept.
        /// </summary>
        private string GetPathFromV2vPath(string v2vPath)
        {
            string host;
            string type;
            string path;
            if (!V2vDataProvider.GetHostTypeAndPath(v2vPath, out host, out type, out path))
                return null;
            return path;
        }

        /// <summary>
        /// 尝试上传
        /// </summary>
        private void TryUpload(WaitCallback callback)
        {
         
            // Without a clash, the callback gets true at once. With a clash, a WinReplace prompt
            // decides. In Upload mode, one file offers replace, rename or cancel, several files
            // offer replace or cancel, and Cancel closes this dialog. In SaveAs mode, Cancel only
            // passes false, which leaves this dialog open.
            if (HasDuplicateName())
            {
                WinReplace winReplace = null;
                if (Type == WinUploadDialogType.Upload)
                {
                    if (this._files.Count == 1)
                    {
                        winReplace= new WinReplace(WinReplaceButton.ReplaceRenameCancel);
                    }
                    else
                    {
                        winReplace= new WinReplace(WinReplaceButton.ReplaceCancel);
                    }
                    winReplace.OverlayBrush = null;
                    winReplace.Closed += delegate(object e, EventArgs v)
                                       {
                                           if (winReplace.Result == WinReplaceResult.Cancel)
                                           {
                                               DialogResult = false;
                                           }
                                           else if (winReplace.Result == WinReplaceResult.Replace)
                                           {
                                               callback(true);
                                           }
                                           else if (winReplace.Result == WinReplaceResult.Rename)
                                           {
                                               // False makes btnOk_Click skip the upload, so the
                                               // name can be edited in this dialog.
                                               callback(false);
                                               this.Show();
                                           }
                                       };
                }
                else if (Type == WinUploadDialogType.SaveAs)
                {
                    winReplace= new WinReplace(WinReplaceButton.ReplaceCancel);
                    winReplace.OverlayBrush = null;
                    winReplace.Closed += delegate(object e, EventArgs v)
                                       {
                                           if (winReplace.Result == WinReplaceResult.Cancel)
                                           {
                                               callback(false);
                                           }
                                           else if (winReplace.Result == WinReplaceResult.Replace)
                                           {
                                               callback(true);
                                           }
                                       };
                }
                winReplace.Show();
             
                // Marks the clash at once: the rename tip shows and, in Upload mode, OK stays
                // disabled until the name changes.
                UpdateHasDuplicateName(true);
            }
            else
            {
                callback(true);
            }
        }
      

        /// <summary>
        /// Never returns null; callers get an empty list while the cache is unset.
        /// </summary>
        private List<string> GetDestFiles()
        {
            if (_cacheDestFiles == null)
            {
                return new List<string>();
            }
            return _cacheDestFiles;
        }

        private bool HasDestFiles()
        {
            return _cacheDestFiles != null;
        }

        /// <summary>
        /// Clearing the cache first means HasDuplicateName reports no clash while the request is
        /// pending. The callback runs on both outcomes, after the cache is set and, on failure,
        /// after MsgBox.Error is called.
        /// </summary>
        private void RefreshDestFilesCache(Action<bool> callback)
        {
            _cacheDestFiles = null;

            _owner._shareDataHandler.GetFiles(_saveFolder, (fileList, succ, state) =>
            {
                if (succ)
                {
                    // Only names are kept, since the clash check compares names alone.
                    _cacheDestFiles = fileList.Select(node => node.Name).ToList();
                }
                else
                {
                    _cacheDestFiles = null;
                    MsgBox.Error(Syriren.V2v.Resources.Strings.winUploadT1);
                }
                callback(succ);
            });

            
        }

        private bool HasDuplicateName()
        {
            if (!HasDestFiles())
            {
                LogHelper.Log("HasDuplicateName: no dest files", LogType.Debug);
                return false;
            }

            var names = GetDestFiles();
           
            foreach (var file in _files)
            {               
                // One file is checked under the typed name; several files are each checked under
                // their own name. Example: if the destination holds Report.doc and a single file
                // is renamed to report.DOC, the result is true, because the match ignores case
                // under the current culture.
                var saveMame = _files.Count == 1 ? SaveName : file.Name;
                if (names.Where(name => name.Equals(saveMame, StringComparison.CurrentCultureIgnoreCase)).Any())
                {
                    return true;
                }
            }
            return false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // TryUpload's WaitCallback passes a boxed bool, and only true leads to the upload.
            TryUpload(obj =>
            {
                if ((bool)obj)
                {
                    // Files are queued in list order. The owner's Upload also gets the folder
                    // without trailing backslashes, whether exactly one file was chosen, and the
                    // typed name.
                    var files = new Queue<FileNode>();
                    foreach (var file in _files)
                    {
                        files.Enqueue(file);
                    }
                    _owner.Upload(files, _saveFolder.TrimEnd('\\'), _files.Count == 1, SaveName);
                    DialogResult = true;
                }
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        
        /// <summary>
        /// Escape acts as Cancel and Enter as OK, through the same handlers the buttons use.
        /// </summary>
        private void ChildWindow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                btnCancel_Click(null, null);
            }
            else if (e.Key == System.Windows.Input.Key.Enter)
            {
                btnOk_Click(null, null);
            }
        }

        /// <summary>
        /// The null check covers the event arriving before tbNewName is assigned. An empty name
        /// clears the warning instead of being checked.
        /// </summary>
        private void tbNewName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.tbNewName != null && !string.IsNullOrEmpty(this.tbNewName.Text))
            {
                if (HasDuplicateName())
                {
                    UpdateHasDuplicateName(true);
                }
                else
                {
                    UpdateHasDuplicateName(false);
                }
            }
            else
                UpdateHasDuplicateName(false);
        }

        /// <summary>
        /// Shows or hides the rename tip. A clash disables OK only in Upload mode; in SaveAs mode
        /// OK stays enabled, so the replace prompt can still be reached.
        /// </summary>
        public void UpdateHasDuplicateName(bool has)
        {
            if (has)
            {
                this.tbRenameTip.Visibility = Visibility.Visible;
                if (Type == WinUploadDialogType.Upload)
                    this.btnOk.IsEnabled = false;
            }                
            else
            {
                this.tbRenameTip.Visibility = Visibility.Collapsed;
                if (Type == WinUploadDialogType.Upload)
                    this.btnOk.IsEnabled = true;
            }
                
        }

        /// <summary>
        /// Shows bdCover over the dialog while the destination listing is pending; UIActive hides
        /// it again.
        /// </summary>
        private void UIWait()
        {
            this.bdCover.Visibility = Visibility.Visible;
        }

        private void UIActive()
        {
            this.bdCover.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// 界面类型
    /// </summary>
    public enum WinUploadDialogType
    {
        /// <summary>
        /// 这个是上传文件的界面
        /// </summary>
        Upload,
        /// <summary>
        /// 这个是下载的时候另存为的界面
        /// </summary>
        SaveAs,
    }

    #region InitParam
        /// <summary>
        /// Plain field holder. As in every holder class below, ret starts at 0xFFFFFFFF rather than
        /// zero, while the fields without an initializer here start at their defaults.
        /// </summary>
        public class InitParam 
        {
            public string host;
            public uint outSessIndex;
            public ushort port = 0;
            public uint sessIndex = 0;
            public uint mySyrirenIp = 0;
            public uint ret = 0xFFFFFFFF;
            public uint fromIp = 0;
        }
    #endregion

    #region StringParam
        public class StringParam 
        {
            public string value;
            public uint ret = 0xFFFFFFFF;
        }

        public class AutoSendPeersParam
        {
            public AUTO_SENDING_PEER[] value;
            public uint ret = 0xFFFFFFFF;
        }
    #endregion

        public class DefaultSavePathParam
        {
            public string value;
            public uint ret = 0xFFFFFFFF;
        }

    #region IPParam
        public class TrackerIpParam 
        {
            public uint value;
            public uint ret = 0xFFFFFFFF;
        }
    #endregion

        #region IsNotifyRecvAutoParam
            public class IsNotifyRecvAutoParam 
            {
                public bool value;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region RecvAutoPasswdParam
            public class RecvAutoPasswdParam
            {
                public string value;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region PrivatePasswdParam
            public class PrivatePasswdParam
            {
                public string value;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region EnableRecvAutoParam
            public class EnableRecvAutoParam 
            {
                public bool value;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region ShareParam
            public class ShareParam 
            {
                public string value;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region RemoveParam
            public class RemoveParam 
            {
                public string value;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region BrowserResultParam
            /// <summary>
            /// Pairs a folder with a name-to-uint dictionary. value has no initializer, so it stays
            /// null until assigned.
            /// </summary>
            public class BrowserParam 
            {
                public string folder;
                public System.Collections.Generic.Dictionary<string, uint> value;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region EnumFolderParam
            public class EnumFolderParam 
            {
                public string folder;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region EnumNetResourceParam
            public class EnumNetResourceParam 
            {
                public SYRIREN_NETRESOURCEW[] Resources;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region MapNetResourceToDiriverParam
            /// <summary>
            /// Holds a drive name, a remote resource, a comment, and a user name with password, all
            /// as string fields.
            /// </summary>
            public class MapNetResourceToDiriverParam 
            {
                public string DriveName;
                public string RemoteResourceName;
                public string Comment;
                public string UserName;
                public string Password;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        #region UnmapNetResourceParam
            public class UnmapNetResourceParam 
            {
                public string Resource;
                public bool Force;
                public uint ret = 0xFFFFFFFF;
            }
        #endregion

        public class GetOsTypeParam 
        {
            public byte osType;
            public uint ret = 0xFFFFFFFF;
        }

        public class GetServiceLogonUserParam 
        {
            public string User;
            public uint ret = 0xFFFFFFFF;
        }

            /// <summary>
            /// Carries only ret.
            /// </summary>
            public class SendFileParam 
            {
                public uint ret = 0xFFFFFFFF;
            }

            public class AcceptFileParam 
            {
                public RECV_FILE recvFile;
                public uint ret = 0xFFFFFFFF;
            }

    #region UseHttpTrackerParam
            public class UseHttpTrackerParam
            {
                public bool value;
                public uint ret = 0xFFFFFFFF;
            }
    #endregion

    #region ViewModel        
        /// <summary>
        /// Text and Note raise PropertyChanged with their own names after storing a value, so bound
        /// controls refresh; Icon raises no notification.
        /// </summary>
        public class ToolButtonData : System.ComponentModel.INotifyPropertyChanged
        {
            private string _text = string.Empty;
            private string _note = string.Empty;

            public string Icon { get; set; }

            public string Text
            {
                get { return _text; }
                set
                {
                    if (_text != null)
                    {
                        this._text = value;
                        if (this.PropertyChanged != null)
                        {
                            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Text"));
                        }
                    }
                }
            }

            public string Note
            {
                get { return _note; }
                set
                {
                    if (_note != null)
                    {
                        this._note = value;
                        if (this.PropertyChanged != null)
                        {
                            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Note"));
                        }
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;           
        }
    #endregion

    #region Converter
    /// <summary>
    /// value must be a boxed bool. False maps to RecvStatus.PBDefBorderBrush, and true maps to a
    /// red brush created on each call.
    /// </summary>
    public class HasErrorToBorderBrushConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result;

            if (!(bool)value)
            {
                result = RecvStatus.PBDefBorderBrush;
            }
            else
            {
                result = new SolidColorBrush(System.Windows.Media.Colors.Red);
            }

            return result;
        }

        /// <summary>
        /// Throws, so bindings that use this converter can only flow from source to target.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

    public class HasErrorToForegroundConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? new SolidColorBrush(System.Windows.Media.Colors.Red) : DefPBFBrush;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared brush, opaque with RGB 2, 125, 184, returned whenever the flag is false.
        /// </summary>
        static SolidColorBrush DefPBFBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 2, 125, 184));
    }
    /// <summary>
    /// Same mapping as HasErrorToForegroundConverter, except that the no-error brush is purple.
    /// </summary>
    public class HasErrorToForegroundConverter2 : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? new SolidColorBrush(System.Windows.Media.Colors.Red) : DefPBFBrush;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        static SolidColorBrush DefPBFBrush = new SolidColorBrush(System.Windows.Media.Colors.Purple);
    }
    #endregion
}
