/*
 * Maps a boxed bool to a WPF Visibility value for bindings: true gives Visible, and false gives
 * Collapsed, which also frees the element's layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Syriren.V2v.AccessPeer
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type throws on this cast.
            if ((bool)value)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
