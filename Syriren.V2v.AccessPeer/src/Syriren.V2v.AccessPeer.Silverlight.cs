/*
 * Wraps a size text so that sorting compares the values UtilClass.StrSize2Byte returns for it, not
 * the raw characters.
 */
namespace Syriren.V2v.AccessPeer
{
    public class SizeString : System.IComparable
    {
        // for datagrid column compare
        private string _str;

        public SizeString(string s)
        {
            _str = s;
        }

        public override string ToString()
        {
            return _str;
        }

        public int CompareTo(object obj)
        {
            try
            {
                // The sign of the difference orders the two sizes: negative if this one is
                // smaller, zero if they are equal.
                return
                   (int)(
                       UtilClass.StrSize2Byte(_str) -
                       UtilClass.StrSize2Byte((obj as SizeString)._str)
                   );
            }
            catch (System.ArgumentException)
            {
                // If the conversion throws ArgumentException, this instance sorts first.
                return -1;
            }

        }
    }

}
