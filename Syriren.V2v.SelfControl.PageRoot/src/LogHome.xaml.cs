using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syriren.V2v
{
    /// <summary>
    /// The menu's LogHome page: like ConfigHome, a list whose items name the log pages by their Commands tag.
    /// </summary>
    public partial class LogHome : UserControl
    {
        public LogHome()
        {
            InitializeComponent();
            MouseWheelHelper.AddClient(this.logList);
        }

        private void LogListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                Page.Commands command = (Page.Commands)Enum.Parse(typeof(Page.Commands), fe.Tag as string, true);
                Page.Current.LaunchApp(command);
            }
        }
    }
}
