/*
 * One-way binding converter that turns a Member into the text from Tools.GetMemberLongName3 and
 * any other value, null included, into an empty string; ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Syriren.V2v.FileTask
{
    public class MemberToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Member member = value as Member;
            if (member != null)
            {
                return Tools.GetMemberLongName3(member);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    
    }
}
