using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.IO;

namespace Syriren.Jalleza.SelfControl
{
    /// <summary>
    /// Picks a large icon for a FileNodeInfo: a drive, a folder, or a file-type icon chosen by
    /// extension. It converts one way only.
    /// </summary>
    public class FileInfoToBigImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string source = "";
            FileNodeInfo info = value as FileNodeInfo;
            if (info != null)
            {
                // The directory flag is tested first, so the drive icon is used only when both
                // DIRECTORY and DRIVE are set.
                if ((info.Flag & FileFlag.DIRECTORY) != 0)
                {
                    if ((info.Flag & FileFlag.DRIVE) != 0)
                        source = "images/drive2.png";
                    else   source = "images/folder.png";
                }
                else
                {
                    string path = info.Path;
                    // The file name is the text after the last backslash. A path with no backslash
                    // is used whole.
                    string filename = path.Substring(path.LastIndexOf('\\') + 1);
                    string ext = "";
                    // A name with no dot gets an empty extension and so the unknown icon. Only the
                    // last dot counts, so "a.tar.gz" gives "gz", which also falls to unknown.
                    if ( filename.IndexOf('.') != -1 )
                    {
                        ext = filename.Substring(filename.LastIndexOf('.') + 1);
                    }
                    // Matching ignores case, so "PDF" and "pdf" get the same icon.
                    switch (ext.ToLower())
                    {
                        case "cs":
                            source = "images/cs.png"; break;
                        case "doc":
                        case "docx":
                            source = "images/doc.png";
                            break;
                        case "exe":
                            source = "images/exe.png";
                            break;
                        case "htm":
                        case "html":
                            source = "images/htm.png";
                            break;
                        case "ini":
                            source = "images/ini.png";
                            break;
                        case "jpg":
                        case "bmp":
                            source = "images/jpg.png";
                            break;
                        case "js":
                            source = "images/js.png";
                            break;
                        case "mp3":
                            source = "images/mp3.png";
                            break;
                        case "pdf":
                            source = "images/pdf.png";
                            break;
                        case "png":
                        case "gif":
                            source = "images/png.png";
                            break;
                        case "xls":
                        case "xlsx":
                            source = "images/xls.png";
                            break;
                        case "xml":
                        case "xaml":
                            source = "images/xml.png";
                            break;
                        case "zip":
                        case "rar":
                            source = "images/zip.png";
                            break;
                        default:
                            source = "images/unknown.png";
                            break;
                    }
                }
            }
            // The URIs are relative, and every call builds a new BitmapImage.
            Uri path1 = new Uri(source, UriKind.Relative);
            BitmapImage image = new BitmapImage(path1);

            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An icon cannot be mapped back to a file, so bind this converter one way.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
