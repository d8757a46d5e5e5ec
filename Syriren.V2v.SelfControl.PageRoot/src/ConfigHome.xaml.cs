/*
 * Code-behind for a list of home entries that forwards a click to the shared Page, turning the
 * clicked element's Tag into a Commands value and launching that view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace Syriren.V2v
{
    public partial class ConfigHome : UserControl
    {
        public ConfigHome()
        {
            InitializeComponent();
            // Registers the list with MouseWheelHelper so it takes part in mouse-wheel handling.
            MouseWheelHelper.AddClient(this.homeList);
        }


        private void HomeListBoxItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                // The Tag must hold a Commands name, matched without regard to case, or Enum.Parse
                // throws.
                Page.Commands command = (Page.Commands)Enum.Parse(typeof(Page.Commands), fe.Tag as string, true);;
                Page.Current.LaunchApp(command);
            }
        }
    }
}
