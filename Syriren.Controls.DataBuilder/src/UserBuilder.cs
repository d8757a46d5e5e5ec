/*
 * Hosts a shared login page, relays its authentication and login-finished events as its own
 * events, and after a successful login builds a member tree when the data level calls for it. The
 * constructor must run first, since it picks up or creates the login page, subscribes to it and
 * places it in the layout. Init then starts the connection. Clear resets user and member data,
 * unsubscribes, and releases the static Current reference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Syriren.Manage.Login;
using System.Windows.Browser;
using Syriren.Manage.MemberList;
using Syriren.Controls.DataBuilder;


namespace Syriren.Controls
{
    public partial class UserBuilder : UserControl
    {
        /// <summary>
        /// Each constructor overwrites this with the newest instance; Clear resets it only while it
        /// still points to that instance.
        /// </summary>
        public static UserBuilder Current;
        LoginPage loginPage;
        Syriren.Manage.MemberList.MemberTree memberTree;
        public event EventHandler AuthPassed;
        public event EventHandler Logined;
        /// <summary>
        /// Reads and writes the hosted login page's background, not this control's own.
        /// </summary>
        public Brush Background
        {
            get
            {
                return loginPage.Background;
            }
            set
            {
                loginPage.Background = value;
            }
        }
        public DataLevel DataLevel { get; set; }
        /// <summary>
        /// Defaults to BasicInfo, which is above Login, so a successful login also builds the
        /// member tree.
        /// </summary>
        public UserBuilder()
            : this(DataLevel.BasicInfo)
        { }
        public UserBuilder(DataLevel dataLevel)
        {
            Current = this;
            InitializeComponent();
            DataLevel = dataLevel;
            // The login page is shared: an existing instance is reused.
            if (LoginPage.Current == null)
            {
                loginPage = new LoginPage();
            }
            else
            {
                loginPage = LoginPage.Current;
            }
            loginPage.AuthPassed += new EventHandler<AuthPassedEventArgs>(loginPage_AuthPassed);
            loginPage.LoginFinished += new EventHandler<LoginFinishedEventArgs>(loginPage_LoginFinished);
            // An element can have only one parent, so the shared page is detached from its
            // previous panel before being added here.
            if (loginPage.Parent != null)
            {
                Panel panel = loginPage.Parent as Panel;
                if(panel != null) panel.Children.Remove(loginPage);
            }
            LayoutRoot.Children.Add(loginPage);
        }
        public void Clear()
        {
            User.Clear();
            MemberTree.Clear();
            memberTree = null;
            // Unsubscribing matters because the login page is shared and outlives this control.
            loginPage.AuthPassed -= loginPage_AuthPassed;
            loginPage.LoginFinished -= loginPage_LoginFinished;
            if (Current == this) Current = null;
            loginPage.Clear();
        }
        public void Init()
        {
            loginPage.ConnectToCoreEngine(null);
        }
        private void loginPage_AuthPassed(object sender, AuthPassedEventArgs e)
        {
            if (AuthPassed != null) AuthPassed(this, EventArgs.Empty);
        }
        private void loginPage_LoginFinished(object sender, LoginFinishedEventArgs e)
        {
            if (e.Success)
            {
                if(Logined != null) Logined(this, EventArgs.Empty);
                // Relies on enum order: only levels above Login (Account, BasicInfo) load the
                // member tree.
                if (DataLevel > DataLevel.Login)
                {
                    // Built from the account controller and ID carried by the login result; Clear
                    // drops this reference.
                    memberTree = new Syriren.Manage.MemberList.MemberTree(e.AccountController, e.ID);
                }
            }
        }
    }
}
