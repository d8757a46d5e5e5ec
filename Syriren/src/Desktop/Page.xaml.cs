/*
 * Hosts the root desktop page and registers it with the host HTML page as a scriptable object. The
 * page stays disabled until Settings reports through CheckInitSuccess, and then swaps feature
 * pages into winContent. The script entry Call and the menu entry MenuDo both route to private
 * loaders. Each loader asks Syriren.Windows.Api to prepare a module and, in the callback, loads a
 * UserControl by an assembly name from CONSTS and a type name, then hands it to SetContent. In
 * Debug mode SetContent opens each page in its own Pop window instead. Saved logins move between
 * Cache.Logins and isolated storage.
 */
namespace Syriren.Desktop
{
    using System;
    using System.Collections.Generic;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Syriren.Data;
    using Syriren.Window;

    public partial class Page : UserControl
    {
        /// <summary>
        /// Script in the host page must use this name to reach the scriptable members such as Call.
        /// </summary>
        private const string SILVERLIGHT_NAME = "SL";

        public bool IsFullScreen = false;
        public bool Debug = false;

        public TopMenu MenuTop;
        public TaskManager TasksManager;
        public Settings MySettings;

        public Page()
        {
            // Stays disabled until CheckInitSuccess sees the loaded settings, so no input is
            // handled before the modules are set up.
            this.IsEnabled = false;
            HtmlPage.RegisterScriptableObject(Page.SILVERLIGHT_NAME, this);
            // Captured in the constructor, on the thread that builds the page, so other code can
            // post work back to it.
            Basic.SyncContext = SynchronizationContext.Current;
            InitializeComponent();

            // Restores the login cache that SaveIso writes. With no saved entry an empty
            // dictionary is used, and a stored value of another type leaves Cache.Logins null.
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains("Logins"))
                Cache.Logins = settings["Logins"] as Dictionary<string, MyInfo>;
            else
                Cache.Logins = new Dictionary<string, MyInfo>();
            this.Loaded += new RoutedEventHandler(Page_Loaded);
        }

        void Page_Loaded(object sender, EventArgs e)
        {
            // Settings is built first. Its constructor creates Module objects for TopMenu and
            // TaskColumn, the same names checked below, and it calls CheckInitSuccess
            // synchronously, before MySettings is assigned.
            this.MySettings = new Settings(Debug);
            Pop.SetPopsWin(this.SyrirenWins);
            // When a module is disabled, its grid row height is also set to zero, so the layout
            // closes the gap.
            if (Module.CheckEnable(ModuleName.TopMenu))
                this.MenuTop = new TopMenu(this.TopMenuContainer);
            else
                this.topMenuRow.Height = new GridLength(0);
            if (!Module.CheckEnable(ModuleName.TaskColumn))
            {
                this.taskContentRow.Height = new GridLength(0);
                this.taskContent.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.TasksManager = new TaskManager();
                this.taskContent.Children.Add(this.TasksManager);

                // With the task column on, the manager page also opens as a 400-wide Pop window at
                // the top-left corner once the module callback runs.
                Syriren.Windows.Api.ModuleManage(false, (x, n) =>
                {
                    PopBasicInfo p = new PopBasicInfo()
                    {
                        Name = "SyrirenManager",
                        Icon = Images.Get("/Resources/desktop/account.png"),
                        Left = 0, Top = 0, Width = 400
                    };
                    Pop pop = new Pop(p, 96, null, new PopTemplateTest(), Syriren.LoadAssembly.Load(CONSTS.DLL_Manage, "Syriren.Manage.Page"));
                });
            }
        }
        /// <summary>
        /// Acts only when sender is a Settings whose XMLLoaded is true; in any other case the page
        /// stays disabled. Outside Debug it then notifies the host page through the SLPageLoaded
        /// script function.
        /// </summary>
        public void CheckInitSuccess(object sender)
        {
            Settings s = sender as Settings;
            if (s != null)
            {
                if (s.XMLLoaded)
                {
                    this.IsEnabled = true;
                    if (!Debug)
                        HtmlPage.Window.Invoke("SLPageLoaded");
                }
            }
        }

        /// <summary>
        /// Called from script in the host page. The five page names that load new content first
        /// show a Loading placeholder, which stays until the module callback swaps in the real
        /// page. Language and SaveIso leave the content as it is.
        /// </summary>
        [ScriptableMember()]
        public void Call(string page, string parms)
        {            
            //Load here
            if (page == "PortMap" || page == "AccessGateway" || page == "SelfControl" || page == "Login" || page == "Logout")
                this.SetContent(new Syriren.UI.Loading());
            switch (page)
            {
                case "PortMap":
                    this.Options_Check();
                    break;
                case "AccessGateway":
                    this.AccessGateway_Check(parms);
                    break;
                case "Login":
                    this.SyrirenLoginOK(parms);
                    break;
                case "Logout":
                    this.SyrirenLogoutOK();
                    break;
                case "SelfControl":
                    this.SelfControl_Check();
                    break;
                case "Language":
                    // Only "CN" selects zh-CN; any other value, including "EN", gives en-US. The
                    // second argument to Lang.Set is true only when the language actually changes.
                    // parms must not be null here.
                    string lang = parms.ToString() == "CN" ? "zh-CN" : "en-US";
                    Lang.Set(lang, lang != Lang.Value);
                    break;
                case "SaveIso":
                    // Writes the whole login dictionary back under the key the constructor reads,
                    // then Save flushes it to isolated storage.
                    IsolatedStorageSettings.ApplicationSettings["Logins"] = Cache.Logins;
                    IsolatedStorageSettings.ApplicationSettings.Save();
                    break;
            }
            
        }

