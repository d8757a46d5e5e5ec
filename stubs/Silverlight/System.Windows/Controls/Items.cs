// Silverlight stand-in: ItemsControl, Selector, ListBox, ComboBox and their items. Not Silverlight's code: items are
// kept in Items or taken from ItemsSource; an item that is a UIElement is a child in the tree; a data item gets a
// container (ListBoxItem, ...) holding the ItemTemplate's content with the item as DataContext. The ItemsPanel's
// panel is built as a child beside the items; an item's offset is its place in that panel.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum SelectionMode { Single = 0, Multiple = 1, Extended = 2 }

    public sealed class ItemCollection : PresentationFrameworkCollection<object>
    {
        internal ItemCollection() { }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(OnItemsSourceChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), null);
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), null);
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), new PropertyMetadata(OnItemsPanelChanged));

        private readonly ItemCollection _items = new ItemCollection();
        private readonly ItemContainerGenerator _generator;
        internal readonly Dictionary<object, DependencyObject> Containers = new Dictionary<object, DependencyObject>();
        private bool _fromSource;
        /// <summary>The ItemsPanel's panel, a child beside the items (which stay the ItemsControl's children).</summary>
        internal Panel ItemsHost;

        public ItemsControl()
        {
            _generator = new ItemContainerGenerator(this);
            _items.OnAdded = ItemAdded;
            _items.OnRemoved = ItemRemoved;
        }

        /// <summary>
        /// Items can be changed directly here even while ItemsSource is set, and Reload then
        /// replaces those changes; Silverlight throws InvalidOperationException on such a change.
        /// </summary>
        public ItemCollection Items { get { return _items; } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }
        public ItemContainerGenerator ItemContainerGenerator { get { return _generator; } }

        /// <summary>
        /// Always gives null in this stub; Silverlight returns the ItemsControl whose items host
        /// panel is the given element.
        /// </summary>
        public static ItemsControl GetItemsOwner(DependencyObject element) { return null; }
        public static ItemsControl ItemsControlFromItemContainer(DependencyObject container)
        {
            return VisualTreeHelper.GetParent(container) as ItemsControl;
        }

        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenter(); }
        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }
        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (element == item) return;
            FrameworkElement fe = element as FrameworkElement;
            if (fe != null) fe.DataContext = item;
            object content = item;
            DataTemplate t = ItemTemplate;
            if (t != null) content = t.LoadContent() ?? item;
            else if (!string.IsNullOrEmpty(DisplayMemberPath) && item != null)
            {
                Reflection.PropertyInfo pi = item.GetType().GetProperty(DisplayMemberPath);
                if (pi != null) content = pi.GetValue(item, null);
            }
            ContentControl cc = element as ContentControl;
            if (cc != null) { cc.Content = content; return; }
            ContentPresenter cp = element as ContentPresenter;
            if (cp != null) cp.Content = content;
        }
        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item) { }
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        private void ItemAdded(object item)
        {
            DependencyObject c;
            if (IsItemItsOwnContainerOverride(item)) c = (DependencyObject)item;
            else { c = GetContainerForItemOverride(); PrepareContainerForItemOverride(c, item); }
            if (item != null) Containers[item] = c;
            AttachChild(c);
            OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, _items.IndexOf(item)));
        }

        private void ItemRemoved(object item)
        {
            DependencyObject c;
            if (item != null && Containers.TryGetValue(item, out c))
            {
                Containers.Remove(item);
                DetachChild(c);
                ClearContainerForItemOverride(c, item);
            }
            OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, -1));
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                if (TemplateRoot != null) yield return TemplateRoot;
                if (ItemsHost != null) yield return ItemsHost;
                foreach (object item in _items.Items.ToArray())
                {
                    DependencyObject c;
                    if (item != null && Containers.TryGetValue(item, out c) && c is UIElement) yield return (UIElement)c;
                }
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl ic = (ItemsControl)d;
            INotifyCollectionChanged oldN = e.OldValue as INotifyCollectionChanged;
            if (oldN != null) oldN.CollectionChanged -= ic.SourceChanged;
            INotifyCollectionChanged newN = e.NewValue as INotifyCollectionChanged;
            if (newN != null) newN.CollectionChanged += ic.SourceChanged;
            ic.Reload();
        }

        private static void OnItemsPanelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl ic = (ItemsControl)d;
            ic.DetachChild(ic.ItemsHost);
            ic.ItemsHost = e.NewValue == null ? null : ((ItemsPanelTemplate)e.NewValue).Build() as Panel;
            ic.AttachChild(ic.ItemsHost);
        }

        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess()) Reload(); else Dispatcher.BeginInvoke(Reload);
        }

        /// <summary>
        /// Any change in the source clears and refills every item and container here, where
        /// Silverlight applies each added or removed item on its own.
        /// </summary>
        private void Reload()
        {
            _fromSource = true;
            _items.Clear();
            IEnumerable src = ItemsSource;
            if (src != null) foreach (object o in src) _items.Add(o);
            OnItemsReloaded();
        }

        internal virtual void OnItemsReloaded() { }
    }

    public sealed class ItemContainerGenerator
    {
        private readonly ItemsControl _owner;
        internal ItemContainerGenerator(ItemsControl owner) { _owner = owner; }
        public DependencyObject ContainerFromItem(object item)
        {
            DependencyObject c;
            return item != null && _owner.Containers.TryGetValue(item, out c) ? c : null;
        }
        public DependencyObject ContainerFromIndex(int index)
        {
            return index < 0 || index >= _owner.Items.Count ? null : ContainerFromItem(_owner.Items[index]);
        }
        public object ItemFromContainer(DependencyObject container)
        {
            foreach (KeyValuePair<object, DependencyObject> p in _owner.Containers) if (p.Value == container) return p.Key;
            return DependencyProperty.UnsetValue;
        }
        public int IndexFromContainer(DependencyObject container)
        {
            object item = ItemFromContainer(container);
            return item == DependencyProperty.UnsetValue ? -1 : _owner.Items.IndexOf(item);
        }
    }

    public sealed class ItemsPanelTemplate : FrameworkTemplate { }

    public sealed class ItemsPresenter : FrameworkElement { }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ListBox : Selector
    {
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ListBox), null);
        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        /// <summary>
        /// Gives a new list holding at most the SelectedItem, so it never has more than one entry
        /// and does not follow later changes; Silverlight returns a live list of every selected
        /// item.
        /// </summary>
        public IList SelectedItems { get { List<object> l = new List<object>(); if (SelectedItem != null) l.Add(SelectedItem); return l; } }
        /// <summary>
        /// Does nothing in this stub; Silverlight scrolls the list until the item is in view.
        /// </summary>
        public void ScrollIntoView(object item) { }
        /// <summary>
        /// Does nothing in this stub; Silverlight selects every item when SelectionMode allows more
        /// than one.
        /// </summary>
        public void SelectAll() { }
        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }
    }

    public class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata(false, OnIsSelectedChanged));
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }
        /// <summary>A click on the item (or on its content) selects it.</summary>
        protected override void OnMouseLeftButtonDown(Input.MouseButtonEventArgs e) { IsSelected = true; }
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBoxItem li = (ListBoxItem)d;
            Selector s = VisualTreeHelper.GetParent(li) as Selector;
            if (s == null) return;
            object item = s.ItemContainerGenerator.ItemFromContainer(li);
            if ((bool)e.NewValue) s.SelectedItem = item;
            else if (Equals(s.SelectedItem, item)) s.SelectedItem = null;
        }
    }

    public class ComboBox : Selector
    {
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ComboBox), new PropertyMetadata(false, OnDropDownChanged));
        public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(ComboBox), new PropertyMetadata(double.PositiveInfinity));
        public bool IsDropDownOpen { get { return (bool)GetValue(IsDropDownOpenProperty); } set { SetValue(IsDropDownOpenProperty, value); } }
        public double MaxDropDownHeight { get { return (double)GetValue(MaxDropDownHeightProperty); } set { SetValue(MaxDropDownHeightProperty, value); } }
        public bool IsEditable { get { return false; } }
        public bool IsSelectionBoxHighlighted { get { return false; } }
        public object SelectionBoxItem { get { return SelectedItem; } }
        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;
        protected override DependencyObject GetContainerForItemOverride() { return new ComboBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ComboBoxItem; }
        private static void OnDropDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ComboBox c = (ComboBox)d;
            EventHandler h = (bool)e.NewValue ? c.DropDownOpened : c.DropDownClosed;
            if (h != null) h(c, EventArgs.Empty);
        }
    }

    public class ComboBoxItem : ListBoxItem { }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(OnSelectedItemChanged));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexChanged));
        /// <summary>
        /// Registered without a change callback, so setting SelectedValue never changes the
        /// selection here; in Silverlight, setting it selects the item whose value matches.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(Selector), null);
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(Selector), null);
        private bool _syncing;

        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedValue { get { return GetValue(SelectedValueProperty); } set { SetValue(SelectedValueProperty, value); } }
        public string SelectedValuePath { get { return (string)GetValue(SelectedValuePathProperty); } set { SetValue(SelectedValuePathProperty, value); } }
        public event SelectionChangedEventHandler SelectionChanged;

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector s = (Selector)d;
            if (e.NewValue != null && !s.Items.Contains(e.NewValue)) { s.SetValueCore(SelectedItemProperty, e.OldValue); return; }
            s.Changed(e.OldValue, e.NewValue, s.Items.IndexOf(e.NewValue));
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector s = (Selector)d;
            if (s._syncing) return;
            int i = (int)e.NewValue;
            if (i < -1 || i >= s.Items.Count) { s._syncing = true; s.SetValueCore(SelectedIndexProperty, e.OldValue); s._syncing = false; throw new ArgumentOutOfRangeException("SelectedIndex"); }
            s.SelectedItem = i < 0 ? null : s.Items[i];
        }

        private void Changed(object oldItem, object newItem, int index)
        {
            if (_syncing) return;
            _syncing = true;
            try
            {
                SetValueCore(SelectedIndexProperty, newItem == null ? -1 : index);
                SetValueCore(SelectedValueProperty, ValueOf(newItem));
                ListBoxItem oc = ItemContainerGenerator.ContainerFromItem(oldItem) as ListBoxItem;
                if (oc != null) oc.IsSelected = false;
                ListBoxItem nc = ItemContainerGenerator.ContainerFromItem(newItem) as ListBoxItem;
                if (nc != null) nc.IsSelected = true;
            }
            finally { _syncing = false; }
            List<object> removed = new List<object>(), added = new List<object>();
            if (oldItem != null) removed.Add(oldItem);
            if (newItem != null) added.Add(newItem);
            OnSelectionChanged(new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null) SelectionChanged(this, e);
        }

        private object ValueOf(object item)
        {
            if (item == null || string.IsNullOrEmpty(SelectedValuePath)) return item;
            Reflection.PropertyInfo pi = item.GetType().GetProperty(SelectedValuePath);
            return pi == null ? null : pi.GetValue(item, null);
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            object sel = SelectedItem;
            if (sel != null && !Items.Contains(sel)) SelectedItem = null;
            else if (sel != null && !_syncing) { _syncing = true; SetValueCore(SelectedIndexProperty, Items.IndexOf(sel)); _syncing = false; }
        }
    }
}
