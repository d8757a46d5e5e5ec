/*
 * Test host page that shows a login control and a log popup. After login finishes, it binds the
 * account to a MemberTree and swaps that tree into the content grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Manage.Login;

namespace Syriren.Manage.MemberList
{
    public partial class TestPage : UserControl 
    {
        /// <summary>
        /// Set to the layout root of the most recently constructed page.
        /// </summary>
        public static Grid RootGrid { get; private set; }

        Syriren.Log.LogPop _logWin = null;
        MemberTree mt;
        public TestPage()
        {
            InitializeComponent();

            this.pgLogin.LoginFinished += new EventHandler<LoginFinishedEventArgs>(Login_LoginFinished);

            this.pgLogin.AuthPassed+=new EventHandler<AuthPassedEventArgs>(pgLogin_AuthPassed);



            _logWin = new Syriren.Log.LogPop(this.LayoutRoot,400,double.NaN);
            _logWin.IsOpen = true;

            // A single tree is created here and reused by every LoginFinished event.
            mt = new MemberTree();

            RootGrid = this.LayoutRoot;
        }

        void pgLogin_AuthPassed(object sender, AuthPassedEventArgs e)
        {
            
        }

        void Login_LoginFinished(object sender, LoginFinishedEventArgs e)
        {
            // Binding runs on the thread that raised the event. The UI swap is posted to the
            // dispatcher, where it replaces gdContent's children with the tree and sets the width
            // to 250.
            this.mt.BindAccountController(e.AccountController, e.ID);


            this.Dispatcher.BeginInvoke(()=>{
                this.gdContent.Width = 250d;
                this.gdContent.Children.Clear();
                this.gdContent.Children.Add(this.mt);
            });
        }
    }
}
