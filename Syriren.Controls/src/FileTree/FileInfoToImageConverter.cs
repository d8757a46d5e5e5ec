/*
 * Turns a bound FileNodeInfo into an image for display. It returns the node's own Icon when it has
 * one, and otherwise builds a bitmap from a relative path chosen by its flag bits. Any other value
 * gives null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Syriren.FileSystem;
using System.Windows.Media.Imaging;

namespace Syriren.Controls.FileTree
{
    public class FileInfoToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FileNodeInfo Info = value as FileNodeInfo;

            if (Info != null)
            {
                if (Info.Icon == null)
                {
                    uint flag = Info.Flag;
                    string ImageUrl;
                    // The bits are tested in this order, so a flag with both the DRIVE and
                    // DIRECTORY bits set gets the drive image, and a flag with none of the three
                    // bits falls through to the document image.
                    if ((flag & FileFlag.DRIVE) != 0)
                    {
                        ImageUrl = "images/drive.png";
                    }
                    else if ((flag & FileFlag.COMPUTER) != 0)
                    {
                        ImageUrl = "images/computer.png";
                    }
                    else if ((flag & FileFlag.DIRECTORY) != 0)
                    {
                        ImageUrl = "images/folder_closed.png";
                    }
                    else
                    {
                        ImageUrl = "images/document.png";
                    }

                    Uri Uri = new Uri(ImageUrl, UriKind.Relative);
                    return new BitmapImage(Uri);
                }
                else
                {
                    return Info.Icon;
                }
            }

            // Reached for a null value or a value of any type other than FileNodeInfo.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
