/*
 * Maps a bound bool to Visible when true and Collapsed when false, for one-way bindings; a
 * non-bool value makes the cast throw, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Syriren
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
