// Silverlight stand-in: System.Windows.Controls.DataGrid and its columns (Silverlight SDK, System.Windows.Controls.Data.dll).
// Not Silverlight's code: nothing is drawn. Items are taken from ItemsSource; with AutoGenerateColumns one text column
// per public property of the item type is made (AutoGeneratingColumn may rename or cancel it) each time ItemsSource
// changes; a row with its cells is built for each item (DataGridParts.cs); SelectedItem(s) are stored; ScrollIntoView
// records the item.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace System.Windows.Controls
{
    public enum DataGridSelectionMode { Extended = 0, Single = 1 }
    public enum DataGridHeadersVisibility { None = 0, Column = 1, Row = 2, All = 3 }
    public enum DataGridGridLinesVisibility { None = 0, Horizontal = 1, Vertical = 2, All = 3 }

    public partial class DataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataGrid), new PropertyMetadata(OnItemsSourceChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DataGrid), new PropertyMetadata(OnSelectedItemChanged));
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(DataGrid), new PropertyMetadata(true));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DataGrid), new PropertyMetadata(false));
        public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register("RowHeight", typeof(double), typeof(DataGrid), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(DataGridSelectionMode), typeof(DataGrid), new PropertyMetadata(DataGridSelectionMode.Extended));
        public static readonly DependencyProperty HeadersVisibilityProperty = DependencyProperty.Register("HeadersVisibility", typeof(DataGridHeadersVisibility), typeof(DataGrid), new PropertyMetadata(DataGridHeadersVisibility.Column));
        public static readonly DependencyProperty GridLinesVisibilityProperty = DependencyProperty.Register("GridLinesVisibility", typeof(DataGridGridLinesVisibility), typeof(DataGrid), new PropertyMetadata(DataGridGridLinesVisibility.Vertical));

        private readonly ObservableCollection<DataGridColumn> _columns = new ObservableCollection<DataGridColumn>();
        private readonly List<object> _selected = new List<object>();
        private readonly List<DataGridColumn> _generated = new List<DataGridColumn>();

        public DataGrid()
        {
            _columns.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null) foreach (DataGridColumn c in e.NewItems) c.OwningGrid = this;
                if (e.OldItems != null) foreach (DataGridColumn c in e.OldItems) c.OwningGrid = null;
                BuildRows();
            };
        }

        public ObservableCollection<DataGridColumn> Columns { get { return _columns; } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        /// <summary>
        /// This list holds at most one item, the SelectedItem, whatever SelectionMode is set to. In
        /// Silverlight, Extended mode lets SelectedItems hold several items.
        /// </summary>
        public IList SelectedItems { get { return _selected; } }
        public int SelectedIndex
        {
            get { return IndexOf(SelectedItem); }
            set { List<object> items = Items(); SelectedItem = value >= 0 && value < items.Count ? items[value] : null; }
        }
        public bool AutoGenerateColumns { get { return (bool)GetValue(AutoGenerateColumnsProperty); } set { SetValue(AutoGenerateColumnsProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public double RowHeight { get { return (double)GetValue(RowHeightProperty); } set { SetValue(RowHeightProperty, value); } }
        public DataGridSelectionMode SelectionMode { get { return (DataGridSelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        /// <summary>
        /// These are plain properties here, so both start as Disabled, the enum's zero value.
        /// Silverlight's DataGrid has them as dependency properties that default to Auto.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public DataGridHeadersVisibility HeadersVisibility { get { return (DataGridHeadersVisibility)GetValue(HeadersVisibilityProperty); } set { SetValue(HeadersVisibilityProperty, value); } }
        public DataGridGridLinesVisibility GridLinesVisibility { get { return (DataGridGridLinesVisibility)GetValue(GridLinesVisibilityProperty); } set { SetValue(GridLinesVisibilityProperty, value); } }

        public event EventHandler<DataGridAutoGeneratingColumnEventArgs> AutoGeneratingColumn;
        public event EventHandler<DataGridRowEventArgs> LoadingRow;
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>The item last scrolled into view (the stand-in does no layout; the host prints it).</summary>
        internal object ScrolledTo;
        /// <summary>The first row shown, moved by ScrollIntoView and the automation peer's Scroll.</summary>
        internal int FirstRow;

        public void ScrollIntoView(object item, DataGridColumn column)
        {
            int i = IndexOf(item);
            if (item != null && i < 0) return;
            ScrolledTo = item;
            if (i >= 0) FirstRow = i;
        }

        /// <summary>
        /// BeginEdit only reports whether an edit could start (the grid is not read-only and an
        /// item is selected) and opens no editing element. CommitEdit and CancelEdit always return
        /// true here, whereas Silverlight's CommitEdit returns false when the edit cannot be
        /// committed, as on a validation error.
        /// </summary>
        public bool BeginEdit() { return !IsReadOnly && SelectedItem != null; }
        public bool CommitEdit() { EndEdit(); return true; }
        public bool CancelEdit() { EndEdit(); return true; }

        protected virtual void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            if (AutoGeneratingColumn != null) AutoGeneratingColumn(this, e);
        }

        protected virtual void OnLoadingRow(DataGridRowEventArgs e) { if (LoadingRow != null) LoadingRow(this, e); }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e) { if (SelectionChanged != null) SelectionChanged(this, e); }

        internal List<object> Items()
        {
            List<object> l = new List<object>();
            IEnumerable src = ItemsSource;
            if (src != null) foreach (object o in src) l.Add(o);
            return l;
        }

        private int IndexOf(object item) { return item == null ? -1 : Items().IndexOf(item); }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid g = (DataGrid)d;
            g.FirstRow = 0;
            g.ScrolledTo = null;
            System.Collections.Specialized.INotifyCollectionChanged old = e.OldValue as System.Collections.Specialized.INotifyCollectionChanged, now = e.NewValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (old != null) old.CollectionChanged -= g.ItemsChanged;
            if (now != null) now.CollectionChanged += g.ItemsChanged;
            if (g.SelectedItem != null && g.IndexOf(g.SelectedItem) < 0) g.SelectedItem = null;
            if (g.AutoGenerateColumns) g.GenerateColumns(e.NewValue as IEnumerable);
            g.BuildRows();
        }

        /// <summary>A selected item that leaves the collection is no longer selected; the rows are built again.</summary>
        private void ItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SelectedItem != null && IndexOf(SelectedItem) < 0) SelectedItem = null;
            BuildRows();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid g = (DataGrid)d;
            List<object> removed = new List<object>(g._selected), added = new List<object>();
            g._selected.Clear();
            if (e.NewValue != null) { g._selected.Add(e.NewValue); added.Add(e.NewValue); removed.Remove(e.NewValue); }
            g.OnSelectionChanged(new SelectionChangedEventArgs(removed, added));
        }

        private void GenerateColumns(IEnumerable source)
        {
            foreach (DataGridColumn c in _generated) _columns.Remove(c);
            _generated.Clear();
            Type t = ItemType(source);
            if (t == null) return;
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0) continue;
                DataGridBoundColumn col = p.PropertyType == typeof(bool) || p.PropertyType == typeof(bool?) ? (DataGridBoundColumn)new DataGridCheckBoxColumn() : new DataGridTextColumn();
                col.Header = p.Name;
                col.Binding = new Binding(p.Name);
                col.IsAutoGenerated = true;
                col.IsReadOnly = IsReadOnly || !p.CanWrite;
                DataGridAutoGeneratingColumnEventArgs a = new DataGridAutoGeneratingColumnEventArgs(p.Name, p.PropertyType, col);
                OnAutoGeneratingColumn(a);
                if (a.Cancel || a.Column == null) continue;
                a.Column.IsAutoGenerated = true;
                _generated.Add(a.Column);
                _columns.Add(a.Column);
            }
        }

        private static Type ItemType(IEnumerable source)
        {
            if (source == null) return null;
            foreach (Type i in source.GetType().GetInterfaces())
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>) && i.GetGenericArguments()[0] != typeof(object))
                    return i.GetGenericArguments()[0];
            foreach (object o in source) if (o != null) return o.GetType();
            return null;
        }
    }

    public abstract class DataGridColumn : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(DataGridColumn), new PropertyMetadata(Visibility.Visible));
        private object _header;
        private bool _isReadOnly;

        public object Header { get { return _header; } set { _header = value; } }
        public bool IsReadOnly { get { return _isReadOnly || (OwningGrid != null && OwningGrid.IsReadOnly); } set { _isReadOnly = value; } }
        public bool IsAutoGenerated { get; internal set; }
        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public DataGridLength Width { get; set; }
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; }
        /// <summary>
        /// Only a pixel Width gives a width here (a Width of 120 gives 120); Auto, star and size-to
        /// widths give 0. Silverlight reports the width the column was laid out with.
        /// </summary>
        public double ActualWidth { get { return Width.IsAbsolute ? Width.Value : 0; } }
        public int DisplayIndex
        {
            get { return OwningGrid == null ? -1 : OwningGrid.Columns.IndexOf(this); }
            set { if (OwningGrid != null && value >= 0 && value < OwningGrid.Columns.Count) OwningGrid.Columns.Move(DisplayIndex, value); }
        }
        public bool CanUserSort { get; set; }
        public bool CanUserResize { get; set; }
        public bool CanUserReorder { get; set; }
        public string SortMemberPath { get; set; }
        public Style CellStyle { get; set; }
        public Style HeaderStyle { get; set; }
        internal DataGrid OwningGrid { get; set; }

        /// <summary>The element of this column's cell in the item's row (a new one when the grid has no such row).</summary>
        public FrameworkElement GetCellContent(object dataItem)
        {
            DataGridCell cell = OwningGrid == null ? null : OwningGrid.CellOf(dataItem, this);
            return cell != null ? cell.Content as FrameworkElement : CellElement(dataItem);
        }

        /// <summary>What a cell of this column shows for an item: a template column its CellTemplate (the item its
        /// DataContext), another the value the Binding's path names, as text.</summary>
        internal FrameworkElement CellElement(object dataItem)
        {
            DataGridTemplateColumn t = this as DataGridTemplateColumn;
            if (t != null) return t.CellTemplate == null ? null : Content(t.CellTemplate, dataItem);
            DataGridBoundColumn b = this as DataGridBoundColumn;
            object v = dataItem;
            // The whole path is looked up as one public property of the item, so a dotted path
            // such as A.B gives an empty text, and any converter or format on the Binding is
            // ignored. Silverlight's columns follow the full binding path, and its check-box
            // column shows a CheckBox rather than text.
            if (b != null && b.Binding != null && b.Binding.Path != null && !string.IsNullOrEmpty(b.Binding.Path.Path) && dataItem != null)
            {
                PropertyInfo p = dataItem.GetType().GetProperty(b.Binding.Path.Path);
                v = p == null ? null : p.GetValue(dataItem, null);
            }
            return new TextBlock { Text = v == null ? "" : v.ToString(), DataContext = dataItem };
        }

        internal static FrameworkElement Content(DataTemplate template, object dataItem)
        {
            FrameworkElement fe = template.LoadContent() as FrameworkElement;
            if (fe != null) fe.DataContext = dataItem;
            return fe;
        }
    }

    public abstract class DataGridBoundColumn : DataGridColumn
    {
        public Binding Binding { get; set; }
        public Style ElementStyle { get; set; }
        public Style EditingElementStyle { get; set; }
    }

    public class DataGridTextColumn : DataGridBoundColumn
    {
        public double FontSize { get; set; }
        public Media.Brush Foreground { get; set; }
    }

    public class DataGridCheckBoxColumn : DataGridBoundColumn
    {
        public bool IsThreeState { get; set; }
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate CellEditingTemplate { get; set; }
    }

    public enum DataGridLengthUnitType { Auto = 0, Pixel = 1, SizeToCells = 2, SizeToHeader = 3, Star = 4 }

    [TypeConverter(typeof(DataGridLengthConverter))]
    public struct DataGridLength
    {
        public DataGridLength(double value) : this(value, DataGridLengthUnitType.Pixel) { }
        public DataGridLength(double value, DataGridLengthUnitType type) { Value = value; UnitType = type; }
        public double Value { get; private set; }
        public DataGridLengthUnitType UnitType { get; private set; }
        public bool IsAbsolute { get { return UnitType == DataGridLengthUnitType.Pixel; } }
        public bool IsAuto { get { return UnitType == DataGridLengthUnitType.Auto; } }
        public bool IsStar { get { return UnitType == DataGridLengthUnitType.Star; } }
        public static DataGridLength Auto { get { return new DataGridLength(1, DataGridLengthUnitType.Auto); } }
        public static DataGridLength SizeToCells { get { return new DataGridLength(1, DataGridLengthUnitType.SizeToCells); } }
        public static DataGridLength SizeToHeader { get { return new DataGridLength(1, DataGridLengthUnitType.SizeToHeader); } }
        public static implicit operator DataGridLength(double value) { return new DataGridLength(value); }
    }

    public class DataGridLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        public override object ConvertFrom(ITypeDescriptorContext context, Globalization.CultureInfo culture, object value)
        {
            string s = ((string)value).Trim();
            if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase)) return DataGridLength.Auto;
            if (string.Equals(s, "SizeToCells", StringComparison.OrdinalIgnoreCase)) return DataGridLength.SizeToCells;
            if (string.Equals(s, "SizeToHeader", StringComparison.OrdinalIgnoreCase)) return DataGridLength.SizeToHeader;
            if (s.EndsWith("*")) return new DataGridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), Globalization.CultureInfo.InvariantCulture), DataGridLengthUnitType.Star);
            return new DataGridLength(double.Parse(s, Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class DataGridAutoGeneratingColumnEventArgs : CancelEventArgs
    {
        public DataGridAutoGeneratingColumnEventArgs(string propertyName, Type propertyType, DataGridColumn column)
        {
            PropertyName = propertyName;
            PropertyType = propertyType;
            Column = column;
        }
        public DataGridColumn Column { get; set; }
        public string PropertyName { get; private set; }
        public Type PropertyType { get; private set; }
    }

    public partial class DataGridRow : Control
    {
        public int GetIndex() { return Index; }
        internal int Index;
        public object Header { get; set; }
    }

    public class DataGridRowEventArgs : EventArgs
    {
        public DataGridRowEventArgs(DataGridRow dataGridRow) { Row = dataGridRow; }
        public DataGridRow Row { get; private set; }
    }
}

namespace System.Windows.Automation.Peers
{
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;

    /// <summary>Stand-in: the DataGrid's automation peer; its Scroll pattern moves the grid's first shown row.</summary>
    public class DataGridAutomationPeer : FrameworkElementAutomationPeer, IScrollProvider
    {
        public DataGridAutomationPeer(DataGrid owner) : base(owner) { }

        private DataGrid Grid { get { return (DataGrid)Owner; } }

        /// <summary>
        /// Only the Scroll pattern is given here; Silverlight's DataGridAutomationPeer also gives
        /// the Grid, Table and Selection patterns.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            return patternInterface == PatternInterface.Scroll ? this : base.GetPattern(patternInterface);
        }

        void IScrollProvider.Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            int count = Grid.Items().Count;
            // Scroll moves by whole rows: a small step is 1 row and a large one is 10, clamped to
            // 0..count-1, and the horizontal amount is ignored. Silverlight's peer scrolls by the
            // grid's own scroll bars and viewport.
            int step = verticalAmount == ScrollAmount.SmallIncrement ? 1 : verticalAmount == ScrollAmount.SmallDecrement ? -1
                : verticalAmount == ScrollAmount.LargeIncrement ? 10 : verticalAmount == ScrollAmount.LargeDecrement ? -10 : 0;
            Grid.FirstRow = Math.Max(0, Math.Min(count - 1, Grid.FirstRow + step));
        }

        void IScrollProvider.SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            int count = Grid.Items().Count;
            // The percent maps linearly onto row indexes: with 21 items, 50 gives (20 * 50 / 100)
            // = row 10, and VerticalScrollPercent maps row 10 back to 50. A negative vertical
            // percent leaves FirstRow unchanged.
            if (verticalPercent >= 0) Grid.FirstRow = Math.Max(0, (int)((count - 1) * verticalPercent / 100));
        }

        bool IScrollProvider.HorizontallyScrollable { get { return false; } }
        bool IScrollProvider.VerticallyScrollable { get { return Grid.Items().Count > 0; } }
        double IScrollProvider.HorizontalScrollPercent { get { return -1; } }
        double IScrollProvider.VerticalScrollPercent { get { int n = Grid.Items().Count; return n <= 1 ? 0 : Grid.FirstRow * 100.0 / (n - 1); } }
        /// <summary>
        /// The view always reports 100 percent and no horizontal scrolling, whereas Silverlight's
        /// peer reports the visible share of the grid's scroll extent.
        /// </summary>
        double IScrollProvider.HorizontalViewSize { get { return 100; } }
        double IScrollProvider.VerticalViewSize { get { return 100; } }
    }
}
