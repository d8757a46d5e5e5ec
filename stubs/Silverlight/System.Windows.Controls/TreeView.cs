// Silverlight stand-in: System.Windows.Controls.TreeView, TreeViewItem and HeaderedItemsControl (Silverlight SDK,
// System.Windows.Controls.dll). Not Silverlight's code: nothing is drawn. TreeViewItems are the items and children of
// the tree or of their parent item; a click on an item selects it; selecting an item (IsSelected) unselects the tree's
// former one and raises SelectedItemChanged; IsExpanded raises Expanded or Collapsed. A data item gets a TreeViewItem
// whose Header is the ItemTemplate's content (the item its DataContext), else the item; an element Header is the
// item's first child in the tree.
using System.Collections.Generic;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class HeaderedItemsControl : ItemsControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(HeaderedItemsControl), new PropertyMetadata(OnHeaderChanged));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedItemsControl), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderedItemsControl h = (HeaderedItemsControl)d;
            h.DetachChild(e.OldValue as UIElement);
            h.AttachChild(e.NewValue as UIElement);
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                UIElement header = Header as UIElement;
                if (header != null) yield return header;
                foreach (UIElement c in base.VisualChildren) yield return c;
            }
        }

        /// <summary>A data item's TreeViewItem shows the owner's ItemTemplate, else the item, as its Header.</summary>
        internal static void PrepareItem(ItemsControl owner, DependencyObject element, object item)
        {
            TreeViewItem tvi = element as TreeViewItem;
            if (tvi == null || tvi == item) return;
            tvi.DataContext = item;
            DataTemplate t = owner.ItemTemplate;
            // No child items are taken from the template here, so a data item's TreeViewItem never
            // gets items of its own. Silverlight fills a TreeViewItem's ItemsSource from a
            // HierarchicalDataTemplate's ItemsSource.
            tvi.Header = (t == null ? null : t.LoadContent()) ?? item;
        }
    }

    public class TreeView : ItemsControl
    {
        private object _selectedItem;

        public object SelectedItem { get { return _selectedItem; } }
        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        protected override DependencyObject GetContainerForItemOverride() { return new TreeViewItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is TreeViewItem; }
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) { HeaderedItemsControl.PrepareItem(this, element, item); }

        internal void Select(TreeViewItem item, bool selected)
        {
            object old = _selectedItem;
            if (selected)
            {
                if (old == item) return;
                // In this stub SelectedItem holds the TreeViewItem container, even when it was
                // made for a data item. Silverlight's TreeView reports the data item itself as
                // SelectedItem.
                _selectedItem = item;
                TreeViewItem former = old as TreeViewItem;
                if (former != null) former.IsSelected = false;
            }
            else if (old == item) _selectedItem = null;
            else return;
            if (SelectedItemChanged != null) SelectedItemChanged(this, new RoutedPropertyChangedEventArgs<object>(old, _selectedItem));
        }
    }

    public class TreeViewItem : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false, OnIsExpandedChanged));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false, OnIsSelectedChanged));

        public bool IsExpanded { get { return (bool)GetValue(IsExpandedProperty); } set { SetValue(IsExpandedProperty, value); } }
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }
        public bool HasItems { get { return Items.Count > 0; } }

        public event RoutedEventHandler Expanded;
        public event RoutedEventHandler Collapsed;
        public event RoutedEventHandler Selected;
        public event RoutedEventHandler Unselected;

        protected override DependencyObject GetContainerForItemOverride() { return new TreeViewItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is TreeViewItem; }
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) { HeaderedItemsControl.PrepareItem(this, element, item); }

        /// <summary>The tree this item is in: the first TreeView above it.</summary>
        internal TreeView ParentTreeView
        {
            get
            {
                for (DependencyObject p = Parent; p != null; p = p is FrameworkElement ? ((FrameworkElement)p).Parent : null)
                    if (p is TreeView) return (TreeView)p;
                return null;
            }
        }

        protected virtual void OnExpanded(RoutedEventArgs e) { if (Expanded != null) Expanded(this, e); }
        protected virtual void OnCollapsed(RoutedEventArgs e) { if (Collapsed != null) Collapsed(this, e); }
        protected virtual void OnSelected(RoutedEventArgs e) { if (Selected != null) Selected(this, e); }
        protected virtual void OnUnselected(RoutedEventArgs e) { if (Unselected != null) Unselected(this, e); }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.Handled) return;
            IsSelected = true;
            Focus();
            e.Handled = true;
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem t = (TreeViewItem)d;
            RoutedEventArgs args = new RoutedEventArgs();
            if ((bool)e.NewValue) t.OnExpanded(args); else t.OnCollapsed(args);
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem t = (TreeViewItem)d;
            bool selected = (bool)e.NewValue;
            TreeView tree = t.ParentTreeView;
            if (tree != null) tree.Select(t, selected);
            RoutedEventArgs args = new RoutedEventArgs();
            if (selected) t.OnSelected(args); else t.OnUnselected(args);
        }
    }
}
