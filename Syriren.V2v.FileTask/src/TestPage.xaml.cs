/*
 * Acts as a test host control. On load it shows a UserBuilder at account level while user data
 * initializes, and it opens a log popup from the constructor. When User.Current raises
 * V2vInfoReady, it removes the builder and adds a Page to LayoutRoot with its header visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Syriren.V2v.AccessPeer;
using Syriren.Controls;
using Syriren.Log;
using Syriren.Manage.MemberList;
using Syriren.Controls.FileTree;

namespace Syriren.V2v.FileTask
{
    public partial class TestPage : UserControl , IV2v
    {
        private UserBuilder _dataBuilder;
        private Page _page;

        public TestPage()
        {
            InitializeComponent();

            LogPop popLog = new LogPop(LayoutRoot, 400, double.NaN);
            popLog.IsOpen = true;

            // Building the UI waits for Loaded so that it runs only once the control is part of
            // the visual tree.
            this.Loaded += new RoutedEventHandler(TestPage_Loaded);
            
        }

        void TestPage_Loaded(object sender, RoutedEventArgs e)
        {
            _dataBuilder = new UserBuilder(Controls.DataBuilder.DataLevel.Account);  // 表示User数据正在初始化
            _dataBuilder.HorizontalAlignment=HorizontalAlignment.Center;
            _dataBuilder.VerticalAlignment=VerticalAlignment.Center;
            LayoutRoot.Children.Add(_dataBuilder);
            _dataBuilder.Init();


            // The handler is attached after Init starts, and it is the only path that removes the
            // builder and shows the page.
            User.Current.V2vInfoReady+=new EventHandler(dataBuilder_V2vInfoReady);
        }

        void dataBuilder_V2vInfoReady(object sender, EventArgs e)
        {
            // The builder is removed before the designer check, so the loading indicator also
            // disappears in design mode.
            LayoutRoot.Children.Remove(_dataBuilder);
            if (DesignerProperties.IsInDesignTool)
                return;
            ShowPage();
        }
        private void ShowPage()
        {
            // The Page is created lazily and reused if ShowPage runs again.
            if (_page == null)
                _page = new Page();
            _page.HeaderVisibility = Visibility.Visible;
            LayoutRoot.Children.Add(_page);
           
        }
        public Syriren.Domain.V2v2.Self Engine { get; set; }
    }
}
