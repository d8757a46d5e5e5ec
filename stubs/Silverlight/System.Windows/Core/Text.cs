// Silverlight stand-in: text elements (Run, LineBreak, InlineCollection) and font values. Not Silverlight's code:
// plain values; the text of a TextBlock is the text of its runs.
using System.Collections.Generic;
using System.Text;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    public struct FontWeight
    {
        internal int Weight;
        internal string Name;
        public override string ToString() { return Name ?? "Normal"; }
        public static bool operator ==(FontWeight a, FontWeight b) { return a.Weight == b.Weight; }
        public static bool operator !=(FontWeight a, FontWeight b) { return a.Weight != b.Weight; }
        public override bool Equals(object o) { return o is FontWeight && ((FontWeight)o).Weight == Weight; }
        public override int GetHashCode() { return Weight; }
    }

    public static class FontWeights
    {
        private static FontWeight W(int w, string n) { return new FontWeight { Weight = w, Name = n }; }
        public static FontWeight Thin { get { return W(100, "Thin"); } }
        public static FontWeight ExtraLight { get { return W(200, "ExtraLight"); } }
        public static FontWeight Light { get { return W(300, "Light"); } }
        public static FontWeight Normal { get { return W(400, "Normal"); } }
        public static FontWeight Medium { get { return W(500, "Medium"); } }
        public static FontWeight SemiBold { get { return W(600, "SemiBold"); } }
        public static FontWeight Bold { get { return W(700, "Bold"); } }
        public static FontWeight ExtraBold { get { return W(800, "ExtraBold"); } }
        public static FontWeight Black { get { return W(900, "Black"); } }
        public static FontWeight ExtraBlack { get { return W(950, "ExtraBlack"); } }
    }

    public struct FontStyle
    {
        internal int Style;
        internal string Name;
        public override string ToString() { return Name ?? "Normal"; }
        public static bool operator ==(FontStyle a, FontStyle b) { return a.Style == b.Style; }
        public static bool operator !=(FontStyle a, FontStyle b) { return a.Style != b.Style; }
        public override bool Equals(object o) { return o is FontStyle && ((FontStyle)o).Style == Style; }
        public override int GetHashCode() { return Style; }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle { Style = 0, Name = "Normal" }; } }
        public static FontStyle Italic { get { return new FontStyle { Style = 2, Name = "Italic" }; } }
    }

    public struct FontStretch
    {
        internal int Stretch;
        internal string Name;
        public override string ToString() { return Name ?? "Normal"; }
    }

    public static class FontStretches
    {
        public static FontStretch Normal { get { return new FontStretch { Stretch = 5, Name = "Normal" }; } }
        public static FontStretch Condensed { get { return new FontStretch { Stretch = 3, Name = "Condensed" }; } }
        public static FontStretch Expanded { get { return new FontStretch { Stretch = 7, Name = "Expanded" }; } }
    }

    public sealed class TextDecorationCollection { internal string Name; }

    public static class TextDecorations
    {
        public static TextDecorationCollection Underline { get { return new TextDecorationCollection { Name = "Underline" }; } }
    }
}

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextElement), null);
        /// <summary>
        /// A Run that is not given these values reads its own defaults here (11 for FontSize, null
        /// Foreground), because TextElement derives from DependencyObject and takes no inherited
        /// value; in Silverlight a run takes these values from its TextBlock.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextElement), new PropertyMetadata(11.0));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextElement), null);
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextElement), null);
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextElement), null);
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public string Name { get; set; }
    }

    public abstract class Inline : TextElement
    {
        public TextDecorationCollection TextDecorations { get; set; }
        internal abstract string PlainText { get; }
    }

    [ContentProperty("Text")]
    public sealed class Run : Inline
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Run), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        internal override string PlainText { get { return Text; } }
    }

    public sealed class LineBreak : Inline
    {
        internal override string PlainText { get { return "\n"; } }
    }

    public sealed class InlineCollection : PresentationFrameworkCollection<Inline>
    {
        internal Action Changed;
        internal InlineCollection() { OnAdded = i => Fire(); OnRemoved = i => Fire(); }
        private void Fire() { if (Changed != null) Changed(); }
        internal string PlainText { get { StringBuilder sb = new StringBuilder(); foreach (Inline i in Items) sb.Append(i.PlainText); return sb.ToString(); } }
    }
}
