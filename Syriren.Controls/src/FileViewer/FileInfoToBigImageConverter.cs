/*
 * Picks the image shown for a FileNodeInfo in a one-way binding. An icon already set on the node
 * is returned as is. Otherwise a relative image path is chosen from the drive and folder flags, or
 * for plain files from the extension, and a BitmapImage is built from that path. ConvertBack
 * always throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows;
using Syriren.FileSystem;

namespace Syriren.Controls.FileViewer
{
    public class FileInfoToBigImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = "";
            // `as` yields null for any other type, so such values skip every branch below and str
            // stays empty.
            FileNodeInfo fi = value as FileNodeInfo;
            if (fi != null)
            {
                // A node's own icon takes priority over every built-in image, including the folder
                // and drive images.
                if (fi.Icon != null)
                    return fi.Icon;
                if ((fi.Flag & FileFlag.DIRECTORY) != 0)
                {
                    // DRIVE is tested only inside the DIRECTORY branch, so a node gets the drive
                    // image only when both flags are set.
                    if ((fi.Flag & FileFlag.DRIVE) != 0)
                        str = "images/drive2.png";
                    else
                        str = "images/folder.png";
                }
                else
                {
                    string name = fi.Path;
                    // Keeps the text after the last backslash, for example "C:\docs\a.tar.gz"
                    // gives "a.tar.gz". With no backslash, LastIndexOf returns -1, and -1 + 1 = 0
                    // keeps the whole path.
                    string name2 = name.Substring(name.LastIndexOf('\\') + 1);

                    string ext = "";
                    if (name2.IndexOf('.') != -1)
                    {
                        // Takes the text after the last dot, so "a.tar.gz" gives "gz". A name
                        // ending in a dot gives an empty extension, which falls to the default
                        // image.
                        ext = name2.Substring(name2.LastIndexOf('.') + 1);
                    }
                    // Lower-casing makes the match case-insensitive, so "REPORT.DOCX" maps to
                    // doc.png.
                    switch (ext.ToLower())
                    {
                        case "cs":
                            str = "images/cs.png";
                            break;
                        case "doc":
                        case "docx":
                            str = "images/doc.png";
                            break;
                        case "exe":
                            str = "images/exe.png";
                            break;
                        case "htm":
                        case "html":
                            str = "images/htm.png";
                            break;
                        case "ini":
                            str = "images/ini.png";
                            break;
                        case "jpg":
                        case "bmp":
                            str = "images/jpg.png";
                            break;
                        case "js":
                            str = "images/js.png";
                            break;
                        case "mp3":
                            str = "images/mp3.png";
                            break;
                        case "pdf":
                            str = "images/pdf.png";
                            break;
                        case "png":
                        case "gif":
                            str = "images/png.png";
                            break;
                        case "xls":
                        case "xlsx":
                            str = "images/xls.png";
                            break;
                        case "xml":
                        case "xaml":
                            str = "images/xml.png";
                            break;
                        case "zip":
                        case "rar":
                            str = "images/zip.png";
                            break;
                        // Unlisted extensions and names without a dot share the generic image.
                        default:
                            str = "images/unknown.png";
                            break;
                    }
                }
            }
            Uri uri = new Uri(str, UriKind.Relative);
            // A new BitmapImage is created on every call, because nothing is cached between
            // conversions.
            BitmapImage source = new BitmapImage(uri);
            return source;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
