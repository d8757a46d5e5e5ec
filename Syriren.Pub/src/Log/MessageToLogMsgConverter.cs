/*
 * Turns a bound string into a log line by putting the current local time in front of it. A null or
 * non-string value converts to null, and converting back always throws NotSupportedException.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows;
using System.Globalization;

namespace Syriren.Log
{
    public class MessageToLogMsgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string msg=value as string;
            if(msg!=null){
                // The time is taken when the binding converts, not when the message was made.
                // ToLongTimeString uses the thread's current culture, not the culture argument.
                DateTime t = DateTime.Now.ToLocalTime();
                msg = t.ToLongTimeString() + " " + msg;
                return msg;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
