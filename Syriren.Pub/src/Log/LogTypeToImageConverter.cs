/*
 * Maps a LogType value to a bitmap for data binding: Error, Event, Warn and Info each pick an
 * image path, and a bitmap is built from that relative URI. Any other LogType yields null, and
 * ConvertBack throws, so the converter serves one-way bindings only.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Windows;

namespace Syriren.Log
{
    public class LogTypeToImageConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires value to be a boxed LogType; null or any other type
            // throws here.
            LogType type = (LogType)value;
            string imageFile = null;
            switch (type)
            {
                case LogType.Error:
                    imageFile = "../images/error.png";
                    break;
                case LogType.Event:
                    imageFile = "../images/event.png";
                    break;
                case LogType.Warn:
                    imageFile = "../images/warn.png";
                    break;
                case LogType.Info:
                    imageFile = "../images/info.png";
                    break;
            }
            if (imageFile != null)
            {
                Uri imageUri = new Uri(imageFile, System.UriKind.Relative);
                BitmapImage image = new BitmapImage(imageUri);
                return image;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
