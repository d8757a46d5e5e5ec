using System;
using System.Globalization;

namespace Syriren.V2v.FileTask
{
    /// <summary>
    /// A progress as the task list shows it ("25.0%", or empty before anything is known), with its value 0..1.
    /// Two progresses are equal when they show the same text, so a file at 100% equals Finished.
    /// </summary>
    public class ProgressString : IComparable
    {
        public static readonly ProgressString Empty = new ProgressString(string.Empty);
        public static readonly ProgressString Finished = new ProgressString(1.0);

        private readonly string _str;
        private readonly double _value;

        public ProgressString(double value)
        {
            _value = Math.Max(0, Math.Min(1, value));
            _str = (_value * 100).ToString("F1", CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>A text such as "25.0%"; one that is no percentage has the value 0.</summary>
        public ProgressString(string text)
        {
            _str = text ?? string.Empty;
            double percent;
            if (double.TryParse(_str.TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out percent))
                _value = Math.Max(0, Math.Min(1, percent / 100));
        }

        public double NumberValue
        {
            get { return _value; }
        }

        public override string ToString()
        {
            return _str;
        }

        public int CompareTo(object obj)
        {
            ProgressString other = obj as ProgressString;
            return other == null ? 1 : _value.CompareTo(other._value);
        }

        public override bool Equals(object obj)
        {
            ProgressString other = obj as ProgressString;
            return !ReferenceEquals(other, null) && other._str == _str;
        }

        public override int GetHashCode()
        {
            return _str.GetHashCode();
        }

        public static bool operator ==(ProgressString a, ProgressString b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(ProgressString a, ProgressString b)
        {
            return !(a == b);
        }
    }
}
