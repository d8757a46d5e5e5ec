/*
 * Handler signature for ISyrirenFileViewer.FolderChanged, receiving ParentFolderChangedEventArgs.
 */
namespace Syriren.Controls.FileViewer
{
    public delegate void ParentFolderChangedEventHandler(object sender, ParentFolderChangedEventArgs e);
}
