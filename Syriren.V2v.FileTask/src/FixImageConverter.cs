/*
 * Binding converter that ignores its input and returns a new bitmap of the fixed relative image
 * images/Task_computer.png each time; ConvertBack throws, so it fits one-way bindings only.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Windows.Controls.Primitives;

namespace Syriren.V2v.FileTask
{
     public class FixImageConverter : IValueConverter
     {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Uri uri = new Uri("images/Task_computer.png", UriKind.Relative);
            return new BitmapImage(uri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
     }
}
