
namespace Syriren.Controls.FileTree
{
    /// <summary>
    /// 文件夹变更事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void FolderChangedEventHandler(object sender, FolderChangedEventArgs e);
}
