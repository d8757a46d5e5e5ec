using System.Windows;
using Syriren.Controls;
using Syriren.V2v.AccessPeer;

namespace Syriren.V2v
{
    /// <summary>
    /// Asks before the V2v page signs out (Page.hybLogout_Click): OK closes with DialogResult true; "don't ask again"
    /// keeps SettingKey.DoNotConfirmLogOut, which the page reads before it asks.
    /// </summary>
    public partial class WinLogOutConfirm : SyrirenChildWindow
    {
        public WinLogOutConfirm()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (cbDoNotConfirm.IsChecked == true)
                Setting.Set(SettingKey.DoNotConfirmLogOut, true);
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
