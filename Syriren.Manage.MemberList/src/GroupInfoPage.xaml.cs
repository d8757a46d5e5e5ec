/*
 * Displays the current user's group details on a page: the constructor loads the XAML layout,
 * copies its named elements into fields, then binds the page to the current user's group so the
 * text blocks fill from that object.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.Manage.MemberList
{
    public class GroupInfoPage : System.Windows.Controls.UserControl
    {
        internal System.Windows.Media.Animation.Storyboard FakeIn;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.ScrollViewer scroll;
        internal System.Windows.Controls.TextBlock tbGroupName;
        internal System.Windows.Controls.TextBlock tbMaxUserCount;
        internal System.Windows.Controls.TextBlock tbCurrentUserCount;
        internal System.Windows.Controls.TextBlock tbAdminID;
        internal System.Windows.Controls.TextBlock tbStartTime;
        internal System.Windows.Controls.TextBlock tbStopTime;
        internal System.Windows.Controls.TextBlock tbUin;
        internal System.Windows.Controls.TextBlock tbSuffix;
        internal System.Windows.Controls.TextBlock tbEmail;
        internal System.Windows.Controls.TextBlock tbIntroduction;
        /// <summary>
        /// Guards InitializeComponent so the layout loads only once; any later call returns early.
        /// </summary>
        private bool _contentLoaded;

        public GroupInfoPage()
        {
            this.InitializeComponent();
            // Binds the whole page to the current user's group, so it must already be set when the
            // page is built; later changes to User.Current.Group do not rebind.
            this.DataContext = User.Current.Group;
        }

        /// <summary>
        /// Each FindName result is cast to the field's type, so a missing name leaves that field
        /// null, while an element of another type throws.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/Syriren.Manage.MemberList;component/GroupInfoPage.xaml", System.UriKind.Relative));
            this.FakeIn = ((System.Windows.Media.Animation.Storyboard)(this.FindName("FakeIn")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.scroll = ((System.Windows.Controls.ScrollViewer)(this.FindName("scroll")));
            this.tbGroupName = ((System.Windows.Controls.TextBlock)(this.FindName("tbGroupName")));
            this.tbMaxUserCount = ((System.Windows.Controls.TextBlock)(this.FindName("tbMaxUserCount")));
            this.tbCurrentUserCount = ((System.Windows.Controls.TextBlock)(this.FindName("tbCurrentUserCount")));
            this.tbAdminID = ((System.Windows.Controls.TextBlock)(this.FindName("tbAdminID")));
            this.tbStartTime = ((System.Windows.Controls.TextBlock)(this.FindName("tbStartTime")));
            this.tbStopTime = ((System.Windows.Controls.TextBlock)(this.FindName("tbStopTime")));
            this.tbUin = ((System.Windows.Controls.TextBlock)(this.FindName("tbUin")));
            this.tbSuffix = ((System.Windows.Controls.TextBlock)(this.FindName("tbSuffix")));
            this.tbEmail = ((System.Windows.Controls.TextBlock)(this.FindName("tbEmail")));
            this.tbIntroduction = ((System.Windows.Controls.TextBlock)(this.FindName("tbIntroduction")));
        }
    }
}
