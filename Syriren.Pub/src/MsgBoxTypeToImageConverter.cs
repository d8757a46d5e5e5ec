/*
 * Maps a LogType to a message-box icon for binding. Error and Warning get the error image, and
 * every other value gets the ok image, loaded as a BitmapImage from a relative component path.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;
using Syriren.Log;

namespace Syriren
{
    public class MsgBoxTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string url;
            // The value must be a boxed LogType; null or another type makes this cast throw.
            switch ((LogType)value)
            {
                case LogType.Error:
                case LogType.Warning:
                    url = "images/MsgBox_error.png";
                    break;
                case LogType.Inform:
                case LogType.Tip:
                    url = "images/MsgBox_ok.png";
                    break;
                default:
                    url = "images/MsgBox_ok.png";
                    break;
            }
            // Pack-style relative path into the Syriren.Obravo.Pub assembly, e.g.
            // "/Syriren.Obravo.Pub;Component/images/MsgBox_ok.png".
            url = "/Syriren.Obravo.Pub;Component/" + url;
            // Each call creates a new BitmapImage with a relative Uri.
            return new BitmapImage(new Uri(url, UriKind.Relative));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
