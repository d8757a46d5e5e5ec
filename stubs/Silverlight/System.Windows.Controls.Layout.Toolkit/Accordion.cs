// Silverlight stand-in: System.Windows.Controls.Accordion and AccordionItem (Silverlight Toolkit,
// System.Windows.Controls.Layout.Toolkit.dll). Not the toolkit's code: nothing is drawn or animated. The AccordionItems
// are the control's items and children, each with its Header and Content; one item is selected at a time (the first
// one added when nothing is, as the toolkit's default SelectionMode One does); selecting (SelectedIndex, SelectedItem
// or an item's IsSelected) marks the item, unmarks the one before and raises SelectionChanged.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Accordion : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Accordion), new PropertyMetadata(OnSelectedItemChanged));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Accordion), new PropertyMetadata(-1, OnSelectedIndexChanged));
        private bool _syncing;

        /// <summary>
        /// Only one selected item is kept here. The toolkit's Accordion also has SelectionMode and
        /// SelectedItems, which let no item or several items be open at once, and neither exists in
        /// this class.
        /// </summary>
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Accordion a = (Accordion)d;
            if (a._syncing) return;
            int i = (int)e.NewValue;
            a.SelectedItem = i < 0 || i >= a.Items.Count ? null : a.Items[i];
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Accordion a = (Accordion)d;
            if (a._syncing) return;
            if (e.NewValue != null && !a.Items.Contains(e.NewValue))
            {
                a._syncing = true;
                a.SetValue(SelectedItemProperty, e.OldValue);
                a._syncing = false;
                return;
            }
            a.Selected(e.OldValue as AccordionItem, e.NewValue as AccordionItem);
        }

        private void Selected(AccordionItem oldItem, AccordionItem newItem)
        {
            _syncing = true;
            try
            {
                SetValue(SelectedIndexProperty, newItem == null ? -1 : Items.IndexOf(newItem));
                if (oldItem != null) oldItem.IsSelected = false;
                if (newItem != null) newItem.IsSelected = true;
            }
            finally { _syncing = false; }
            List<object> removed = new List<object>(), added = new List<object>();
            if (oldItem != null) removed.Add(oldItem);
            if (newItem != null) added.Add(newItem);
            if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(removed, added));
        }

        /// <summary>An item's IsSelected was changed by code: it becomes (or stops being) the selected item.</summary>
        internal void ItemIsSelectedChanged(AccordionItem item, bool selected)
        {
            if (_syncing) return;
            if (selected) SelectedItem = item;
            else if (SelectedItem == item) SelectedItem = null;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            object sel = SelectedItem;
            if (sel != null && !Items.Contains(sel)) sel = SelectedItem = null;
            if (sel != null)
            {
                _syncing = true;
                SetValue(SelectedIndexProperty, Items.IndexOf(sel));
                _syncing = false;
                return;
            }
            AccordionItem first = null;
            foreach (object o in Items)
            {
                AccordionItem ai = o as AccordionItem;
                if (ai == null) continue;
                if (ai.IsSelected) { SelectedItem = ai; return; }
                if (first == null) first = ai;
            }
            if (first != null) SelectedItem = first;
        }
    }

    public class AccordionItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(AccordionItem), null);
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(AccordionItem), new PropertyMetadata(false, OnIsSelectedChanged));

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AccordionItem ai = (AccordionItem)d;
            Accordion a = VisualTreeHelper.GetParent(ai) as Accordion;
            if (a != null) a.ItemIsSelectedChanged(ai, (bool)e.NewValue);
        }
    }
}
