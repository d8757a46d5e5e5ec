// A small page for the Silverlight stand-in's tests: its XAML is compiled by the XAML build step (build/Xaml.targets).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syriren.Tests.SilverlightStandIn
{
    public partial class TestPanel : UserControl
    {
        public int Clicks;

        public TestPanel()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Clicks++;
            status.Text = "clicked " + Clicks;
        }
    }

    public class UpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return value == null ? null : value.ToString().ToUpperInvariant(); }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }
}
