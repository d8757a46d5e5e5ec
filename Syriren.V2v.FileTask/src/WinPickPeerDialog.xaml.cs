/*
 * Child window that lets the user pick one or more peers from the current user's sorted peer list.
 * OK, Enter or a double-click closes it with DialogResult true, while Cancel or Escape closes it
 * with false, and the caller then reads Value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Syriren.Controls;
using System.ComponentModel;
using Syriren.V2v.Resources;

namespace Syriren.V2v.FileTask
{
    public partial class WinPickPeerDialog : SyrirenChildWindow
    {
        /// <summary>
        /// Builds a new list from the wrap box selection on every read, so later selection changes
        /// do not alter a list already returned.
        /// </summary>
        public List<Member> Value
        {
            get
            {
                List<Member> ret = new List<Member>();

                foreach (Member p in this.wbPeers.SelectedItems)
                {
                    ret.Add(p);
                }
                return ret;
            }
        }



        public WinPickPeerDialog()
        {
            InitializeComponent();

            // In the designer, construction stops here, before binding to User.Current.
            if (DesignerProperties.IsInDesignTool) return;

            MouseWheelHelper.AddClient(this.wbPeers);
            this.wbPeers.ItemsSource = User.Current.SortedPeers;
            this.wbPeers.ItemDoubleClick += new System.EventHandler<WrapBoxItemDoubleClickEventArgs>(wbPeers_ItemDoubleClick);

            this.Title = Strings.selectdestination;

        }

        void wbPeers_ItemDoubleClick(object sender, WrapBoxItemDoubleClickEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Handled is set for every key, not only for Enter and Escape.
        /// </summary>
        private void ChildWindow_KeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            if (e.Key == Key.Enter)
            {
                OKButton_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                CancelButton_Click(null, null);
            }
        }

    }
}
