/*
 * A user control that lists network resources as the root of a file tree and lets the user map a
 * selected resource to a drive letter or disconnect it. It also remembers one account per host in
 * isolated storage. Init first asks the core engine for the service logon user. If that user is
 * LocalSystem, the content panel is swapped for the link panel and nothing else is built.
 * Otherwise Init builds the tree with this control as its data provider, loads the saved accounts
 * and raises Ready. The map, connect and disconnect paths rely on that setup, because the tree and
 * resource2UserPass stay null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using Syriren.Domain.V2v2;
using Syriren.Domain.Coree;
using Syriren.FileSystem;
using Syriren.Controls;
using AppSettingType = Syriren.V2v.SelfControl.AppSettingType;
using Syriren.Log;
using Syriren.V2v.Resources;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

namespace Syriren.V2v.FileTask
{
    /// <summary>
    /// Account pair kept per host in resource2UserPass; when persisted by SaveUserPass, the
    /// Password is replaced with an empty string.
    /// </summary>
    public class UserPass
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public partial class MapDriveSetting : UserControl, IFileSystemDataProvider
    {
        #region DynamicData

        #region Data
        public delegate void VoidEventHandler();
        /// <summary>
        /// Raised after the tree has been refreshed, either after a successful unmap or when the
        /// connect window reports a change.
        /// </summary>
        public event VoidEventHandler SettingChanged;
        #endregion

        #region Action
        /// <summary>
        /// Resolved through the proxy on every access rather than cached in a field.
        /// </summary>
        Self V2vEngine
        {
            get
            {
                return SyrirenProxy.V2v.Engine;
            }
        }
        #endregion

        #region UI
        public enum CheckAccountStep
        {
            Start = 0,
            GetOsVersion = 1,
            GetServiceLogonUser = 2,
            Check = 3,
        }
        #endregion //UI


        #endregion //DynamicData


        #region FileSystem

        /// <summary>
        /// Obtained from the login proxy; used to read the service logon user and to restart the
        /// service from PopAccountWin.
        /// </summary>
        private Syriren.Domain.Coree.ICoreEngine _coreEngine;

        /// <summary>
        /// Serves child folder listings through GetFiles, while GetRoot builds the root list from
        /// V2vEngine.
        /// </summary>
        FileSystem.DataProvider _dataHandler;
        /// <summary>
        /// Set only when the account check passes, so Init does its work once; after a LocalSystem
        /// result it stays false and a later Init checks again.
        /// </summary>
        bool _inited = false;


        public MapDriveSetting()
        {
            InitializeComponent();
            // Returns before any proxy or engine lookup so the control can render in the design
            // tool.
            if (DesignerProperties.IsInDesignTool) return;

            UpdateContent(true);

            // Both buttons stay disabled until SelectionChanged sees a folder or drive node.
            bMapDrive.IsEnabled = false;
            bDisconnect.IsEnabled = false;

            // Ready is raised by checkUserAccount only when the account check passes, and this
            // handler then enables the control.
            this.Ready += MapDriveSetting_Ready;

            _coreEngine = SyrirenProxy.Login.GetCoreEngine() as Syriren.Domain.Coree.ICoreEngine;
            _dataHandler = new FileSystem.DataProvider(_coreEngine);
        }

        public new event EventHandler Close;
        public event EventHandler Ready;

        #endregion


        #region FileSystem User Interface logic

        /// <summary>
        /// Keyed by the "\\host" string from getHostName; null until the Init callback runs.
        /// </summary>
        Dictionary<string, UserPass> resource2UserPass = null;
        ISyrirenFileTree fileSystem;

        public void Init()
        {
            if (!_inited)
            {
                // checkUserAccount invokes this callback synchronously, and only for a
                // non-LocalSystem logon user, so the tree is created at most once.
                checkUserAccount(() =>
                {
                    fileSystem = new SyrirenFileTree(Strings.netResource, this);
                    fileSystem.FolderOpenFailed += fileSystem_FolderOpenFailed;
                    fileSystem.SelectionChanged += SelectionChanged;
                    bFileSystem.Child = fileSystem as UIElement;

                    IsolatedStorageSettings localSettings = IsolatedStorageSettings.SiteSettings;

                    // A missing entry or a value of another type leaves the dictionary null, so
                    // the next line starts an empty one.
                    if (localSettings.Contains(AppSettingType.resource2UserPass))
                        resource2UserPass = localSettings[AppSettingType.resource2UserPass] as Dictionary<string, UserPass>;
                    if (resource2UserPass == null)
                        resource2UserPass = new Dictionary<string, UserPass>();
                });
            }
        }

        /// <summary>
        /// Offers to map a directory that could not be opened, passing any drive letter already
        /// present in its display name.
        /// </summary>
        void fileSystem_FolderOpenFailed(object sender, GetDataErrorEventArgs e)
        {
            if (e.File.IsDirectory)
            {
                MessageBoxResult result = MessageBox.Show(string.Format(Strings.mapDriveF5, e.File.Name), Strings.warn, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    string path = e.File.Info.Path.TrimEnd('\\');
                    mapNetResourceToDrive(path, GetDriveLetter(e.File.Name));
                }
            }
        }

        private void MapDriveSetting_Ready(object sender, System.EventArgs e)
        {
            this.IsEnabled = true;
        }

        public void GetFiles(string folder, GetFilesCallback callback)
        {
            _dataHandler.GetFiles(folder, callback);
        }

        /// <summary>
        /// Builds the tree root from the engine's network resource list and calls the callback
        /// once, synchronously, in both branches; on failure it passes an empty list with false.
        /// </summary>
        public void GetRoot(GetFilesCallback callback)
        {
            List<FileNode> files = new List<FileNode>();

            SYRIREN_NETRESOURCEW[] resource;
            uint ret = V2vEngine.EnumNetResource(out resource);

            if (ret == (uint)CallStatus.Success)
            {
                if (resource != null)
                {
                    for (int i = 0; i < resource.Length; i++)
                    {
                        uint flag = FileFlag.DIRECTORY;
                        // A resource with a local name is marked as a drive as well as a
                        // directory.
                        if (resource[i].localName != string.Empty)
                        {
                            flag |= FileFlag.DRIVE;
                            flag |= 262144u;
                        }

                        string remote, localName, host, name;

                        // Example: remoteName "\\srv\docs\" with localName "z:" gives remote
                        // "\\srv\docs", host "srv", and name diskOfName with %1 = "docs" and %2 =
                        // "srv", followed by " (Z:)".
                        remote = resource[i].remoteName.TrimEnd('\\');
                        localName = resource[i].localName;
                        host = remote.TrimStart('\\');
                        host = host.Split('\\')[0];
                        name = Strings.diskOfName.Replace("%1", remote.Substring(remote.LastIndexOf('\\') + 1)).Replace("%2", host);

                        if (localName != string.Empty) name += " (" + localName.ToUpper() + ")";

                        // The node keeps the untrimmed remoteName as its path, while the display
                        // name uses the trimmed form.
                        files.Add(new FileNode(name, resource[i].remoteName, flag, FileNodeType.FileNodePeer));
                    }
                }
                files.Sort();

                callback(files, true, null);
            }
            else
            {
                callback(files, false, null);
            }
        }


        #endregion




        /// <summary>
        /// Shows the account prompt; cancel turns false only on OK, so closing the window any other
        /// way does not restart anything.
        /// </summary>
        void PopAccountWin()
        {
            PromptUserPasswd prompt = new PromptUserPasswd();
            SyrirenChildWindow win = new SyrirenChildWindow();
            win.Title = Strings.changeCoreUser;
            win.Content = prompt;
            win.OverlayBrush = null;
            win.FontSize = 13.333;

            bool cancel = true;

            win.Closed += (e, m) =>
            {
                if (!cancel)
                {
                    MsgBox.Show(Strings.restartingSyriren, LogType.Output, 30000, "RestartService");
                    // The restart runs on a pool thread so the UI thread is not blocked; a
                    // non-zero result is marshalled back through the Dispatcher because NotifyFail
                    // touches the UI.
                    ThreadPool.QueueUserWorkItem((o) =>
                    {
                        uint ret = this._coreEngine.Tools.Restart();

                        if (ret != 0) this.Dispatcher.BeginInvoke(delegate
                        {
                            Tools.NotifyFail(ret);
                        });
                    });  
                }
            };

            prompt.OnCancel += (e, m) =>
            {
                win.Close();
            };

            prompt.OnOk += (e, m) =>
            {
                cancel = false;
                win.Close();
            };

            win.Show();
        }

        /// <summary>
        /// Reads the OS type into osType and the service logon user; Debug.Assert checks the return
        /// codes only in debug builds, so release builds continue whatever the result.
        /// </summary>
        private void checkUserAccount(Action callback)
        {
            uint ret = V2vEngine.GetOsType(out osType);
            Debug.Assert(ret == (uint)CallStatus.Success);

            string User;
            ret = _coreEngine.Option.GetLogonUser(out User);
            Debug.Assert(ret == (uint)CallStatus.Success);
           
            // A LocalSystem logon user shows the link panel instead of the tree, and neither the
            // callback nor Ready runs.
            if (IsLocalSystem(User))
            {
                UpdateContent(false);
            }
            else{
                UpdateContent(true);
                _inited = true;
                if (callback != null) callback();
                if (Ready != null) Ready(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Makes exactly one of the two panels visible: gdContent for true, gdLink for false.
        /// </summary>
        private void UpdateContent(bool showContent)
        {
            if (showContent)
            {
                gdContent.Visibility = System.Windows.Visibility.Visible;
                gdLink.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                gdContent.Visibility = System.Windows.Visibility.Collapsed;
                gdLink.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Case-insensitive: "LocalSystem" matches, and so does any name ending in a backslash
        /// followed by localsystem, e.g. "NT AUTHORITY\LocalSystem"; "localsystemx" does not.
        /// </summary>
        private bool IsLocalSystem(string User)
        {
            string lowerUser = User.ToLower();
            if (lowerUser == "localsystem") return true;
            else
            {
                Match m;
                string pattern = "\\\\localsystem$";
                m = Regex.Match(lowerUser, pattern);
                if (m.Success) return true;
                else
                {
                    return false;
                }
            }
        }

        byte osType = 0;

        /// <summary>
        /// Clears the drive label because the refreshed tree starts with no selection.
        /// </summary>
        void FileViewRefresh()
        {
            tbDriveName.Text = string.Empty;

            fileSystem.RefreshPath(null, false);
        }


        /// <summary>
        /// Folder and drive nodes enable both buttons and show their drive letter or the unmapped
        /// text. Nodes that are not directories keep Disconnect enabled but disable Map. With no
        /// selection or a file node, both buttons are disabled.
        /// </summary>
        private void SelectionChanged(object sender, Syriren.Controls.FileTree.SelectionChangedEventArgs e)
        {
            FileNode newSelected = e.NewValue;
            string path;

            if (newSelected == null || newSelected.Info.Type == FileNodeType.FileNodeFile)
            {
                bDisconnect.IsEnabled = false;
                bMapDrive.IsEnabled = false;
                tbDriveName.Text = string.Empty;
            }
            else
            {
                bMapDrive.IsEnabled = true;
                bDisconnect.IsEnabled = true;
                path = newSelected.Info.Path.TrimEnd('\\');
                string letter = GetDriveLetter(newSelected.Name);

                tbDriveName.Text = letter == string.Empty ? Strings.unmapped : letter;

                if (!newSelected.IsDirectory)
                    bMapDrive.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns the character before the first colon, e.g. "docs on srv (Z:)" gives "Z"; names
        /// without a colon give an empty string.
        /// </summary>
        private string GetDriveLetter(string name)
        {
            int i;
            if ((i = name.IndexOf(':')) != -1)
            {
                return name.Substring(i - 1, 1);
            }
            return string.Empty;
        }

        private void bMapDrive_Click(object sender, RoutedEventArgs e)
        {
            // With no selection the folder stays empty, which makes mapNetResourceToDrive open a
            // blank connect window.
            string folder = string.Empty;
            if (fileSystem.SelectedFile != null)
            {
                folder = fileSystem.SelectedFile.Info.Path.TrimEnd('\\');
            }

            mapNetResourceToDrive(folder);
        }

        string getRootResourceName(string path)
        {
            string pattern = "\\\\\\\\[^\\\\]+\\\\[^\\\\]+";
            Match m;
            m = Regex.Match(path, pattern);
            if (m.Success)
            {
                return m.Value;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the first "\\host" prefix with its leading backslashes, e.g. "\\srv\docs\sub"
        /// gives "\\srv", which is the key form used in resource2UserPass.
        /// </summary>
        public static string getHostName(string path)
        {
            string pattern = "\\\\\\\\[^\\\\]+";
            Match m;
            m = Regex.Match(path, pattern);
            if (m.Success)
            {
                return m.Value;
            }
            else
            {
                return string.Empty;
            }
        }

        public void mapNetResourceToDrive(string folder)
        {
            mapNetResourceToDrive(folder, string.Empty);
        }

        /// <summary>
        /// An empty folder opens the blank connect dialog. A folder without a "\\host" part returns
        /// silently. Otherwise the dialog is prefilled with any account stored for that host.
        /// </summary>
        public void mapNetResourceToDrive(string folder, string localName)
        {
            if (folder == string.Empty)
                connectResource();
            else
            {
                string resource = getHostName(folder);
                if (resource == string.Empty) return;

                if (resource2UserPass.Keys.Contains(resource))
                {
                    UserPass account = resource2UserPass[resource];
                    connectResource(folder, localName, account.Username, account.Password);
                }
                else
                {
                    connectResource(folder, localName);
                }
            }
        }

        /// <summary>
        /// Unmaps by drive name when the node name has a colon, e.g. "docs (Z:)" gives "Z:", and
        /// otherwise by the trimmed UNC path.
        /// </summary>
        private void bDisconnect_Click(object sender, RoutedEventArgs e)
        {
            FileNode selected = fileSystem.SelectedFile;

            if (selected != null)
            {
                string path = fileSystem.SelectedFile.Info.Path.TrimEnd('\\');

                string name = string.Empty;
                int i;
                if ((i = selected.Name.IndexOf(':')) != -1)
                {
                    name = selected.Name.Substring(i - 1, 2);
                }

                string letterOrPath;
                if (name == string.Empty) letterOrPath = path;
                else letterOrPath = name;

                // The first attempt does not force the unmap; only the open-files error leads to a
                // confirmation and a forced retry, and any other failure shows the error at once.
                uint ret = V2vEngine.UnmapNetResource(letterOrPath, false);
                if (ret == (uint)CallStatus.Success)
                {
                    FileViewRefresh();
                    if (SettingChanged != null) SettingChanged();
                }
                else
                {
                    if (ret == CONSTS.ERROR_OPEN_FILES /* Files or directories have opened on the resource. */)
                    {
                        if (MessageBox.Show(Strings.mapDriveF6, Strings.warn, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            if ((ret = V2vEngine.UnmapNetResource(letterOrPath, true)) == (uint)CallStatus.Success)
                            {
                                FileViewRefresh();
                                if (SettingChanged != null) SettingChanged();
                            }
                            else
                            {
                                MsgBox.Error(Strings.mapDriveF4);
                            }
                        }
                    }
                    else
                    {
                        MsgBox.Error(Strings.mapDriveF4);
                    }
                }

            }
        }

        private void bConnectResource_Click(object sender, RoutedEventArgs e)
        {
            connectResource();
        }

        private void connectResource()
        {
            connectResource(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        private void connectResource(string resourceName)
        {
            connectResource(resourceName, string.Empty, string.Empty, string.Empty);
        }

        private void connectResource(string resourceName, string localName)
        {
            connectResource(resourceName, localName, string.Empty, string.Empty);
        }

        /// <summary>
        /// With a non-empty resourceName the dialog opens in prefilled mode with all four fields
        /// set; otherwise it opens blank.
        /// </summary>
        private void connectResource(string resourceName, string localName, string UserName, string Password)
        {
            WinConnectResource win = new WinConnectResource((resourceName != string.Empty) ? true : false);

            if (resourceName != string.Empty)
            {
                win.ResourceName = resourceName;
                win.LocalName = localName;
                win.UserName = UserName;
                win.Password = Password;
            }

            win.SettingChanged += () =>
            {
                FileViewRefresh();
                if (SettingChanged != null) SettingChanged();

            };

            // Stores the account under the host of the connected resource, replacing any earlier
            // one, and persists the whole map.
            win.ResourceConnected += (senderConn, eConn) =>
            {
                string hostName = getHostName(eConn.resourceName);

                if (!resource2UserPass.Keys.Contains(hostName))
                {
                    resource2UserPass.Add(hostName, eConn.account);
                }
                else
                {
                    resource2UserPass[hostName] = eConn.account;
                }
                SaveUserPass();
            };

            win.Show();
        }

        private void SaveUserPass()
        {
            IsolatedStorageSettings localSettings = IsolatedStorageSettings.SiteSettings;

            // Only the user names are stored; the passwords stay in memory for this session.
            localSettings[AppSettingType.resource2UserPass] = resource2UserPass.ToDictionary(p => p.Key, p => new UserPass { Username = p.Value.Username, Password = string.Empty });
            // A failed save is ignored, so the accounts in memory stay usable for the rest of the
            // session.
            try
            {
                localSettings.Save();
            }
            catch (System.Exception)
            {
            }
        }

        private void hybRefresh_Click(object sender, RoutedEventArgs e)
        {
            FileViewRefresh();
        }



        /// <summary>
        /// Opens the account prompt, whose OK path restarts the core service.
        /// </summary>
        private void hybStartConfig_Click(object sender, RoutedEventArgs e)
        {
            PopAccountWin();
        }
    }
}
