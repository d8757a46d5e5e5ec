using System;
using System.Windows;
using System.Windows.Controls;
using Syriren.Controls;
using Syriren.Controls.DataBuilder;
using Syriren.Domain.V2v2;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// The root that the desktop loads from Syriren.V2v.SelfControl.PageRoot.dll (Syriren.V2v.SelfControl.MainPage):
    /// a UserBuilder signs the user in (DataLevel.Account), and once the user's V2v data is ready the V2v engine is
    /// connected and 022's V2v page shows; the page is what SyrirenProxy.V2v holds from then on. A logout brings the
    /// sign-in back.
    /// </summary>
    public partial class MainPage : UserControl
    {
        private UserBuilder _dataBuilder;
        private Page _page;

        public MainPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (_dataBuilder != null)
                return;
            _dataBuilder = new UserBuilder(DataLevel.Account);
            LayoutRoot.Children.Add(_dataBuilder);
            _dataBuilder.Init();
            User.Current.V2vInfoReady += new EventHandler(dataBuilder_V2vInfoReady);
        }

        void dataBuilder_V2vInfoReady(object sender, EventArgs e)
        {
            LayoutRoot.Children.Remove(_dataBuilder);
            Tools.EnsureHasV2vEngine(ShowPage);
        }

        void ShowPage()
        {
            if (_page != null)
                return;
            Self engine = SyrirenProxy.V2v.Engine;
            _page = new Page();
            _page.Engine = engine;
            SyrirenProxy.V2v = _page;
            LayoutRoot.Children.Add(_page);
            SyrirenProxy.Login.OnLogOut += new EventHandler(Login_OnLogOut);
        }

        /// <summary>
        /// After the page's logout: its message closes, the page and its V2v engine go, and a new sign-in shows.
        /// </summary>
        void Login_OnLogOut(object sender, EventArgs e)
        {
            ((ILoginProxy)sender).OnLogOut -= new EventHandler(Login_OnLogOut);
            MsgBox.Close("LogOutPending");
            _page.Clear();
            _page.Engine.Close();
            LayoutRoot.Children.Remove(_page);
            _page = null;
            _dataBuilder.Clear();
            _dataBuilder = null;
            MainPage_Loaded(this, null);
        }
    }
}
