/*
 * Turns icon values into ImageSource objects and loads two fixed icons when the type initializes.
 */
using System.Windows.Media;
using System;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Syriren
{
    public class Images
    {
        public static ImageSource correct = Get("images/icon_042.png");
        public static ImageSource wrong = Get("images/icon_043.png");
        /// <summary>
        /// A BitmapImage is returned as is, a string becomes a relative-URI image, and null or any
        /// other value falls back to images/logo.png.
        /// </summary>
        public static ImageSource Get(object icon)
        {
            if (icon is BitmapImage) return icon as BitmapImage;

            string url = icon as string;
            if (url == null) url = "images/logo.png";

            
            return new BitmapImage(new Uri(url,UriKind.Relative));  
        }
    }
}
