// Silverlight stand-in: the DataGrid's row parts that code walks to (System.Windows.Controls.Data.dll). Not
// Silverlight's code: the stand-in builds no rows, so these are only the types and the values code sets on them
// (a row's DetailsVisibility); CancelEdit by unit ends an edit the way CancelEdit() does.
namespace System.Windows.Controls
{
    public enum DataGridEditingUnit { Cell = 0, Row = 1 }

    public partial class DataGrid
    {
        public bool CancelEdit(DataGridEditingUnit editingUnit) { return CancelEdit(); }
    }

    public partial class DataGridRow
    {
        public static readonly DependencyProperty DetailsVisibilityProperty = DependencyProperty.Register("DetailsVisibility", typeof(Visibility), typeof(DataGridRow), new PropertyMetadata(Visibility.Collapsed));
        public Visibility DetailsVisibility { get { return (Visibility)GetValue(DetailsVisibilityProperty); } set { SetValue(DetailsVisibilityProperty, value); } }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class DataGridRowHeader : ContentControl { }
    public class DataGridColumnHeader : ContentControl { }
    public class DataGridDetailsPresenter : Panel { }
}
