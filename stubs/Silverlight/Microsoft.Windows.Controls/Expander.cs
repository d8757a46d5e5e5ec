// Silverlight stand-in: Microsoft.Windows.Controls.Expander (Silverlight Toolkit, December 2008,
// Microsoft.Windows.Controls.dll). Not the toolkit's code: nothing is drawn. A click on it (its header) toggles
// IsExpanded and is handled there, as the toolkit's header button does; Expanded/Collapsed follow IsExpanded.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls
{
    public class Expander : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(Expander), null);
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(Expander), new PropertyMetadata(false, OnIsExpandedChanged));

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public bool IsExpanded { get { return (bool)GetValue(IsExpandedProperty); } set { SetValue(IsExpandedProperty, value); } }

        public event RoutedEventHandler Expanded;
        public event RoutedEventHandler Collapsed;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            IsExpanded = !IsExpanded;
            e.Handled = true;
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Expander x = (Expander)d;
            RoutedEventHandler h = (bool)e.NewValue ? x.Expanded : x.Collapsed;
            if (h != null) h(x, new RoutedEventArgs());
        }
    }
}
