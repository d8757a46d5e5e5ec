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
    /// connected and 022's V2v page shows; the page is what SyrirenProxy.V2v holds from then on.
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
        }
    }
}
