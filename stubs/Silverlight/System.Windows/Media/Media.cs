// Silverlight stand-in: System.Windows.Media (brushes, colors, transforms, geometries, VisualTreeHelper) and
// System.Windows.Media.Imaging. Not Silverlight's code: values only; nothing is drawn. Transforms do compute points.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace System.Windows.Media
{
    /// <summary>
    /// Holds Silverlight's media types mostly as stored values. Transforms reduce to a Matrix that
    /// maps points, and TransformGroup and CompositeTransform multiply their parts in order.
    /// VisualTreeHelper walks VisualChildren and TreeParent, and hit-tests each element by its
    /// RenderSize at its offset to the root, trying open popups before the subtree.
    /// </summary>
    public enum Stretch { None = 0, Fill = 1, Uniform = 2, UniformToFill = 3 }
    public enum BrushMappingMode { Absolute, RelativeToBoundingBox }
    public enum GradientSpreadMethod { Pad, Reflect, Repeat }
    public enum AlignmentX { Left, Center, Right }
    public enum AlignmentY { Top, Center, Bottom }
    public enum PenLineCap { Flat, Square, Round, Triangle }
    public enum PenLineJoin { Miter, Bevel, Round }
    public enum FillRule { EvenOdd, Nonzero }
    public enum SweepDirection { Counterclockwise, Clockwise }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public static bool operator ==(Color a, Color b) { return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object o) { return o is Color && (Color)o == this; }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    public sealed class Colors
    {
        private static Color C(uint argb) { return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb); }
        public static Color Black { get { return C(0xFF000000); } }
        public static Color Blue { get { return C(0xFF0000FF); } }
        public static Color Brown { get { return C(0xFFA52A2A); } }
        public static Color Cyan { get { return C(0xFF00FFFF); } }
        public static Color DarkGray { get { return C(0xFFA9A9A9); } }
        public static Color Gray { get { return C(0xFF808080); } }
        public static Color Green { get { return C(0xFF008000); } }
        public static Color LightGray { get { return C(0xFFD3D3D3); } }
        public static Color Magenta { get { return C(0xFFFF00FF); } }
        public static Color Orange { get { return C(0xFFFFA500); } }
        public static Color Purple { get { return C(0xFF800080); } }
        public static Color Red { get { return C(0xFFFF0000); } }
        public static Color Transparent { get { return C(0x00FFFFFF); } }
        public static Color White { get { return C(0xFFFFFFFF); } }
        public static Color Yellow { get { return C(0xFFFFFF00); } }

        /// <summary>Named colours for the XAML loader (the Silverlight list of known colours, abridged to common names).</summary>
        internal static readonly Dictionary<string, uint> Named = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            {"Black",0xFF000000},{"Blue",0xFF0000FF},{"Brown",0xFFA52A2A},{"Cyan",0xFF00FFFF},{"DarkGray",0xFFA9A9A9},
            {"Gray",0xFF808080},{"Green",0xFF008000},{"LightGray",0xFFD3D3D3},{"Magenta",0xFFFF00FF},{"Orange",0xFFFFA500},
            {"Purple",0xFF800080},{"Red",0xFFFF0000},{"Transparent",0x00FFFFFF},{"White",0xFFFFFFFF},{"Yellow",0xFFFFFF00},
            {"AliceBlue",0xFFF0F8FF},{"DarkBlue",0xFF00008B},{"DarkGreen",0xFF006400},{"DarkRed",0xFF8B0000},{"Gold",0xFFFFD700},
            {"LightBlue",0xFFADD8E6},{"LightGreen",0xFF90EE90},{"Navy",0xFF000080},{"Orchid",0xFFDA70D6},{"Pink",0xFFFFC0CB},
            {"Silver",0xFFC0C0C0},{"SkyBlue",0xFF87CEEB},{"SteelBlue",0xFF4682B4},{"WhiteSmoke",0xFFF5F5F5},{"Gainsboro",0xFFDCDCDC},
            {"DimGray",0xFF696969},{"LightYellow",0xFFFFFFE0},{"DarkOrange",0xFFFF8C00},{"CornflowerBlue",0xFF6495ED},{"Lime",0xFF00FF00},
            {"Maroon",0xFF800000},{"Olive",0xFF808000},{"Teal",0xFF008080},{"Aqua",0xFF00FFFF},{"Fuchsia",0xFFFF00FF},{"Beige",0xFFF5F5DC},
            {"Ivory",0xFFFFFFF0},{"Khaki",0xFFF0E68C},{"Lavender",0xFFE6E6FA},{"LightSkyBlue",0xFF87CEFA},{"RoyalBlue",0xFF4169E1},
            {"SlateGray",0xFF708090},{"Snow",0xFFFFFAFA},{"Tomato",0xFFFF6347},{"Violet",0xFFEE82EE},{"Wheat",0xFFF5DEB3},
            {"Crimson",0xFFDC143C},{"DeepSkyBlue",0xFF00BFFF},{"DodgerBlue",0xFF1E90FF},{"ForestGreen",0xFF228B22},{"Indigo",0xFF4B0082}
        };

        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
            {
                string h = s.Substring(1);
                if (h.Length == 3 || h.Length == 4) { string x = ""; foreach (char c in h) x += new string(c, 2); h = x; }
                if (h.Length == 6) h = "FF" + h;
                return C(uint.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            }
            uint v;
            if (Named.TryGetValue(s, out v)) return C(v);
            throw new FormatException("Unknown colour: " + s);
        }
    }

    public abstract class Brush : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(Brush), new PropertyMetadata(1.0));
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform Transform { get; set; }
        public Transform RelativeTransform { get; set; }
    }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), null);
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public override string ToString() { return Color.ToString(); }
    }

    public abstract class GradientBrush : Brush
    {
        private readonly GradientStopCollection _stops = new GradientStopCollection();
        public GradientStopCollection GradientStops { get { return _stops; } set { _stops.Clear(); if (value != null) foreach (GradientStop g in value) _stops.Add(g); } }
        public BrushMappingMode MappingMode { get; set; }
        public GradientSpreadMethod SpreadMethod { get; set; }
    }

    [ContentProperty("GradientStops")]
    public sealed class LinearGradientBrush : GradientBrush
    {
        public LinearGradientBrush() { EndPoint = new Point(1, 1); }
        /// <summary>
        /// The angle argument is ignored in this stub, so EndPoint stays (1,1); Silverlight derives
        /// EndPoint from the angle.
        /// </summary>
        public LinearGradientBrush(GradientStopCollection gradientStopCollection, double angle) : this() { GradientStops = gradientStopCollection; }
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }

    [ContentProperty("GradientStops")]
    public sealed class RadialGradientBrush : GradientBrush
    {
        /// <summary>
        /// Center, GradientOrigin, RadiusX and RadiusY default to zero in this stub, where
        /// Silverlight defaults them to 0.5 and (0.5,0.5).
        /// </summary>
        public Point Center { get; set; }
        public Point GradientOrigin { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public sealed class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public sealed class GradientStopCollection : PresentationFrameworkCollection<GradientStop> { }

    public abstract class TileBrush : Brush
    {
        public Stretch Stretch { get; set; }
        public AlignmentX AlignmentX { get; set; }
        public AlignmentY AlignmentY { get; set; }
    }

    public sealed class ImageBrush : TileBrush
    {
        public ImageSource ImageSource { get; set; }
    }

    public sealed class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
        public override bool Equals(object o) { FontFamily f = o as FontFamily; return f != null && f.Source == Source; }
        public override int GetHashCode() { return Source == null ? 0 : Source.GetHashCode(); }
    }

    public abstract class ImageSource : DependencyObject { }

    public struct Matrix
    {
        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        { M11 = m11; M12 = m12; M21 = m21; M22 = m22; OffsetX = offsetX; OffsetY = offsetY; }
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public static Matrix Identity { get { return new Matrix(1, 0, 0, 1, 0, 0); } }
        public bool IsIdentity { get { return this == Identity; } }
        public Point Transform(Point point) { return new Point(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY); }
        public static bool operator ==(Matrix a, Matrix b) { return a.M11 == b.M11 && a.M12 == b.M12 && a.M21 == b.M21 && a.M22 == b.M22 && a.OffsetX == b.OffsetX && a.OffsetY == b.OffsetY; }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
        public override bool Equals(object o) { return o is Matrix && (Matrix)o == this; }
        public override int GetHashCode() { return M11.GetHashCode() ^ OffsetX.GetHashCode(); }
        internal static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(a.M11 * b.M11 + a.M12 * b.M21, a.M11 * b.M12 + a.M12 * b.M22,
                a.M21 * b.M11 + a.M22 * b.M21, a.M21 * b.M12 + a.M22 * b.M22,
                a.OffsetX * b.M11 + a.OffsetY * b.M21 + b.OffsetX, a.OffsetX * b.M12 + a.OffsetY * b.M22 + b.OffsetY);
        }
        internal Matrix Invert()
        {
            double det = M11 * M22 - M12 * M21;
            if (det == 0) throw new InvalidOperationException("The matrix cannot be inverted.");
            return new Matrix(M22 / det, -M12 / det, -M21 / det, M11 / det,
                (M21 * OffsetY - M22 * OffsetX) / det, (M12 * OffsetX - M11 * OffsetY) / det);
        }
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public Point Transform(Point point) { Point r; if (!TryTransform(point, out r)) throw new InvalidOperationException(); return r; }
        public abstract bool TryTransform(Point inPoint, out Point outPoint);
        public abstract Rect TransformBounds(Rect rect);
        public abstract GeneralTransform Inverse { get; }
    }

    public abstract class Transform : GeneralTransform
    {
        internal abstract Matrix Value { get; }
        public override bool TryTransform(Point inPoint, out Point outPoint) { outPoint = Value.Transform(inPoint); return true; }
        /// <summary>
        /// Only the top-left and bottom-right corners are mapped here, so under rotation or skew
        /// the box can be smaller than Silverlight's, which bounds all four transformed corners.
        /// </summary>
        public override Rect TransformBounds(Rect rect)
        {
            if (rect.IsEmpty) return rect;
            Matrix m = Value;
            Point a = m.Transform(new Point(rect.Left, rect.Top)), b = m.Transform(new Point(rect.Right, rect.Bottom));
            return new Rect(a, b);
        }
        public override GeneralTransform Inverse { get { return new MatrixTransform { Matrix = Value.Invert() }; } }
    }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
        internal override Matrix Value { get { return new Matrix(1, 0, 0, 1, X, Y); } }
    }

    public sealed class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(ScaleTransform), null);
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(ScaleTransform), null);
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
        internal override Matrix Value { get { return new Matrix(ScaleX, 0, 0, ScaleY, CenterX - ScaleX * CenterX, CenterY - ScaleY * CenterY); } }
    }

    public sealed class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotateTransform), null);
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(RotateTransform), null);
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(RotateTransform), null);
        public double Angle { get { return (double)GetValue(AngleProperty); } set { SetValue(AngleProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
        internal override Matrix Value
        {
            get
            {
                double r = Angle * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
                return new Matrix(c, s, -s, c, CenterX - c * CenterX + s * CenterY, CenterY - s * CenterX - c * CenterY);
            }
        }
    }

    public sealed class SkewTransform : Transform
    {
        public double AngleX { get; set; }
        public double AngleY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        /// <summary>
        /// CenterX and CenterY are ignored in this stub, so skew always pivots on the origin;
        /// Silverlight skews about the given centre.
        /// </summary>
        internal override Matrix Value { get { return new Matrix(1, Math.Tan(AngleY * Math.PI / 180), Math.Tan(AngleX * Math.PI / 180), 1, 0, 0); } }
    }

    public sealed class MatrixTransform : Transform
    {
        public static readonly DependencyProperty MatrixProperty = DependencyProperty.Register("Matrix", typeof(Matrix), typeof(MatrixTransform), new PropertyMetadata(Matrix.Identity));
        public Matrix Matrix { get { return (Matrix)GetValue(MatrixProperty); } set { SetValue(MatrixProperty, value); } }
        internal override Matrix Value { get { return Matrix; } }
    }

    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), null);
        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double Rotation { get { return (double)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        internal override Matrix Value
        {
            get
            {
                // SkewX and SkewY are ignored in this stub: it combines only scale, rotation and
                // translation, while Silverlight also applies the skew between scale and rotation.
                Matrix m = new ScaleTransform { ScaleX = ScaleX, ScaleY = ScaleY, CenterX = CenterX, CenterY = CenterY }.Value;
                m = Matrix.Multiply(m, new RotateTransform { Angle = Rotation, CenterX = CenterX, CenterY = CenterY }.Value);
                return Matrix.Multiply(m, new Matrix(1, 0, 0, 1, TranslateX, TranslateY));
            }
        }
    }

    [ContentProperty("Children")]
    public sealed class TransformGroup : Transform
    {
        private readonly TransformCollection _children = new TransformCollection();
        public TransformCollection Children { get { return _children; } set { _children.Clear(); if (value != null) foreach (Transform t in value) _children.Add(t); } }
        internal override Matrix Value { get { Matrix m = Matrix.Identity; foreach (Transform t in _children) m = Matrix.Multiply(m, t.Value); return m; } }
    }

    public sealed class TransformCollection : PresentationFrameworkCollection<Transform> { }

    public abstract class Projection : DependencyObject { }
    public sealed class PlaneProjection : Projection
    {
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
    }

    public abstract class Geometry : DependencyObject
    {
        /// <summary>
        /// Bounds is always Rect.Empty in this stub, for every geometry; Silverlight returns the
        /// geometry's actual extent.
        /// </summary>
        public Rect Bounds { get { return Rect.Empty; } }
        public Transform Transform { get; set; }
    }

    public sealed class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public sealed class EllipseGeometry : Geometry
    {
        public Point Center { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public sealed class LineGeometry : Geometry
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }

    /// <summary>A geometry from path markup (kept as text).</summary>
    public sealed class PathGeometry : Geometry
    {
        internal string Data;
        public FillRule FillRule { get; set; }
    }

    public sealed class GeometryGroup : Geometry
    {
        private readonly List<Geometry> _children = new List<Geometry>();
        public List<Geometry> Children { get { return _children; } }
    }

    public sealed class PointCollection : List<Point> { }
    public sealed class DoubleCollection : List<double> { }

    /// <summary>The stand-in's tree walk: a parent is the element holding a child (Panel, Border, ContentControl, items).</summary>
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            UIElement u = reference as UIElement;
            if (u == null) return null;
            // a Popup's child has no visual parent in Silverlight
            return u.TreeParent is Popup ? null : u.TreeParent;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            UIElement u = reference as UIElement;
            if (u == null) return 0;
            int n = 0;
            foreach (UIElement c in u.VisualChildren) n++;
            return n;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            UIElement u = reference as UIElement;
            if (u != null)
            {
                int i = 0;
                foreach (UIElement c in u.VisualChildren) if (i++ == childIndex) return c;
            }
            throw new ArgumentOutOfRangeException("childIndex");
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            // topmost first: open popups (above everything), then the subtree; children before parents, later siblings first
            List<UIElement> hits = new List<UIElement>();
            if (subtree == null) return hits;
            List<Popup> popups;
            lock (Popup.OpenPopups) popups = new List<Popup>(Popup.OpenPopups);
            popups.Reverse();
            if (subtree.IsLive)
                foreach (Popup p in popups)
                    if (p.Child != null && p.Child != subtree) Hit(p.Child, intersectingPoint, hits);
            Hit(subtree, intersectingPoint, hits);
            return hits;
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
        {
            // Only the rectangle's top-left point is tested in this stub, while Silverlight
            // returns the elements that intersect the whole rectangle.
            return FindElementsInHostCoordinates(new Point(intersectingRect.X, intersectingRect.Y), subtree);
        }

        /// <summary>An element is hit when visible, hit-testable and its Width x Height box at its offset holds the point;
        /// an element without a size holds the points its children hold.</summary>
        private static bool Hit(UIElement e, Point pt, List<UIElement> hits)
        {
            if (e.Visibility != Visibility.Visible || !e.IsHitTestVisible) return false;
            List<UIElement> children = new List<UIElement>(e.VisualChildren);
            children.Reverse();
            bool childHit = false;
            foreach (UIElement c in children) childHit |= Hit(c, pt, hits);
            Point o = UIElement.OffsetToRoot(e);
            Size s = e.RenderSize;
            bool self = s.Width > 0 && s.Height > 0 && pt.X >= o.X && pt.Y >= o.Y && pt.X <= o.X + s.Width && pt.Y <= o.Y + s.Height;
            if (self || childHit) { hits.Add(e); return true; }
            return false;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        /// <summary>
        /// Only the null check happens here: the stream is not read, and PixelWidth and PixelHeight
        /// stay 0, where Silverlight decodes the image and sets its size.
        /// </summary>
        public void SetSource(Stream streamSource) { if (streamSource == null) throw new ArgumentNullException("streamSource"); }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }
        /// <summary>
        /// The image is never loaded in this stub, so ImageFailed, ImageOpened and DownloadProgress
        /// are never raised, unlike Silverlight, which raises them as it fetches UriSource.
        /// </summary>
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;
        public override string ToString() { return UriSource == null ? base.ToString() : UriSource.OriginalString; }
    }

    public sealed class DownloadProgressEventArgs : EventArgs
    {
        public int Progress { get; internal set; }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight) { PixelWidth = pixelWidth; PixelHeight = pixelHeight; Pixels = new int[pixelWidth * pixelHeight]; }
        /// <summary>
        /// The transform is ignored and nothing is drawn, so every pixel stays 0; Silverlight
        /// renders the element into the bitmap.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform) : this((int)element.RenderSize.Width, (int)element.RenderSize.Height) { }
        public int[] Pixels { get; private set; }
        /// <summary>
        /// Invalidate and Render do nothing in this stub, so Pixels changes only when written
        /// directly; Silverlight's Render draws the element with the transform.
        /// </summary>
        public void Invalidate() { }
        public void Render(UIElement element, Transform transform) { }
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject { }
    public sealed class DropShadowEffect : Effect
    {
        public DropShadowEffect() { Color = Colors.Black; BlurRadius = 5; ShadowDepth = 5; Direction = 315; Opacity = 1; }
        public double BlurRadius { get; set; }
        public Color Color { get; set; }
        public double Direction { get; set; }
        public double Opacity { get; set; }
        public double ShadowDepth { get; set; }
    }
    public sealed class BlurEffect : Effect { public double Radius { get; set; } }
}
