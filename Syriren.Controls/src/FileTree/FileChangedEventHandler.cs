
namespace Syriren.Controls.FileTree
{
    /// <summary>
    /// 文件变更事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void FileChangedEventHandler(object sender, FileChangedEventArgs e);
}
