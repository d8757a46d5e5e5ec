using System;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;

namespace Syriren.StringWrapper
{
    /// <summary>
    /// So sánh với size string dạng "4.2GB"
    /// </summary>
    public class SizeString : IComparable
    {
        /// <summary>No size shown.</summary>
        public static readonly SizeString Empty = new SizeString(string.Empty);

        string _str;
        public SizeString(string s)
        {
            _str = s;
        }
        public override string ToString()
        {
            return _str;
        }

        /// <summary>The size (or speed, "1.5KB/s") in bytes; 0 for an empty text.</summary>
        public double Bytes
        {
            get { return Tools.StrSize2Byte(_str ?? string.Empty); }
        }
        public int CompareTo(object obj)
        {
            try
            {
                // Math.Sign folds the byte difference to -1, 0 or 1, so a difference too large for
                // int cannot overflow the result; ArgumentException from either side makes this
                // instance sort first.
                return Math.Sign(Tools.StrSize2Byte(_str) - Tools.StrSize2Byte((obj as SizeString)._str));
            }
            catch (ArgumentException)
            {
                return -1;
            }            
        }
        /// <summary>
        /// Lets plain strings be assigned where a SizeString is expected.
        /// </summary>
        public static implicit operator SizeString(string s)
        {
            return new SizeString(s);
        }
    }
}
