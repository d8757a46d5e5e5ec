// Silverlight stand-in: Microsoft.Windows.Controls.AutoCompleteBox (Silverlight Toolkit, December 2008,
// Microsoft.Windows.Controls.dll). Not the toolkit's code: nothing is drawn and there is no drop-down list of elements.
// Text is what was typed or set; the items the drop-down offers (DropDownItems) are the ItemsSource items that
// ItemFilter (else a case-insensitive "starts with" on the text) accepts; choosing SelectedItem puts its text in Text.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    /// <summary>Whether an item matches the search text.</summary>
    public delegate bool AutoCompleteSearchPredicate<T>(string search, T item);

    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteBox), new PropertyMetadata("", OnTextChanged));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), null);
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteBox), new PropertyMetadata(OnSelectedItemChanged));
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(AutoCompleteBox), new PropertyMetadata(false, OnIsDropDownOpenChanged));
        public static readonly DependencyProperty ItemFilterProperty = DependencyProperty.Register("ItemFilter", typeof(AutoCompleteSearchPredicate<object>), typeof(AutoCompleteBox), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public bool IsDropDownOpen { get { return (bool)GetValue(IsDropDownOpenProperty); } set { SetValue(IsDropDownOpenProperty, value); } }
        public AutoCompleteSearchPredicate<object> ItemFilter { get { return (AutoCompleteSearchPredicate<object>)GetValue(ItemFilterProperty); } set { SetValue(ItemFilterProperty, value); } }

        public event RoutedEventHandler TextChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        public event RoutedPropertyChangedEventHandler<bool> DropDownOpened;
        public event RoutedPropertyChangedEventHandler<bool> DropDownClosed;

        /// <summary>The items the drop-down offers for the current text (stand-in only: what the toolkit's list would show).</summary>
        public IList<object> DropDownItems
        {
            get
            {
                List<object> l = new List<object>();
                IEnumerable src = ItemsSource;
                if (src == null) return l;
                string search = Text ?? "";
                AutoCompleteSearchPredicate<object> f = ItemFilter;
                foreach (object o in src)
                {
                    // With no ItemFilter, this stub keeps items whose ToString starts with the
                    // text, ignoring case by ordinal rules. The toolkit's default starts-with
                    // filter ignores case by the current culture's rules instead.
                    bool ok = f != null ? f(search, o)
                        : (o == null ? "" : o.ToString()).StartsWith(search, System.StringComparison.OrdinalIgnoreCase);
                    if (ok) l.Add(o);
                }
                return l;
            }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox b = (AutoCompleteBox)d;
            if (b.TextChanged != null) b.TextChanged(b, new RoutedEventArgs());
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox b = (AutoCompleteBox)d;
            if (e.NewValue != null) b.Text = e.NewValue.ToString();
            List<object> removed = new List<object>(), added = new List<object>();
            if (e.OldValue != null) removed.Add(e.OldValue);
            if (e.NewValue != null) added.Add(e.NewValue);
            if (b.SelectionChanged != null) b.SelectionChanged(b, new SelectionChangedEventArgs(removed, added));
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox b = (AutoCompleteBox)d;
            RoutedPropertyChangedEventHandler<bool> h = (bool)e.NewValue ? b.DropDownOpened : b.DropDownClosed;
            if (h != null) h(b, new RoutedPropertyChangedEventArgs<bool>((bool)e.OldValue, (bool)e.NewValue));
        }
    }
}
