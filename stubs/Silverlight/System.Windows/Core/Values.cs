// Silverlight stand-in: the value types and enums of System.Windows (Thickness, Point, Size, Rect, GridLength,
// Duration, Visibility, ...). Not Silverlight's code: plain values.
using System.Globalization;

namespace System.Windows
{
    public enum Visibility { Visible = 0, Collapsed = 1 }
    public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2, Stretch = 3 }
    public enum VerticalAlignment { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }
    public enum TextWrapping { Wrap = 2, NoWrap = 1 }
    public enum TextAlignment { Center = 0, Left = 1, Right = 3, Justify = 2 }
    public enum TextTrimming { None = 0, WordEllipsis = 2 }
    public enum FlowDirection { LeftToRight = 0, RightToLeft = 1 }
    public enum GridUnitType { Auto = 0, Pixel = 1, Star = 2 }
    public enum DurationType { Automatic, TimeSpan, Forever }
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    /// <summary>
    /// Thickness defines no == or != operator and no Equals override here, unlike Silverlight,
    /// which has both; Equals falls back to the field-by-field ValueType comparison. The same holds
    /// for CornerRadius below.
    /// </summary>
    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom); }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft)
        { TopLeft = topLeft; TopRight = topRight; BottomRight = bottomRight; BottomLeft = bottomLeft; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public override bool Equals(object o) { return o is Point && (Point)o == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y); }
    }

    public struct Size
    {
        /// <summary>
        /// A negative width or height is stored as given, unlike Silverlight, whose Size throws
        /// ArgumentException for it. The Width and Height setters take negative values too, and a
        /// negative Width then makes IsEmpty true.
        /// </summary>
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty { get { return new Size(double.NegativeInfinity, double.NegativeInfinity); } }
        public bool IsEmpty { get { return Width < 0; } }
        public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
        public override bool Equals(object o) { return o is Size && (Size)o == this; }
        public override int GetHashCode() { return Width.GetHashCode() ^ Height.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height); }
    }

    public struct Rect
    {
        private double _x, _y, _w, _h;
        /// <summary>
        /// A negative width or height is accepted without a check, unlike Silverlight, which throws
        /// ArgumentException; the Width and Height setters and the Point-and-Size constructor below
        /// behave the same way. A rectangle with a negative width counts as empty here, so Right
        /// and Bottom give negative infinity, Contains gives false and Intersect yields Empty.
        /// </summary>
        public Rect(double x, double y, double width, double height) { _x = x; _y = y; _w = width; _h = height; }
        public Rect(Point point1, Point point2)
        {
            _x = Math.Min(point1.X, point2.X); _y = Math.Min(point1.Y, point2.Y);
            _w = Math.Abs(point2.X - point1.X); _h = Math.Abs(point2.Y - point1.Y);
        }
        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public double X { get { return _x; } set { _x = value; } }
        public double Y { get { return _y; } set { _y = value; } }
        public double Width { get { return _w; } set { _w = value; } }
        public double Height { get { return _h; } set { _h = value; } }
        public double Left { get { return _x; } }
        public double Top { get { return _y; } }
        public double Right { get { return IsEmpty ? double.NegativeInfinity : _x + _w; } }
        public double Bottom { get { return IsEmpty ? double.NegativeInfinity : _y + _h; } }
        public static Rect Empty { get { return new Rect { _x = double.PositiveInfinity, _y = double.PositiveInfinity, _w = double.NegativeInfinity, _h = double.NegativeInfinity }; } }
        public bool IsEmpty { get { return _w < 0; } }
        public bool Contains(Point point) { return !IsEmpty && point.X >= _x && point.X <= _x + _w && point.Y >= _y && point.Y <= _y + _h; }
        public void Intersect(Rect rect)
        {
            if (IsEmpty || rect.IsEmpty) { this = Empty; return; }
            double l = Math.Max(Left, rect.Left), t = Math.Max(Top, rect.Top);
            double r = Math.Min(Right, rect.Right), b = Math.Min(Bottom, rect.Bottom);
            if (r < l || b < t) { this = Empty; return; }
            _x = l; _y = t; _w = r - l; _h = b - t;
        }
        public void Union(Rect rect)
        {
            if (IsEmpty) { this = rect; return; }
            if (rect.IsEmpty) return;
            double l = Math.Min(Left, rect.Left), t = Math.Min(Top, rect.Top);
            double r = Math.Max(Right, rect.Right), b = Math.Max(Bottom, rect.Bottom);
            _x = l; _y = t; _w = r - l; _h = b - t;
        }
        public static bool operator ==(Rect a, Rect b) { return a._x == b._x && a._y == b._y && a._w == b._w && a._h == b._h; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object o) { return o is Rect && (Rect)o == this; }
        public override int GetHashCode() { return _x.GetHashCode() ^ _y.GetHashCode() ^ _w.GetHashCode() ^ _h.GetHashCode(); }
    }

    public struct GridLength
    {
        private readonly double _value;
        private readonly GridUnitType _type;
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { _value = value; _type = type; }
        public static GridLength Auto { get { return new GridLength(1.0, GridUnitType.Auto); } }
        public double Value { get { return _value; } }
        public GridUnitType GridUnitType { get { return _type; } }
        public bool IsAbsolute { get { return _type == GridUnitType.Pixel; } }
        public bool IsAuto { get { return _type == GridUnitType.Auto; } }
        public bool IsStar { get { return _type == GridUnitType.Star; } }
        public static bool operator ==(GridLength a, GridLength b) { return a._value == b._value && a._type == b._type; }
        public static bool operator !=(GridLength a, GridLength b) { return !(a == b); }
        public override bool Equals(object o) { return o is GridLength && (GridLength)o == this; }
        public override int GetHashCode() { return _value.GetHashCode() ^ (int)_type; }
        public override string ToString()
        {
            if (IsAuto) return "Auto";
            if (IsStar) return (_value == 1 ? "" : _value.ToString(CultureInfo.InvariantCulture)) + "*";
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public struct Duration
    {
        private readonly TimeSpan _ts;
        private readonly DurationType _type;
        public Duration(TimeSpan timeSpan) { _ts = timeSpan; _type = DurationType.TimeSpan; }
        private Duration(DurationType t) { _ts = TimeSpan.Zero; _type = t; }
        public static Duration Automatic { get { return new Duration(DurationType.Automatic); } }
        public static Duration Forever { get { return new Duration(DurationType.Forever); } }
        public bool HasTimeSpan { get { return _type == DurationType.TimeSpan; } }
        /// <summary>
        /// For Automatic and Forever this gives TimeSpan.Zero, unlike Silverlight, which throws
        /// InvalidOperationException when HasTimeSpan is false.
        /// </summary>
        public TimeSpan TimeSpan { get { return _ts; } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
        public static bool operator ==(Duration a, Duration b) { return a._type == b._type && a._ts == b._ts; }
        public static bool operator !=(Duration a, Duration b) { return !(a == b); }
        public override bool Equals(object o) { return o is Duration && (Duration)o == this; }
        public override int GetHashCode() { return _ts.GetHashCode(); }
    }

    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs() { }
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name) { Name = name; }
        internal string Name;
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs() { }
        internal ExceptionRoutedEventArgs(Exception e) { ErrorException = e; }
        public Exception ErrorException { get; private set; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size NewSize { get; private set; }
        public Size PreviousSize { get; private set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs(Collections.Generic.IDictionary<string, string> initParams) { InitParams = initParams; }
        public Collections.Generic.IDictionary<string, string> InitParams { get; private set; }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public static class MessageBox
    {
        /// <summary>The host stand-in answers message boxes; by default OK is pressed and the text printed.</summary>
        public static Func<string, string, MessageBoxButton, MessageBoxResult> Handler;

        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, "", MessageBoxButton.OK); }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Func<string, string, MessageBoxButton, MessageBoxResult> h = Handler;
            if (h != null) return h(messageBoxText, caption, button);
            Console.WriteLine("[MessageBox] " + caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }
}
