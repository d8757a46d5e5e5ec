using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syriren.Controls
{
    /// <summary>
    /// Items laid out in rows (a ListBox on a WrapPanel), as 026's peer picker (WinPickPeerDialog) uses it: ItemsSource,
    /// SelectedItems, ItemDoubleClick. In Single mode a click selects one item; in Extended mode a click selects the
    /// item alone and a click with Ctrl adds or removes it. An item's state is its Tag (SelectionState). Written from
    /// its callers and 011's enums and args.
    /// </summary>
    public partial class WrapBox : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(WrapBox), new PropertyMetadata(OnItemsSourceChanged));

        private readonly List<ListBoxItem> _selectedItems = new List<ListBoxItem>();

        public WrapBox()
        {
            InitializeComponent();
            SelectionMode = WrapBoxSelectionMode.Extended;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Shows each item; without one, an item shows as its text.</summary>
        public DataTemplate ItemTemplate { get; set; }

        public WrapBoxSelectionMode SelectionMode { get; set; }

        /// <summary>The selected items' data, in the order they were selected.</summary>
        public IList SelectedItems
        {
            get { return _selectedItems.Select(i => i.DataContext).ToList(); }
        }

        public event EventHandler<WrapBoxItemDoubleClickEventArgs> ItemDoubleClick;

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WrapBox box = (WrapBox)d;
            INotifyCollectionChanged old = e.OldValue as INotifyCollectionChanged;
            if (old != null) old.CollectionChanged -= box.Source_CollectionChanged;
            INotifyCollectionChanged now = e.NewValue as INotifyCollectionChanged;
            if (now != null) now.CollectionChanged += box.Source_CollectionChanged;
            box.Fill();
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Fill();
        }

        private void Fill()
        {
            _selectedItems.Clear();
            lbItems.Items.Clear();
            if (ItemsSource == null) return;
            foreach (object data in ItemsSource)
            {
                ListBoxItem item = new ListBoxItem();
                item.DataContext = data;
                item.Tag = SelectionState.Unselected;
                item.ContentTemplate = ItemTemplate ?? (DataTemplate)Resources["DefaultItemTemplate"];
                item.Content = data;
                item.MouseLeftButtonDown += Item_MouseLeftButtonDown;
                lbItems.Items.Add(item);
            }
        }

        private void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)sender;
            e.Handled = true;
            if (SelectionMode == WrapBoxSelectionMode.Extended && Keyboard.Modifiers == ModifierKeys.Control)
                SetState(item, !_selectedItems.Contains(item));
            else
            {
                foreach (ListBoxItem i in _selectedItems.ToArray()) SetState(i, false);
                SetState(item, true);
            }
            if (e.ClickCount >= 2 && ItemDoubleClick != null) ItemDoubleClick(this, new WrapBoxItemDoubleClickEventArgs(item));
        }

        private void SetState(ListBoxItem item, bool selected)
        {
            item.Tag = selected ? SelectionState.Selected : SelectionState.Unselected;
            item.IsSelected = selected;
            if (selected) { if (!_selectedItems.Contains(item)) _selectedItems.Add(item); }
            else _selectedItems.Remove(item);
        }
    }
}
