using System;


using System.Windows;

using System.Windows.Controls;


using System.Windows.Ink;





using System.Globalization;

using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


using System.IO.IsolatedStorage;
using System.Xml.Linq;using System.ComponentModel;




namespace Syriren.Log
{
    /// <summary>
    /// Used for structuring log message.
    /// </summary>
    public class LogTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Throws if value is not a boxed DateTime, including null. Example: 14:03:07.5 renders as
        /// "14:03:07.500".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime time = (DateTime)value;
            // Twenty-four-hour clock with milliseconds and no date, so entries from different days
            // look alike.
            return String.Format("{0:HH:mm:ss.fff}", time);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
