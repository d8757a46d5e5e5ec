/*
 * Picks the large icon for a file-system node shown in a WPF binding. It returns the node's own
 * Icon when it has one. Otherwise it picks a path from the node's flags, or from its file
 * extension, and loads it as a BitmapImage. Directories and drives get fixed icons. Files with a
 * known extension get a per-extension image, and all other files get a default image. It converts
 * one way only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;
using Syriren.Resources.Lang;

namespace Syriren.Controls
{
    /// <summary>
    /// 将FileNodeInfo中的IsDir和IsDrive转换为相应的ICON
    /// </summary>
    public class FileInfoToBigImageConverter : IValueConverter
    {
        /// <summary>
        /// 通过FileNodeInfo中的IsDir和IsDrive转换为相应的ICON
        /// </summary>
        /// <param name="value">FileNodeInfo</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>转换之后ICON的BitmapImage</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays empty when the value is not a FileNodeInfo (including null), and that empty
            // string is still passed to the Uri below.
            string sIcon = "";
            var node = value as FileSystem.FileNodeInfo;
            if (node != null)
            {
                // A preset Icon takes priority over all flag and extension logic.
                if (node.Icon != null)
                    return node.Icon;

                // DRIVE is only looked at inside the DIRECTORY branch, so a node must carry both
                // flags to get the drive icon; DRIVE alone falls through to the file branch.
                if ((node.Flag & FileSystem.FileFlag.DIRECTORY) != 0)
                {
                    if ((node.Flag & FileSystem.FileFlag.DRIVE) != 0)
                        sIcon = "/images/file_icon2/drive.png";
                    else
                        sIcon = "/images/file_icon2/folder.png";
                }
                else
                {
                    string sPath = node.Path;
                    // If there is no backslash, LastIndexOf gives -1 and the +1 makes it 0, so the
                    // whole path is used as the name. For example, "C:\docs\Report.DOCX" gives
                    // "Report.DOCX".
                    string sName = sPath.Substring(sPath.LastIndexOf('\\') + 1);
                    string sExt = "";
                    // Only the text after the last dot counts. "a.tar.gz" gives "gz", ".gitignore"
                    // gives "gitignore", and "file." gives "", which goes to the default icon.
                    if (sName.IndexOf('.') != -1)
                    {
                        // Lower-casing makes the match case-insensitive, so "Report.DOCX" gives
                        // "docx" and matches its case label.
                        sExt = sName.Substring(sName.LastIndexOf('.') + 1).ToLower();
                    }
                    else
                    {
                        sExt = "";
                    }
                    // Every extension listed here is turned straight into a file name under
                    // file_icon1. Adding a case therefore also needs a PNG of exactly that
                    // lower-case name in that folder.
                    switch (sExt)
                    {
                        case "ac3":
                        case "ace":
                        case "ade":
                        case "adp":
                        case "ai":
                        case "aiff":
                        case "au":
                        case "avi":
                        case "bat":
                        case "bin":
                        case "bmp":
                        case "bup":
                        case "cab":
                        case "cat":
                        case "chm":
                        case "css":
                        case "cue":
                        case "dat":
                        case "dcr":
                        case "der":
                        case "dic":
                        case "divx":
                        case "diz":
                        case "dll":
                        case "doc":
                        case "docx":
                        case "dwg":
                        case "dwt":
                        case "emf":
                        case "exc":
                        case "fon":
                        case "gif":
                        case "hlp":
                        case "html":
                        case "ifo":
                        case "inf":
                        case "ini":
                        case "ins":
                        case "ip":
                        case "iso":
                        case "isp":
                        case "java":
                        case "jfif":
                        case "jpeg":
                        case "jpg":
                        case "log":
                        case "m4a":
                        case "mid":
                        case "mmf":
                        case "mmm":
                        case "mov":
                        case "mp2":
                        case "mp2v":
                        case "mp3":
                        case "mp4":
                        case "mpe":
                        case "mpeg":
                        case "mpg":
                        case "mpv2":
                        case "nfo":
                        case "pdd":
                        case "pdf":
                        case "php":
                        case "png":
                        case "ppt":
                        case "pptx":
                        case "psd":
                        case "rar":
                        case "reg":
                        case "rtf":
                        case "scp":
                        case "theme":
                        case "tif":
                        case "tiff":
                        case "tlb":
                        case "ttf":
                        case "txt":
                        case "uis":
                        case "url":
                        case "vbs":
                        case "vcr":
                        case "vob":
                        case "wav":
                        case "wba":
                        case "wma":
                        case "wmv":
                        case "wpl":
                        case "wri":
                        case "wtx":
                        case "xls":
                        case "xlsx":
                        case "xml":
                        case "xsl":
                        case "zap":
                        case "zip":
                            // The icon path is built from the extension itself, for example "docx"
                            // gives "/images/file_icon1/docx.png".
                            sIcon = "/images/file_icon1/" + sExt + ".png";
                            break;
                        default:
                            // Any extension not in the list, and an empty extension, uses the
                            // shared default image from the file_icon2 set.
                            sIcon = "/images/file_icon2/default.png";
                            break;
                    }
                }
            }
            // The path is relative, so it is resolved against the application's own resources
            // rather than the file system. A new BitmapImage is created on every call.
            Uri fileUri = new Uri(sIcon, UriKind.Relative);
            BitmapImage result = new BitmapImage(fileUri);
            return result;
        }

        /// <summary>
        /// Only the forward direction is supported, so this converter suits one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A TwoWay binding that tries to write back through this converter will get this
            // exception.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
