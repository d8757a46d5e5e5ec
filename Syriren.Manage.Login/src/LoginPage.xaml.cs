/*
 * Drives the sign-in screen through two stages. First, a connection to the core engine, either
 * handed in or opened asynchronously, is authorised with a control password taken from memory, the
 * site settings or the built-in default, falling back to a prompt. Then the typed account is
 * checked synchronously with AccountController.AuthSync and logged in asynchronously. State moves
 * through None, Connected, AuthPassed, LoginPending and Logined, and the login button is enabled
 * only in AuthPassed. Remembered accounts, the last ID and the first-run flag live in the
 * application's isolated-storage settings, while the control password lives in the site settings.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using Syriren.Domain.Coree;
using Syriren.Resources.Lang;

namespace Syriren.Manage.Login
{
    /// <summary>
    /// The sign-in: connects to the core engine, passes its control password (asking for it with
    /// WinPromptPasswdAndAuth when the saved one is refused), signs the account in and hands its
    /// controller on. Once an account is signed in the page is the program's ILoginProxy.
    /// </summary>
    public partial class LoginPage : UserControl, ILoginProxy
    {
        /// <summary>
        /// Keys in IsolatedStorageSettings.ApplicationSettings: the per-account dictionary and the
        /// ID shown at start.
        /// </summary>
        private const string UserInfoCacheName = "UserInfoCache";
        private const string LastIdName = "LastLoginId";
        /// <summary>The service's control password until the user sets another (as the control panel's RemoteAccess).</summary>
        private const string DefaultAuthPasswd = "admin";

        /// <summary>
        /// Set by every constructor, so the newest page wins; Clear resets it only if no newer page
        /// has taken over.
        /// </summary>
        public static LoginPage Current { get; private set; }

        private ICoreEngine _coreEngine;
        private IPrivateAccountController _accountController;
        private string _id;
        private LoginState _state = LoginState.None;
        private Dictionary<string, UserInfoCache> _cache;

        public event EventHandler<AuthPassedEventArgs> AuthPassed;
        public event EventHandler<LoginFinishedEventArgs> LoginFinished;
        public event EventHandler<LoginStateChangedEventArgs> StateChanged;

        public event EventHandler OnLogOut;
        public event EventHandler OnConnectionClosed;
        public event EventHandler DetectBlock;
        public event EventHandler OnlineSuccess;

        /// <summary>The control password that passed; saved for the next start once the user typed it.</summary>
        public string CacheAuthPasswd { get; set; }

        /// <summary>Where the signed-in accounts are remembered.</summary>
        public CachePosition CachePosition { get; set; }

        public LoginPage()
        {
            Current = this;
            CachePosition = CachePosition.IsolatedStorage;
            InitializeComponent();
            btLogin.Content = Strings.loginButton2;
            cbSavePasswd.Content = Strings.rememberPass;
            LoadCache();
            // A page that its container shows without connecting it (016's test pages) connects itself.
            Loaded += (s, e) => Dispatcher.BeginInvoke(() => { if (_coreEngine == null) ConnectToCoreEngine(null); });
        }

        public LoginState State
        {
            get { return _state; }
            private set
            {
                if (_state == value) return;
                LoginState old = _state;
                _state = value;
                // The button is usable only after the control password has passed and while no
                // account is signed in or pending.
                btLogin.IsEnabled = value == LoginState.AuthPassed;
                if (StateChanged != null) StateChanged(this, new LoginStateChangedEventArgs(old, value));
            }
        }

        public string ID
        {
            get { return tbID.Text; }
            set { tbID.Text = value; }
        }

        public string Password
        {
            get { return pbPasswd.Password; }
            set { pbPasswd.Password = value; }
        }

        #region connect and control password
        /// <summary>
        /// Uses the given engine, or with null connects a new one to the page's host (Tools.GetHost) on the
        /// core port (the page's "port" query value, else the engine's own default).
        /// </summary>
        public void ConnectToCoreEngine(ICoreEngine engine)
        {
            // A supplied engine is taken as already connected: OnConnected is not subscribed, the
            // state jumps to Connected and authentication runs at once on this thread.
            if (engine != null)
            {
                _coreEngine = engine;
                _coreEngine.OnClosed += CoreEngine_OnClosed;
                State = LoginState.Connected;
                Authenticate();
                return;
            }
            // The new engine stays in state None until OnConnected reports. Because _coreEngine is
            // set before the connect finishes, the Loaded handler will not open a second one.
            _coreEngine = new CoreEngine();
            _coreEngine.OnConnected += CoreEngine_OnConnected;
            _coreEngine.OnClosed += CoreEngine_OnClosed;
            _coreEngine.ConnectAsync(Tools.GetHost(), CorePort());
        }

        /// <summary>
        /// Returns the first query value whose key is port in any letter case and that parses as a
        /// ushort, so ?Port=7000 gives 7000. A missing key, a non-number or an overflowing 70000
        /// gives 0.
        /// </summary>
        private static ushort CorePort()
        {
            Dictionary<string, string> args;
            ushort port;
            if (Tools.IsQueryValid(HtmlPage.Document.DocumentUri.Query, out args))
                foreach (var kv in args)
                    if (kv.Key.Equals("port", StringComparison.OrdinalIgnoreCase) && ushort.TryParse(kv.Value, out port))
                        return port;
            return 0;
        }

        private void CoreEngine_OnConnected(SocketError e)
        {
            // A failed connect only shows a message: the state stays None and the engine object is
            // kept, so nothing retries by itself.
            if (e != SocketError.Success)
            {
                tbStatus.Text = Strings.loginFailT3;
                return;
            }
            State = LoginState.Connected;
            Authenticate();
        }

        private void CoreEngine_OnClosed(SocketError e)
        {
            // Losing the connection drops the account controller, so AccountController reads null,
            // and returns the state to None.
            _accountController = null;
            State = LoginState.None;
            if (OnConnectionClosed != null) OnConnectionClosed(this, EventArgs.Empty);
        }

        /// <summary>Tries the cached or saved control password; when the engine refuses it, the user is asked.</summary>
        private void Authenticate()
        {
            // The password is tried in this order: the one that passed earlier in this session,
            // then the site-settings copy, then DefaultAuthPasswd. A site-settings entry that is
            // not a string becomes null.
            string saved = CacheAuthPasswd;
            if (saved == null)
                saved = IsolatedStorageSettings.SiteSettings.Contains(Setting.SyrirenAuthPassName)
                    ? IsolatedStorageSettings.SiteSettings[Setting.SyrirenAuthPassName] as string : DefaultAuthPasswd;
            // AuthConnectionSync blocks until the engine answers; 0 means the password was
            // accepted, and it is then kept in CacheAuthPasswd.
            if (_coreEngine.AuthConnectionSync(saved) == 0)
            {
                CacheAuthPasswd = saved;
                RaiseAuthPassed();
                return;
            }
            WinPromptPasswdAndAuth win = new WinPromptPasswdAndAuth(_coreEngine);
            win.Closed += (s, e) =>
            {
                // Cancelling the prompt leaves the page in Connected, so the login button stays
                // disabled. On OK, whatever CacheAuthPasswd holds at that moment is saved to the
                // site settings.
                if (win.DialogResult != true) return;
                IsolatedStorageSettings.SiteSettings[Setting.SyrirenAuthPassName] = CacheAuthPasswd;
                IsolatedStorageSettings.SiteSettings.Save();
                RaiseAuthPassed();
            };
            win.Show();
        }

        private void RaiseAuthPassed()
        {
            State = LoginState.AuthPassed;
            if (AuthPassed != null) AuthPassed(this, new AuthPassedEventArgs(_coreEngine));
        }
        #endregion

        #region sign-in
        /// <summary>
        /// Signs ID in with Password. On success the page becomes SyrirenProxy.Login and, after the current
        /// event, raises LoginFinished with the account's controller and then asks for the account's data.
        /// </summary>
        public void Login()
        {
            string id = ID, passwd = Password;
            // The status line is cleared, or shows a tip until the first successful sign-in has
            // been saved.
            tbStatus.Text = IsFirstRun ? Strings.loginTip1 : "";
            AccountController ac = new AccountController();
            uint ret;
            try
            {
                // Constructing Id is only a validity check on the typed ID. An ArgumentException
                // from it, or an InvalidOperationException from binding or AuthSync, shows the
                // general failure text; other exceptions propagate.
                new Id(id);
                ac.BindCoreEngine(_coreEngine);
                ret = ac.AuthSync(id, passwd, false);
            }
            catch (ArgumentException)
            {
                tbStatus.Text = Strings.loginFail;
                return;
            }
            catch (InvalidOperationException)
            {
                tbStatus.Text = Strings.loginFail;
                return;
            }
            if (ret != 0)
            {
                ac.Clear();
                // A wrong password and an unknown user share one message; any other nonzero code
                // is shown in hex after the general failure text.
                tbStatus.Text = ret == (uint)LN_STATUS.VNS_PASSWD_MISMATCH || ret == (uint)LN_STATUS.VNS_LOGIN_USER_NOT_EXIST
                    ? Strings.LoginFailT10 : Strings.loginFail + " " + Tools.ParseHexString(ret);
                return;
            }

            _accountController = ac;
            _id = id;
            // The account is remembered as soon as AuthSync succeeds, before the asynchronous
            // login has run.
            SaveCache(id, passwd);
            // Progress 100 moves the state from LoginPending to Logined; the code given with it is
            // not examined.
            ac.OnLoginProgress += (uid, progress, retCode) => { if (progress == 100) State = LoginState.Logined; };
            ac.OnLnServerStatus += status => { if (status == LN_STATUS.VNC_DETECT_BLOCKED && DetectBlock != null) DetectBlock(this, EventArgs.Empty); };
            ac.OnSnServerStatus += status => { if (status == SN_STATUS.VNC_ONLINE_SUCCESS && OnlineSuccess != null) OnlineSuccess(this, EventArgs.Empty); };
            SyrirenProxy.Login = this;
            State = LoginState.LoginPending;
            // LoginFinished and LoginAsync run after the click or key handler returns, and in that
            // order, so LoginFinished handlers get the controller before LoginAsync is started.
            Dispatcher.BeginInvoke(() =>
            {
                if (LoginFinished != null) LoginFinished(this, new LoginFinishedEventArgs(true, ac, id));
                uint r = ac.LoginAsync();
                // A nonzero code from starting the login only shows a message; the state stays
                // LoginPending and the controller stays set.
                if (r != 0) tbStatus.Text = Strings.loginFail + " " + Tools.ParseHexString(r);
            });
        }

        public void LogOut()
        {
            if (_accountController == null) return;
            State = LoginState.LogOutPending;
            // QuitAsync is started and the controller dropped without waiting. The connection
            // stays authorised, so the state returns to AuthPassed and Login can run again.
            _accountController.QuitAsync(true);
            _accountController = null;
            // SyrirenProxy.Login is swapped for a FakeLogin only if it still points at this page.
            if (SyrirenProxy.Login == this) SyrirenProxy.Login = new FakeLogin();
            State = LoginState.AuthPassed;
            if (OnLogOut != null) OnLogOut(this, EventArgs.Empty);
        }

        /// <summary>Signs out, closes the engine and lets a new page take over as Current.</summary>
        public void Clear()
        {
            LogOut();
            if (_coreEngine != null)
            {
                // OnClosed is unhooked before Close, so closing here neither raises
                // OnConnectionClosed nor runs CoreEngine_OnClosed.
                _coreEngine.OnClosed -= CoreEngine_OnClosed;
                _coreEngine.Close();
                _coreEngine = null;
            }
            State = LoginState.None;
            if (Current == this) Current = null;
        }

        private void btLogin_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void pbPasswd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && State == LoginState.AuthPassed) Login();
        }
        #endregion

        #region remembered accounts
        private static bool IsFirstRun
        {
            get
            {
                bool first;
                // A missing flag counts as a first run; SaveCache stores false on every successful
                // sign-in.
                return !IsolatedStorageSettings.ApplicationSettings.TryGetValue(Setting.IsFirstRunName, out first) || first;
            }
        }

        private void LoadCache()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // A missing entry starts an empty dictionary, and the suggestion list is a copy of the
            // keys taken at this point.
            if (!settings.TryGetValue(UserInfoCacheName, out _cache)) _cache = new Dictionary<string, UserInfoCache>();
            tbID.ItemsSource = new List<string>(_cache.Keys);
            string last;
            if (settings.TryGetValue(LastIdName, out last)) ID = last;
        }

        private void SaveCache(string id, string passwd)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // The first-run flag is cleared even when CachePosition is None, which is why Save
            // runs outside the if.
            settings[Setting.IsFirstRunName] = false;
            if (CachePosition != CachePosition.None)
            {
                bool save = cbSavePasswd.IsChecked == true;
                // The entry for this ID is replaced. Its password is stored only when the checkbox
                // is ticked; otherwise it is kept as null with SavePasswd false.
                _cache[id] = new UserInfoCache { Passwd = save ? passwd : null, SavePasswd = save };
                settings[UserInfoCacheName] = _cache;
                settings[LastIdName] = id;
            }
            settings.Save();
        }

        /// <summary>A remembered account with a saved password fills the password in.</summary>
        private void tbID_TextChanged(object sender, RoutedEventArgs e)
        {
            UserInfoCache info;
            // An unknown ID, or one remembered without its password, leaves the password box and
            // checkbox as they are.
            if (_cache != null && ID != null && _cache.TryGetValue(ID, out info) && info.SavePasswd)
            {
                Password = info.Passwd;
                cbSavePasswd.IsChecked = true;
            }
        }
        #endregion

        #region ILoginProxy
        public ICoreEngine CoreEngine { get { return _coreEngine; } }
        public IPrivateAccountController AccountController { get { return _accountController; } }
        public object GetCoreEngine() { return _coreEngine; }
        public object GetAccountController() { return _accountController; }
        /// <summary>
        /// ILoginProxy.ID is the ID that signed in, while the public ID reads the text box as it is
        /// now.
        /// </summary>
        string ILoginProxy.ID { get { return _id; } }
        #endregion
    }
}
