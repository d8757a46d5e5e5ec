// Silverlight stand-in: System.Windows.Controls.TabControl and TabItem (Silverlight SDK, System.Windows.Controls.dll).
// Not Silverlight's code: nothing is drawn. The TabItems are the control's items and children (each with its Content);
// the first item added is selected when nothing is, as Silverlight does; selecting (SelectedIndex, SelectedItem or a
// TabItem's IsSelected) marks the TabItem, sets SelectedContent and raises SelectionChanged.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class TabControl : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(TabControl), new PropertyMetadata(OnSelectedItemChanged));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(TabControl), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedContentProperty = DependencyProperty.Register("SelectedContent", typeof(object), typeof(TabControl), null);
        private bool _syncing;

        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedContent { get { return GetValue(SelectedContentProperty); } }

        public event SelectionChangedEventHandler SelectionChanged;

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null) SelectionChanged(this, e);
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabControl t = (TabControl)d;
            if (t._syncing) return;
            int i = (int)e.NewValue;
            if (i < -1 || i >= t.Items.Count)
            {
                t._syncing = true;
                t.SetValue(SelectedIndexProperty, e.OldValue);
                t._syncing = false;
                throw new ArgumentOutOfRangeException("SelectedIndex");
            }
            t.SelectedItem = i < 0 ? null : t.Items[i];
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabControl t = (TabControl)d;
            if (t._syncing) return;
            if (e.NewValue != null && !(e.NewValue is TabItem && t.Items.Contains(e.NewValue)))
            {
                t._syncing = true;
                t.SetValue(SelectedItemProperty, e.OldValue);
                t._syncing = false;
                return;
            }
            t.Selected(e.OldValue as TabItem, e.NewValue as TabItem);
        }

        private void Selected(TabItem oldItem, TabItem newItem)
        {
            _syncing = true;
            try
            {
                SetValue(SelectedIndexProperty, newItem == null ? -1 : Items.IndexOf(newItem));
                SetValue(SelectedContentProperty, newItem == null ? null : newItem.Content);
                if (oldItem != null) oldItem.IsSelected = false;
                if (newItem != null) newItem.IsSelected = true;
            }
            finally { _syncing = false; }
            List<object> removed = new List<object>(), added = new List<object>();
            if (oldItem != null) removed.Add(oldItem);
            if (newItem != null) added.Add(newItem);
            OnSelectionChanged(new SelectionChangedEventArgs(removed, added));
        }

        /// <summary>A TabItem's IsSelected was changed by code: it becomes (or stops being) the selected tab.</summary>
        internal void ItemIsSelectedChanged(TabItem item, bool selected)
        {
            if (_syncing) return;
            if (selected) SelectedItem = item;
            else if (SelectedItem == item) SelectedItem = null;
        }

        /// <summary>The selected tab's Content changed.</summary>
        internal void ItemContentChanged(TabItem item)
        {
            if (SelectedItem == item) SetValue(SelectedContentProperty, item.Content);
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
            // nothing selected: a tab that says it is selected, else the first enabled tab
            TabItem first = null;
            foreach (object o in Items)
            {
                TabItem ti = o as TabItem;
                if (ti == null) continue;
                if (ti.IsSelected) { SelectedItem = ti; return; }
                if (first == null && ti.IsEnabled) first = ti;
            }
            if (first != null) SelectedItem = first;
        }
    }

    public class TabItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(TabItem), null);
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(TabItem), null);
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TabItem), new PropertyMetadata(false, OnIsSelectedChanged));

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        /// <summary>
        /// Only the direct visual parent is checked, so a TabItem that is not placed straight
        /// inside a TabControl never passes on its IsSelected or Content changes. In Silverlight
        /// the control's template puts its tab panel between the TabControl and its TabItems.
        /// </summary>
        private TabControl Owner { get { return VisualTreeHelper.GetParent(this) as TabControl; } }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabItem ti = (TabItem)d;
            TabControl t = ti.Owner;
            if (t != null) t.ItemIsSelectedChanged(ti, (bool)e.NewValue);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            TabControl t = Owner;
            if (t != null) t.ItemContentChanged(this);
        }
    }
}
