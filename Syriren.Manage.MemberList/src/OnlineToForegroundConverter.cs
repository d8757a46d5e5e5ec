using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Syriren.Manage.MemberList
{
    public class OnlineToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or false value gives gray; only true gives blue. A value that is not bool
            // throws InvalidCastException.
            if (((bool?)value) ?? false)
                return new SolidColorBrush(Colors.Blue);
            else
                return new SolidColorBrush(Colors.Gray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