        /// <summary>
        /// Menu labels are matched by exact text. An unlisted label loads the Manage page, as the
        /// manage label does. The gateway label always opens the send view by passing "0".
        /// </summary>
        public void MenuDo(string menu)
        {
            switch (menu)
            {
                case "端口映射":
                    this.Options_Check();
                    break;
                case "文件加速网关":
                    this.AccessGateway_Check("0");
                    break;
                case "文件传送控制":
                    this.SelfControl_Check();
                    break;
                case "Vnn管理":
                    this.SyrirenPage_load();
                    break;
                case "文件发送接收":
                    this.SendRecvFile_Check();
                    break;
                case "文件共享下载":
                    this.AccessPeer_Load();
                    break;
                case "退出":
                    Ajax.Signout(this);
                    break;
                default:
                    this.SyrirenPage_load();
                    break;
            }
        }

        /// <summary>
        /// Clears the content, then asks the host page to hide the plug-in; any exception from
        /// either step is swallowed.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SetContent(null);
                HtmlPage.Window.Invoke("HideMainSL");
            }
            catch
            {
            }
        }
        private void SyrirenPage_load()
        {
            // The page is built inside the callback, so it appears only after the module call
            // completes; the callback arguments are not read.
            Syriren.Windows.Api.ModuleManage(false, (e, n) =>
            {
                UserControl uc = Syriren.LoadAssembly.Load(CONSTS.DLL_Manage, "Syriren.Manage.Page");
                this.SetContent(uc);
            });
        }

        private void SyrirenLogoutOK()
        {
            // Mirrors SyrirenLoginOK, except that no uin is parsed and the state becomes UnLogin
            // instead of Loginning.
            Cache.myInfo.state = UserStatus.UnLogin;
            if (Syriren.Data.Packet.Current != null)
            {
                Syriren.Data.Packet.Completed(true);
            }
            this.SyrirenPage_load();
        }

        /// <summary>
        /// The page has signed in the account whose uin it passes. The state is set before the pending
        /// SyrirenLogin packet completes, and the Manage page then reads the account's info.
        /// </summary>
        private void SyrirenLoginOK(string uin)
        {
            // long.Parse throws for a missing or non-numeric uin, and it does so before the state
            // or the packet is touched.
            Cache.myInfo.uin = long.Parse(uin);
            Cache.myInfo.state = UserStatus.Loginning;
            if (Syriren.Data.Packet.Current != null)
            {
                Syriren.Data.Packet.Completed(true);
            }
            this.SyrirenPage_load();
        }
        private void Options_Check()
        {
            Syriren.Windows.Api.ModuleOption(false, (e, n) =>
            {
                UserControl uc = Syriren.LoadAssembly.Load(CONSTS.DLL_Options, "Syriren.Options.PortMap");
                this.SetContent(uc);
            });
        }

        private void AccessGateway_Check(string parms)
        {
            Syriren.Windows.Api.ModuleAccessGateway(false, (e, n) =>
            {
                // parms is parsed only when the callback runs. 0 opens the send view of
                // AccessGatewayPage and any other number opens the status view; a non-numeric
                // value throws at that point.
                this.SetContent(new Syriren.Window.AccessGatewayPage(int.Parse(parms)));
            });
        }

        private void SelfControl_Check()
        {
            Syriren.Windows.Api.ModuleSelfControl(false, (e, n) =>
            {
                UserControl uc = Syriren.LoadAssembly.Load(CONSTS.DLL_SCPageRoot, "Syriren.V2v.SelfControl.MainPage");
                this.SetContent(uc);
            });
        }

        private void SendRecvFile_Check()
        {
            Syriren.Windows.Api.ModuleSendRecvFile(false, (e, n) =>
            {
                UserControl uc = Syriren.LoadAssembly.Load(CONSTS.DLL_SendRecvFile, "Syriren.V2v.SendRecvFile.Page");
                this.SetContent(uc);
            });
        }

        private void AccessPeer_Load()
        {
            Syriren.Windows.Api.ModuleAccessPeer(false, (e, n) =>
            {
                UserControl uc = Syriren.LoadAssembly.Load(CONSTS.DLL_AccessPeer, "Syriren.V2v.AccessPeer.Page");
                this.SetContent(uc);
            });
        }

        /// <summary>
        /// In Debug each page opens in its own Pop window titled with its runtime type name, so ui
        /// must not be null on that path. Otherwise winContent keeps at most one child, and null
        /// simply empties it.
        /// </summary>
        private void SetContent(UIElement ui)
        {
            if (this.Debug)
            {
                PopBasicInfo p = new PopBasicInfo() { Name = ui.GetType().ToString(), Icon = Images.Get("/Resources/desktop/account.png"), Width = 800 };
                Pop pop = new Pop(p, ui as FrameworkElement);
            }
            else
            {
                this.winContent.Children.Clear();
                if (ui != null)
                    this.winContent.Children.Add(ui);
            }
        }
 
        private void Refresh_Button_Click(object sender, RoutedEventArgs e)
        {
            // Refresh always reloads the port map page, whatever is currently shown.
            this.Options_Check();
        }

        private void FullButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetFullScreenMode(!IsFullScreen);
        }
        /// <summary>
        /// Returns early when the mode is unchanged. The button's DataContext is set to "2" in full
        /// screen and "1" otherwise; only the flag and that value change here.
        /// </summary>
        public void SetFullScreenMode(bool isFullScreen)
        {
            if (this.IsFullScreen == isFullScreen) return;
            this.FullButton.DataContext = isFullScreen ? "2" : "1";
            this.IsFullScreen = isFullScreen;
        }
    }
}
