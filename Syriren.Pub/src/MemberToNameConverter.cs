using System;
using System.Windows.Data;

namespace Syriren
{
    public class MemberToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Member arrives as null; GetMemberName decides what to show for
            // it.
            Member m = value as Member;
            return Syriren.Tools.GetMemberName(m);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
