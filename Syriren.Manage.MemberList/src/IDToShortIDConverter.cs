using System;
using System.Windows.Data;

namespace Syriren.Manage.MemberList
{
    public class IDToShortIDConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = (value as string);
            // Drops everything from the last dot on, for example "alice.team.net" becomes
            // "alice.team". Null or dotless strings pass through unchanged.
            if (s != null && s.IndexOf('.') != -1)
                return s.Substring(0, s.LastIndexOf('.'));
            else
                return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
