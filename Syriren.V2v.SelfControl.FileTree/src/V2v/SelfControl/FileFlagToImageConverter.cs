/*
 * Picks a WPF bitmap for a uint bit flag by testing the drive, computer and directory bits in that
 * order, falling back to a document image; converting back is not supported.
 */
namespace Syriren.V2v.SelfControl
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// 文件夹枚举表型暂时结构转换类
	/// FileFlag 文件标志
	/// </summary>
	public class FileFlagToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a boxed uint, because any other boxed type makes this unboxing
			// cast throw.
			uint flag = (uint)value;
			string image;

			// The first match wins, so a flag with both the DRIVE and DIRECTORY bits set shows the
			// drive image.
			if ((flag & FileFlag.DRIVE) != 0)
			{
				image = "images/drive.png";
			}
			else if ((flag & FileFlag.COMPUTER) != 0)
			{
				image = "images/computer.png";
			}
			else if ((flag & FileFlag.DIRECTORY) != 0)
			{
				image = "images/folder_closed.png";
			}
            else
			{
				image = "images/document.png";
			}

			Uri uri = new Uri(image, UriKind.Relative);
			BitmapImage img = new BitmapImage(uri);
			return img;
		}

		public object ConvertBack(
			   object value,
			   Type targetType,
			   object parameter,
			   CultureInfo culture)
		{
			//摘要:
			// NotSupportedException: Cannot convert back
			throw new NotSupportedException("Cannot convert back");
		}
	}
}
