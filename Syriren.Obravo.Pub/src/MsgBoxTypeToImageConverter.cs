/*
 * Picks an image for a Log.LogType value in a WPF binding: success and info show the ok image,
 * warning and failure the error image, and any other value also gets the ok image. Images load
 * from a component path inside the Syriren.Obravo.Pub assembly, and conversion runs one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace Syriren 
{
    public class MsgBoxTypeToImageConverter : IValueConverter 
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) 
        {
            string img;

            // Unboxing throws if value is null or is not a boxed Log.LogType.
            switch ((Log.LogType)value) 
            {
                case Log.LogType.Success:
                case Log.LogType.Info:
                    img = "images/MsgBox_ok.png";
                    break;

                case Log.LogType.Warning:
                case Log.LogType.Failure:
                    img = "images/MsgBox_error.png";
                    break;

                default:
                    img = "images/MsgBox_ok.png"; 
                    break;

            }

            // Pack-style path resolving the image inside the Syriren.Obravo.Pub assembly.
            img = "/Syriren.Obravo.Pub;Component/" + img;

            return new BitmapImage(new Uri(img, UriKind.Relative));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) 
        {
            // Any binding that pushes a value back through this converter throws here.
            throw new NotImplementedException();
        }

    }
}
