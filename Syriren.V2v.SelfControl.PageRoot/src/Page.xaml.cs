/*
 * Code-behind for the V2v root view: a side menu, a content grid that holds one child page, and
 * logout and network-block handling. Menu clicks, home-list clicks and the constructor's default
 * item all go through LaunchApp, which picks or reuses a child page and swaps it into gdContent.
 * When a reused inner page changes its own position, InnerPage_PositionChanged maps it back to a
 * Commands value so the menu selection follows. Events from SyrirenProxy.Login disable or
 * re-enable the view and show or close keyed messages. Page.Current gives other controls, such as
 * ConfigHome, access to the live instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Syriren.Log;
using Syriren.V2v.AccessPeer;
using Syriren.V2v.FileTask;
using Syriren.Controls;
using System.ComponentModel;
using System.Windows.Resources;
using Syriren.Domain.V2v2;
using Syriren.Controls.DataBuilder;


namespace Syriren.V2v
{
    public partial class Page : UserControl, IV2v
    {
        #region enums
        /// <summary>
        /// Values are implicit except where set: FileHome..V2vTaskHistory are 1..7, V2vTaskLog is
        /// 12, then ConfigHome 8, Config 9, DriveMapping 10 and LogHome 11, so the numbers are not
        /// in declaration order. Parsing and tag matching use the names.
        /// </summary>
        public enum Commands
        {
            None = 0,

            FileHome,
            FileDownload,
            FileShare,
            FileNormalLog,

            V2vTaskHome,
            V2vTaskView,
            V2vTaskHistory,
            V2vTaskLog = 12,

            ConfigHome = 8,
            Config,
            DriveMapping,
            
            LogHome
        }
        #endregion
        #region helpers
        /// <summary>
        /// Refilled from the visual tree each time MenuPosition is set.
        /// </summary>
        List<ListBoxItem> _menuItemList;
        /// <summary>
        /// Shows the bCover overlay from opacity 0 and starts the fade-in.
        /// </summary>
        void Wait()
        {
            bCover.Opacity = 0;
            bCover.Visibility = System.Windows.Visibility.Visible;
            CoverFadeIn.Begin();
        }

        /// <summary>
        /// Starts the fade-out from opacity 0.2; CoverFadeOut_Completed collapses the cover when it
        /// ends.
        /// </summary>
        void Active()
        {
            bCover.Opacity = 0.2;
            CoverFadeOut.Begin();
        }

        /// <summary>
        /// Subscribed only outside the design tool, in the constructor.
        /// </summary>
        void CoverFadeOut_Completed(object sender, EventArgs e)
        {
            bCover.Opacity = 0;
            bCover.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region Static Props
        /// <summary>
        /// Set in the constructor and reset by Clear only while it still points at the same
        /// instance.
        /// </summary>
        public static Page Current { get; private set; }
        #endregion
        #region Ctor
        public Page()
        {
            // Assigned before InitializeComponent and the default launch, so code that reads
            // Page.Current during them already sees this instance.
            Current = this;
            InitializeComponent();
            MouseWheelHelper.AddClient(this.lstMenu);

            // Launches the default item's command through the same path as a real click; e is null
            // and is not read there.
            MenuItem_MouseLeftButtonUp(defaultMenuItem, null);
            lstMenu.SelectedIndex = 0;
            
            // Picks the logo image from the UI culture: "zh-CN", compared case-insensitively, gets
            // v2v_cn.png and any other culture gets v2v_en.png.
            var bmpi = new BitmapImage();
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Equals("zh-CN", StringComparison.OrdinalIgnoreCase))
                bmpi.UriSource = new Uri("Images/v2v_cn.png", UriKind.Relative);
            else
                bmpi.UriSource = new Uri("Images/v2v_en.png", UriKind.Relative);
            logo.Source = bmpi;

            // In the designer, stops before the user data and login events, which are not set up
            // there.
            if (DesignerProperties.IsInDesignTool)
                return;

            tbID.DataContext = tbAlias.DataContext = User.Current.Self;

            SyrirenProxy.Login.OnLogOut += new EventHandler(Login_OnLogOut);
            SyrirenProxy.Login.OnConnectionClosed += new EventHandler(Login_OnConnectionClosed);
            SyrirenProxy.Login.DetectBlock += new EventHandler(Login_DetectBlock);
            SyrirenProxy.Login.OnlineSuccess += new EventHandler(Login_OnlineSuccess);
            CoverFadeOut.Completed += new EventHandler(CoverFadeOut_Completed);

            // When the user's group lacks V2v rights, the content is greyed out and disabled and a
            // warning is shown, passing 5000 as the duration.
            if (!User.Current.Group.CanV2v)
            {
                UpdateV2vDiabled();
                MsgBox.Show(Syriren.V2v.Resources.Strings.v2vDisableTip, LogType.WARRING, 5000);
                return;
            }
        }

        /// <summary>
        /// Undoes Login_DetectBlock: re-enables the view, closes the message keyed "NetBlock" and
        /// removes the blur.
        /// </summary>
        void Login_OnlineSuccess(object sender, EventArgs e)
        {
            IsEnabled = true;
            MsgBox.Close("NetBlock");
            Effect = null;
        }

        /// <summary>
        /// Blocks input and blurs the view; the message uses the "NetBlock" key so
        /// Login_OnlineSuccess can close it.
        /// </summary>
        void Login_DetectBlock(object sender, EventArgs e)
        {
            IsEnabled = false;
            Effect = new System.Windows.Media.Effects.BlurEffect();
            MsgBox.Show(Syriren.V2v.Resources.Strings.detectBlockTip, LogType.WARRING, KeepForver, "NetBlock");
        }

        /// <summary>
        /// Detaches the login handlers. New delegate instances still remove the earlier ones
        /// because delegates compare equal by target and method.
        /// </summary>
        public void Clear()
        {
            SyrirenProxy.Login.OnLogOut -= new EventHandler(Login_OnLogOut);
            SyrirenProxy.Login.OnConnectionClosed -= new EventHandler(Login_OnConnectionClosed);
            SyrirenProxy.Login.DetectBlock -= new EventHandler(Login_DetectBlock);
            SyrirenProxy.Login.OnlineSuccess -= new EventHandler(Login_OnlineSuccess);

            if (Current == this)
                Current = null;
        }

        /// <summary>
        /// Unsubscribes itself first, so the home page refresh runs at most once per subscription.
        /// </summary>
        void Login_OnConnectionClosed(object sender, EventArgs e)
        {
            SyrirenProxy.Login.OnConnectionClosed -= new EventHandler(Login_OnConnectionClosed);
            HomePage.Current.Refresh();
        }

        void Login_OnLogOut(object sender, EventArgs e)
        {
            SyrirenProxy.Login.OnLogOut -= new EventHandler(Login_OnLogOut);
        }
        #endregion
        #region enable v2v
        /// <summary>
        /// Greys out the second cover and disables only the content container, leaving the menu and
        /// top buttons usable.
        /// </summary>
        void UpdateV2vDiabled()
        {
            bCover2.Opacity = 0.2;
            cclV2vContent.IsEnabled = false;
        }
        #endregion
        #region menu
        /// <summary>
        /// Elements without a Tag do nothing. A Tag must be a Commands name, case ignored, or
        /// Enum.Parse throws.
        /// </summary>
        private void MenuItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                if (fe.Tag != null)
                {
                    Commands command = (Commands)Enum.Parse(typeof(Commands), fe.Tag as string, true);;
                    LaunchApp(command);
                }
            }
            else
            {
                LogHelper.Log("MouseLeftButtonDown: Wrong Sender", LogType.WARRING);
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private Commands _menuPosition;

        /// <summary>
        /// Write-only. Selects the menu ListBoxItem whose content Tag equals the enum name, so
        /// Commands.V2vTaskLog looks for the Tag "V2vTaskLog". This string comparison is
        /// case-sensitive, unlike the Enum.Parse in the click handlers.
        /// </summary>
        private Commands MenuPosition
        {
            set
            {
                _menuPosition = value;
                _menuItemList = MyVisualTreeHelper.GetElementsByType<ListBoxItem>(this.lstMenu, false);

                foreach (var item in _menuItemList)
                {
                    var fe = item.Content as FrameworkElement;
                    if (fe != null)
                    {
                        if (fe.Tag.ToString() == value.ToString())
                        {
                            // Selection is queued on the dispatcher and happens after the current
                            // call finishes; the loop stops at the first match.
                            this.Dispatcher.BeginInvoke(delegate { item.IsSelected = true; });
                            return;
                        }
                    }
                }
                // No match only logs at trace level; the previous selection stays.
                LogHelper.Log("Set MenuPosition: Can't find a Item with Tag " + value.ToString(), LogType.INFO, LogLevel.TRACE);
            }
        }
        #endregion
        #region nevigation
        private Syriren.V2v.AccessPeer.Page _pageAccessPeer;
        /// <summary>
        /// Setter keeps exactly one PositionChanged subscription: a repeated value is ignored, and
        /// the old page's handler is detached before the new one is attached.
        /// </summary>
        Syriren.V2v.AccessPeer.Page PageAccessPeer
        {
            get { return _pageAccessPeer; }
            set
            {
                if (_pageAccessPeer == value)
                    return;

                if (_pageAccessPeer != null)
                    _pageAccessPeer.PositionChanged -= new EventHandler(InnerPage_PositionChanged);

                _pageAccessPeer = value;
                _pageAccessPeer.PositionChanged += new EventHandler(InnerPage_PositionChanged);
            }
        }

        private Syriren.V2v.FileTask.Page _pageFileTask;
        /// <summary>
        /// Same subscription rule as PageAccessPeer, for the file-task page.
        /// </summary>
        Syriren.V2v.FileTask.Page PageFileTask
        {
            get { return _pageFileTask; }
            set
            {
                if (_pageFileTask == value)
                    return;

                if (_pageFileTask != null)
                    _pageFileTask.PositionChanged -= new EventHandler(InnerPage_PositionChanged);

                _pageFileTask = value;
                _pageFileTask.PositionChanged += new EventHandler(InnerPage_PositionChanged);
            }
        }

        /// <summary>
        /// Syncs the menu first, then chooses the page. ConfigHome, MapDriveSetting and LogHome are
        /// built new on every call. The access-peer and file-task pages are created once and
        /// reused, and each command moves the reused page with GoPosition. A command with no case,
        /// such as None, leaves page null and changes nothing.
        /// </summary>
        public void LaunchApp(Commands command)
        {
            LogHelper.Log("LaunchApp: " + command.ToString(), LogType.INFO, LogLevel.TRACE);
            Control page = null;

            MenuPosition = command;

            switch (command)
            {
                case Commands.ConfigHome:
                    page = new ConfigHome();
                    break;

                // Config creates no page, so the content stays as it is.
                case Commands.Config:
                    break;

                case Commands.DriveMapping:
                    page = new MapDriveSetting();
                    (page as MapDriveSetting).Init();
                    break;

                case Commands.LogHome: 
                    page = new LogHome(); 
                    break;

                case Commands.FileHome:
                    // The first launch passes the position to the constructor. Later launches
                    // reuse the same instance, so its state survives switching between menu items.
                    if (PageAccessPeer == null)
                    {
                        page = new Syriren.V2v.AccessPeer.Page(AccessPeerPosition.Home);
                        PageAccessPeer = page as Syriren.V2v.AccessPeer.Page;
                    }
                    else
                    {
                        PageAccessPeer.GoPosition(AccessPeerPosition.Home);
                        page = PageAccessPeer;
                    }
                    break;

                case Commands.FileDownload:
                    if (PageAccessPeer == null)
                    {
                        page = new Syriren.V2v.AccessPeer.Page(AccessPeerPosition.Download);
                        PageAccessPeer = page as Syriren.V2v.AccessPeer.Page;
                    }
                    else
                    {
                        PageAccessPeer.GoPosition(AccessPeerPosition.Download);
                        page = PageAccessPeer;
                    }
                    break;

                case Commands.FileShare:
                    if (PageAccessPeer == null)
                    {
                        page = new Syriren.V2v.AccessPeer.Page(AccessPeerPosition.Share);
                        PageAccessPeer = page as Syriren.V2v.AccessPeer.Page;
                    }
                    else
                    {
                        PageAccessPeer.GoPosition(AccessPeerPosition.Share);
                        page = PageAccessPeer;
                    }
                    break;

                case Commands.FileNormalLog:
                    if (PageAccessPeer == null)
                    {
                        page = new Syriren.V2v.AccessPeer.Page(AccessPeerPosition.Log);
                        PageAccessPeer = page as Syriren.V2v.AccessPeer.Page;
                    }
                    else
                    {
                        PageAccessPeer.GoPosition(AccessPeerPosition.Log);
                        page = PageAccessPeer;
                    }
                    break;

                case Commands.V2vTaskHome:
                    // Unlike the access-peer cases, the file-task page is built without a position
                    // and always receives GoPosition, whether new or reused.
                    if (PageFileTask == null)
                    {
                        PageFileTask = new Syriren.V2v.FileTask.Page();
                    }
                    PageFileTask.GoPosition(FileTaskPosition.TaskHome);
                    page = PageFileTask;
                    break;

                case Commands.V2vTaskView:
                    if (PageFileTask == null)
                    {
                        PageFileTask = new Syriren.V2v.FileTask.Page();
                    }
                    PageFileTask.GoPosition(FileTaskPosition.TaskView);
                    page = PageFileTask;
                    break;

                case Commands.V2vTaskHistory:
                    if (PageFileTask == null)
                    {
                        PageFileTask = new Syriren.V2v.FileTask.Page();
                    }
                    PageFileTask.GoPosition(FileTaskPosition.TaskHistory);
                    page = PageFileTask;
                    break;

                case Commands.V2vTaskLog:
                    if (PageFileTask == null)
                    {
                        PageFileTask = new Syriren.V2v.FileTask.Page();
                    }
                    PageFileTask.GoPosition(FileTaskPosition.V2vLog);
                    page = PageFileTask;
                    (page as Syriren.V2v.FileTask.Page).RefreshLog();
                    break;

            }

            // Leaves the content untouched when there is no page or the requested page is already the
            // only child, avoiding a needless remove and re-add of a reused page.
            if (page == null || gdContent.Children.Count == 1 && gdContent.Children[0] == page)
                return;
            gdContent.Children.Clear();
            gdContent.Children.Add(page);
        }

        /// <summary>
        /// Maps an inner page's position to the matching Commands value so the menu selection
        /// follows navigation done inside the page. An unknown position logs a warning and leaves
        /// the menu alone. A sender of neither page type leaves cmd as None, and MenuPosition then
        /// searches for a "None" tag.
        /// </summary>
        void InnerPage_PositionChanged(object sender, EventArgs e)
        {
            Commands cmd = Commands.None;
            
            if (sender is Syriren.V2v.AccessPeer.Page)
            {
                switch ((sender as Syriren.V2v.AccessPeer.Page).Position)
                {
                    case AccessPeerPosition.Home:
                        cmd = Commands.FileHome;
                        break;
                    case AccessPeerPosition.Download:
                        cmd = Commands.FileDownload;
                        break;
                    case AccessPeerPosition.Share:
                        cmd = Commands.FileShare;
                        break;
                    case AccessPeerPosition.Log:
                        cmd = Commands.FileNormalLog;
                        break;
                    default:
                        LogHelper.Log("detected unknown page position", LogType.WARRING);
                        return;
                }
            }
            else if (sender is Syriren.V2v.FileTask.Page)
            {
                switch ((sender as Syriren.V2v.FileTask.Page).Position)
                {
                    case FileTaskPosition.TaskHome:
                        cmd = Commands.V2vTaskHome;
                        break;
                    case FileTaskPosition.TaskView:
                        cmd = Commands.V2vTaskView;
                        break;
                    case FileTaskPosition.TaskHistory:
                        cmd = Commands.V2vTaskHistory;
                        break;
                    case FileTaskPosition.V2vLog:
                        cmd = Commands.V2vTaskLog;
                        break;
                    // The drive mapping setting is not part of the file-task page, so LaunchApp
                    // replaces the content with a new MapDriveSetting; the menu is then set to
                    // DriveMapping a second time below.
                    case FileTaskPosition.MapDriveSetting:
                        cmd = Commands.DriveMapping;
                        LaunchApp(Commands.DriveMapping);
                        break;
                    default:
                        LogHelper.Log("detected unknown page position", LogType.WARRING);
                        return; 
                }
            }

            MenuPosition = cmd;
        }
        #endregion
        #region IV2v impl
        private Self _engine;
        /// <summary>
        /// IV2v member backed by a plain field; nothing in this class reads it.
        /// </summary>
        public Syriren.Domain.V2v2.Self Engine
        {
            get { return _engine; }
            set { _engine = value; }
        }
        #endregion
        #region top button

        /// <summary>
        /// Closes the popup and asks the account controller, when one exists, to quit, passing
        /// false.
        /// </summary>
        private void GoHome_Click(object sender, RoutedEventArgs e)
        {
            popLogOut.IsOpen = false;
            if (SyrirenProxy.Login.AccountController != null)
                SyrirenProxy.Login.AccountController.QuitAsync(false);
        }

        /// <summary>
        /// Unless DoNotConfirmLogOut is set, logout waits for the confirmation window and runs only
        /// when its DialogResult is true; closing it any other way cancels.
        /// </summary>
        private void hybLogout_Click(object sender, RoutedEventArgs e)
        {
            expLogOut.IsExpanded = false;
            var logOutCached = Setting.Get<bool>(SettingKey.DoNotConfirmLogOut);

            if (!logOutCached)
            {
                var win = new WinLogOutConfirm();
                win.Closed += (c, d) =>
                {
                    if (win.DialogResult.HasValue && win.DialogResult.Value)
                    {
                       LogOut();
                    }
                };

                win.Show();
            }
            else
            {
               LogOut();
            }
        }

        /// <summary>
        /// Disables the view, puts the home page into its waiting state and shows a message keyed
        /// "LogOutPending".
        /// </summary>
        void LogOut()
        {
            this.IsEnabled = false;
            HomePage.Current.Wait();
            MsgBox.Show(Syriren.V2v.Resources.Strings.logOutTip, LogType.INFO, KeepForver, "LogOutPending");
            // The actual logout is queued and runs after the current handler returns, so the
            // disabled state and message are applied first.
            this.Dispatcher.BeginInvoke(() =>
            { SyrirenProxy.Login.LogOut(); });
        }

        /// <summary>
        /// Passed as the duration for messages that stay until closed by their key, such as
        /// "NetBlock".
        /// </summary>
        const int KeepForver = 0;

        /// <summary>
        /// The popup's open state follows the expander, so collapsing the expander anywhere also
        /// closes the popup.
        /// </summary>
        private void expLogOut_Expanded(object sender, RoutedEventArgs e)
        {
            this.popLogOut.IsOpen = true;
        }

        private void expLogOut_Collapsed(object sender, RoutedEventArgs e)
        {
            this.popLogOut.IsOpen = false;
        }

        /// <summary>
        /// Any left-button release in the control collapses the logout expander, which in turn
        /// closes the popup.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.expLogOut.IsExpanded = false;

        }
        #endregion



    }
}
