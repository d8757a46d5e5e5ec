using System;
using System.Windows.Controls;

namespace Syriren.V2v.FileTask
{
    /// <summary>A click on a row of the task list (its cells or its header).</summary>
    public class RowClickEventArgs : EventArgs
    {
        public RowClickEventArgs(DataGridRow row)
        {
            Row = row;
        }

        public DataGridRow Row { get; private set; }
    }
}
