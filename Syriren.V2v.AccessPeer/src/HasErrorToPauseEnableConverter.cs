/*
 * Inverts a boxed bool for a binding, so true becomes false and false becomes true, letting an
 * error flag disable a control.
 */
using System;
using System.Windows.Data;

namespace Syriren.V2v.AccessPeer
{
    public class HasErrorToPauseEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
