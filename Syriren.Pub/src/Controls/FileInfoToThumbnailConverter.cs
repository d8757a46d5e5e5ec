/*
 * Binding converter that shows a file node's thumbnail, falling back to a bundled unknown-file
 * image; it converts one way only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Syriren.FileSystem;

namespace Syriren.Controls
{
    public class FileInfoToThumbnailConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            string path = "/images/unknown.png";
            FileNodeInfo fi = value as FileNodeInfo;
            if (fi != null)
            {
                if (fi.Thumbnail != null) return fi.Thumbnail;
            }
            // Builds a relative component URI into the Syriren.Controls.FileBox assembly's images;
            // a new BitmapImage is created on every fallback, including for null or
            // non-FileNodeInfo values.
            path = "/Syriren.Controls.FileBox;Component"+path;
            Uri url = new Uri(path, UriKind.Relative);
            // Ressource Image
            var image =
                    new BitmapImage(url);

            return image;
        }

        // This converter is not designed to be used in TwoWay binding.
        public object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
