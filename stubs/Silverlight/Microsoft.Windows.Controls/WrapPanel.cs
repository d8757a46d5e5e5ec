// Silverlight stand-in: the Silverlight Toolkit's Microsoft.Windows.Controls.WrapPanel. Not the toolkit's code: no
// layout; the children and the item size are stored as set; an ItemsControl's item stands in its cell (ItemOffset).
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    public class WrapPanel : Panel
    {
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(double), typeof(WrapPanel), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(WrapPanel), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(WrapPanel), new PropertyMetadata(Orientation.Horizontal));

        public double ItemWidth { get { return (double)GetValue(ItemWidthProperty); } set { SetValue(ItemWidthProperty, value); } }
        public double ItemHeight { get { return (double)GetValue(ItemHeightProperty); } set { SetValue(ItemHeightProperty, value); } }
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        /// <summary>A horizontal panel's cell for an item: whole ItemWidth columns across its width, then the next row.</summary>
        internal override Point ItemOffset(int index)
        {
            int cols = System.Math.Max(1, (int)(ActualWidth / ItemWidth));
            return double.IsNaN(ItemWidth) || double.IsNaN(ItemHeight) || index < 0 || Orientation != Orientation.Horizontal ? new Point() : new Point(index % cols * ItemWidth, index / cols * ItemHeight);
        }
    }
}
