/*
 * Test host that logs in, builds a member tree and then shows a multi-select peer picker. When
 * authentication passes, fixed credentials are set, Login is called and the tree is created. When
 * login finishes, the tree is bound to the returned account controller. Once the current user's
 * basic info is ready, the picker is placed.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Log;
using Syriren.Manage.Login;

namespace Syriren.Manage.MemberList
{
    public class PeerPickerTestPage : System.Windows.Controls.UserControl
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.Grid gdContent;
        internal Syriren.Manage.Login.LoginPage pgLogin;
        private bool _contentLoaded;

        /// <summary>
        /// The _contentLoaded flag makes repeat calls return at once, so the XAML is loaded and the
        /// named parts are looked up only on the first call.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/Syriren.Manage.MemberList;component/PeerPickerTestPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.gdContent = ((System.Windows.Controls.Grid)(this.FindName("gdContent")));
            this.pgLogin = ((Syriren.Manage.Login.LoginPage)(this.FindName("pgLogin")));
        }

        private LogPop _logWin;
        private MemberTree mt;
        private static Grid _rootGrid;

        public static Grid RootGrid
        {
            get
            {
                return _rootGrid;
            }
            private set
            {
                _rootGrid = value;
            }
        }

        public PeerPickerTestPage()
        {
            InitializeComponent();

            _logWin = new LogPop(this.LayoutRoot, 400, double.NaN);
            _logWin.IsOpen = false;

            pgLogin.LoginFinished += new EventHandler<LoginFinishedEventArgs>(Login_LoginFinished);
            pgLogin.AuthPassed += new EventHandler<AuthPassedEventArgs>(pgLogin_AuthPassed);
        }

        void pgLogin_AuthPassed(object sender, AuthPassedEventArgs e)
        {
            pgLogin.ID = "demo.sample.example";
            pgLogin.Password = "PASSWORD_PLACEHOLDER";
            pgLogin.Login();

            mt = new MemberTree();
        }

        private void Login_LoginFinished(object sender, LoginFinishedEventArgs e)
        {
            User.Current.BasicInfoReady += new EventHandler(Current_Ready);
            // mt is only assigned in pgLogin_AuthPassed, so that handler has to run before this
            // one or mt is still null here.
            mt.BindAccountController(e.AccountController, e.ID);
        }

        private void Current_Ready(object sender, EventArgs e)
        {
            // Clearing first means each ready event leaves exactly one picker in gdContent instead
            // of stacking new ones.
            gdContent.Children.Clear();
            PeerPicker pp = new PeerPicker();
            pp.SelectionMode = PeerPickerSelectionMode.Extended;
            pp.Margin = new Thickness(0, 200, 0, 0);
            pp.VerticalAlignment = VerticalAlignment.Top;
            gdContent.Children.Add(pp);
        }
    }
}
