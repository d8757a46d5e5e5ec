/*
 * Turns a bound paused flag into the image for a toggle button: a paused item shows the start
 * image and a running one the pause image. The conversion is one-way; ConvertBack always throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using Syriren.Domain.V2v2;
using System.Windows.Media.Imaging;
using Syriren.StringWrapper;

namespace Syriren.V2v.AccessPeer
{
    public class IsPausedToOperationConverter:IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The bound value must be a bool; the image paths are relative to the application.
			var isPaused = (bool)value;
			string img=null;
			if (isPaused)
				img = "images/start.png";
			else
				img = "images/pause.png";
			return new BitmapImage(new Uri(img,UriKind.Relative));
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
    }
}
