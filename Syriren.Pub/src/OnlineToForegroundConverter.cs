using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Syriren
{
    public class OnlineToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null counts as offline; a non-null value that is not a bool throws on the cast.
            bool b = (value == null ? false : (bool)value);
            // A new brush is created on every call.
            return (b ? (Brush)new SolidColorBrush(Colors.Blue) : (Brush)new SolidColorBrush(Colors.Gray));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
