/*
 * Handler signature for the ItemDoubleClick event of ISyrirenFileViewer.
 */
namespace Syriren.Controls.FileViewer
{
    public delegate void ItemDoubleClickEventHandler(object sender, ItemDoubleClickEventArgs e);
}
