/*
 * Asks how to resolve a name clash. Each button stores its choice in Result before setting
 * DialogResult, and callers read Result in their Closed handler. With ReplaceCancel the Rename
 * button is collapsed, so only Replace and Cancel remain.
 */
using Syriren.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Syriren.V2v.AccessPeer
{
    public partial class WinReplace : SyrirenChildWindow
    {
        public WinReplaceResult Result { get; set; }

        public WinReplace(WinReplaceButton buttonType)
        {
            InitializeComponent();
            if (buttonType == WinReplaceButton.ReplaceCancel)
            {
                btnRename.Visibility = Visibility.Collapsed;
            }
        }

        private void btnReplace_Click(object sender, RoutedEventArgs e)
        {
            Result = WinReplaceResult.Replace;
            DialogResult = true;
        }

        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            Result = WinReplaceResult.Rename;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel sets DialogResult to false, while Replace and Rename set it to true.
            Result = WinReplaceResult.Cancel;
            DialogResult = false;
        }
    }
}
