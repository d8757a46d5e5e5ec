/*
 * Shows one screen at a time in LayoutRoot, choosing between the login form and the management
 * view by login state. LoadPage keeps one shared page: the first call only creates it, and later
 * calls swap content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Data;

namespace Syriren.Manage
{
    public partial class Page : UserControl
    {
        public static Page syrirenPage;
        
        public Page()
        {
            InitializeComponent();
            this.Loaded += delegate
            {
                if(CheckLogin())
                {
                    // The peer is fetched first because its guin selects the group.
                    Peer p = Syriren.Data.Ajax.GetPeerInfo(this,Cache.myInfo.uin,true);
                    Group g = Syriren.Data.Ajax.GetGroupInfo(this,p.guin,true);
                    SetContent(new Manage());
                }
            };

        }
        public static Page LoadPage(FrameworkElement fe)
        {
            if (syrirenPage == null)
            {
                // Here fe is ignored, because the Loaded handler picks Login or Manage itself.
                syrirenPage = new Page();
            }
            else
            {
                // A null element means the management view.
                if (fe == null) fe = new Manage();
                syrirenPage.SetContent(fe);
            }
            return syrirenPage;
        }

        private void SetContent(FrameworkElement fe)
        {
            LayoutRoot.Children.Clear();
            LayoutRoot.Children.Add(fe);
        }
        public bool CheckLogin()
        {
            if (Cache.myInfo.state == UserStatus.UnLogin)
            {
                SetContent(new Login());
                return false;
            }
            return true;
        }
    }

}
