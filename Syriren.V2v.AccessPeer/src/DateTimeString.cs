using System;

namespace Syriren.V2v.AccessPeer
{
    /// <summary>
    /// A time shown as text that sorts by the time itself.
    /// </summary>
    public class DateTimeString : IComparable
    {
        public DateTime Value { get; private set; }

        public DateTimeString(DateTime value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public int CompareTo(object obj)
        {
            DateTimeString other = obj as DateTimeString;
            return other == null ? 1 : Value.CompareTo(other.Value);
        }
    }
}
