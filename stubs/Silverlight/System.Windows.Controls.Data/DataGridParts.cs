// Silverlight stand-in: the DataGrid's rows and cells (System.Windows.Controls.Data.dll). Not Silverlight's code:
// the grid's children are a row for each item (its DataContext), built again when ItemsSource, the items or the
// columns change; a row holds a cell for each visible column in display order, showing the column's CellElement.
// No row details are built. A click on a cell selects its row; on a cell of an editable template column with a
// CellEditingTemplate it shows that template (the item its DataContext) until CommitEdit or CancelEdit.
using System.Collections.Generic;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public enum DataGridEditingUnit { Cell = 0, Row = 1 }

    public partial class DataGrid
    {
        private readonly List<DataGridRow> _rows = new List<DataGridRow>();
        private DataGridCell _editing;

        public bool CancelEdit(DataGridEditingUnit editingUnit) { return CancelEdit(); }

        internal override IEnumerable<UIElement> VisualChildren { get { return _rows.ToArray(); } }

        private void BuildRows()
        {
            _editing = null;
            foreach (DataGridRow r in _rows) DetachChild(r);
            _rows.Clear();
            List<object> items = Items();
            for (int i = 0; i < items.Count; i++)
            {
                DataGridRow row = new DataGridRow { Index = i, DataContext = items[i] };
                foreach (DataGridColumn c in _columns)
                    if (c.Visibility == Visibility.Visible) row.Add(new DataGridCell { Column = c, Item = items[i], Content = c.CellElement(items[i]) });
                _rows.Add(row);
                AttachChild(row);
                OnLoadingRow(new DataGridRowEventArgs(row));
            }
        }

        internal DataGridCell CellOf(object item, DataGridColumn column)
        {
            foreach (DataGridRow r in _rows)
                foreach (DataGridCell c in r.Cells) if (c.Item == item && c.Column == column) return c;
            return null;
        }

        internal void CellClicked(DataGridCell cell)
        {
            SelectedItem = cell.Item;
            DataGridTemplateColumn t = cell.Column as DataGridTemplateColumn;
            if (cell == _editing || cell.Column.IsReadOnly || t == null || t.CellEditingTemplate == null) return;
            EndEdit();
            _editing = cell;
            cell.Content = DataGridColumn.Content(t.CellEditingTemplate, cell.Item);
        }

        private void EndEdit()
        {
            DataGridCell cell = _editing;
            _editing = null;
            if (cell != null) cell.Content = cell.Column.CellElement(cell.Item);
        }
    }

    public partial class DataGridRow
    {
        public static readonly DependencyProperty DetailsVisibilityProperty = DependencyProperty.Register("DetailsVisibility", typeof(Visibility), typeof(DataGridRow), new PropertyMetadata(Visibility.Collapsed));
        public Visibility DetailsVisibility { get { return (Visibility)GetValue(DetailsVisibilityProperty); } set { SetValue(DetailsVisibilityProperty, value); } }

        internal readonly List<DataGridCell> Cells = new List<DataGridCell>();

        internal void Add(DataGridCell cell)
        {
            Cells.Add(cell);
            AttachChild(cell);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return Cells.ToArray(); } }
    }

    public sealed class DataGridCell : ContentControl
    {
        internal DataGridColumn Column;
        internal object Item;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Column.OwningGrid != null) Column.OwningGrid.CellClicked(this);
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class DataGridRowHeader : ContentControl { }
    public class DataGridColumnHeader : ContentControl { }
    public class DataGridDetailsPresenter : Panel { }
}
