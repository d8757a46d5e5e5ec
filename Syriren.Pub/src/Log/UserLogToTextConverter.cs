/*
 * Turns a LogItem into one display line for data binding: a prefix chosen by the item's LogType,
 * followed by its message. Anything that is not a LogItem yields null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Syriren.Log
{
    /// <summary>
    /// 用特定的形式输出LOG
    /// </summary>
    public class UserLogToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LogItem  item = value as LogItem;
            if (item != null)
            {
                string text;
                // For example, a Warning item with message "disk full" becomes "Warning: disk
                // full". A type outside the four cases gets no prefix.
                switch (item.Type)
                {
                    case LogType.Error:
                        text = "Error: ";
                        break;
                    case LogType.Tip:
                        text = "Tip: ";
                        break;
                    case LogType.Inform:
                        text = "Inform: ";
                        break;
                    case LogType.Warning:
                        text = "Warning: ";
                        break;
                    default:
                        text = string.Empty;
                        break;
                }
                // A null Message concatenates as empty, which leaves just the prefix, such as
                // "Error: ".
                text += item.Message;
                return text;
            }
            else
                return null;
        }
        /// <summary>
        /// Always throws, so the converter works only from source to target.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
