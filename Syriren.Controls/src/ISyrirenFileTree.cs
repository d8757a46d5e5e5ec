using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Syriren.Controls.FileTree;
using Syriren.FileSystem;

namespace Syriren.Controls
{
    /// <summary>
    /// 异常处理
    /// </summary>
    public enum FileTreeError
    {
        /// <summary>
        /// 忽略异常
        /// </summary>
        Cancel = 0,
    }

    /// <summary>
    /// 树控件枚举
    /// </summary>
    public enum FileTreeItemType
    {
        /// <summary>
        /// 正常文件夹
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 根目录
        /// </summary>
        Root = 1,

        /// <summary>
        /// 一级文件夹
        /// </summary>
        FirstLevel = 2
    }

    /// <summary>
    /// 树节点事件_节点收起
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NodeCollapsedEventHandler(object sender, NodeCollapsedEventArgs e);

    /// <summary>
    /// 树节点单击事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NodeClickEventHandler(object sender, NodeClickEventArgs e);

    /// <summary>
    /// 树节点事件_展开事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NodeExpandedEventHandler(object sender, NodeExpandedEventArgs e);

    /// <summary>
    /// Contract for the file tree control. Selection is exposed both as a FileNode and as a
    /// TreeViewItem, and the two must be kept in step.
    /// </summary>
    public interface ISyrirenFileTree
    {
        #region	设置属性

        /// <summary>
        /// 是否只显示文件夹
        /// </summary>
        bool OnlyShowFolder { get; set; }

        /// <summary>
        /// 返回或设置被选定的文件
        /// </summary>
        FileNode SelectedFile { get; set; }

        /// <summary>
        /// 被选中的项
        /// </summary>
        TreeViewItem SelectedItem { get; set; }

        /// <summary>
        /// 文件数据提供程序
        /// </summary>
        IFileSystemDataProvider DataProvider { get; set; }

        /// <summary>
        /// 根文件
        /// </summary>
        List<FileNode> RootFiles { get; }

        /// <summary>
        /// Template applied to the inner tree view; replacing it must keep the parts the control
        /// relies on.
        /// </summary>
        ControlTemplate TreeViewTemplate { get; set; }

        /// <summary>
        /// Style applied to the inner tree view, set together with TreeViewTemplate.
        /// </summary>
        Style TreeViewStyle { get; set; }
        #endregion

        #region 事件

        /// <summary>
        /// 打开文件夹失败
        /// </summary>
        event GetDataErrorEventHandler FolderOpenFailed;

        /// <summary>
        /// 节点双击
        /// </summary>
        event NodeClickEventHandler NodeDoubleClick;

        /// <summary>
        /// 文件夹变更事件
        /// </summary>
        event FolderChangedEventHandler FolderChanged;

        /// <summary>
        /// 文件变更事件
        /// </summary>
        event FileChangedEventHandler FileChanged;

        /// <summary>
        /// Raised with the new FileNode only; it is separate from NodeClick, which carries the
        /// TreeViewItem.
        /// </summary>
        event EventHandler<FileTree.SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// 节点项完成
        /// </summary>
        event EventHandler<ItemLoadedEventArgs> ItemLoaded;

        /// <summary>
        /// 节点单击事件
        /// </summary>
        event NodeClickEventHandler NodeClick;

        #endregion

        /// <summary>
        /// 打开指定目录
        /// </summary>
        /// <param name="path"></param>
        void GoPath(string path);

        /// <summary>
        /// 打开父级
        /// </summary>
        /// <param name="basePath">参考路径</param>
        void GoParent(string basePath);

        /// <summary>
        /// 刷新指定目录
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="select"></param>
        void RefreshPath(string fullpath, bool select);

        /// <summary>
        /// Overload that refreshes fullpath and then selects the entry at selectPath instead of a
        /// yes-or-no selection flag.
        /// </summary>
        void RefreshPath(string fullpath, string selectPath);

        /// <summary>
        /// 刷新上一级目录
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="select"></param>
        void RefreshParentPath(string fullpath, bool select);

        /// <summary>
        /// 添加项
        /// </summary>
        /// <param name="node">添加的文件记录</param>
        /// <param name="path">父级文件夹路径</param>
        void AddItem(FileNode node, string path);

        /// <summary>
        /// 获取根文件
        /// </summary>
        /// <param name="cb">在执行异步时指定回调方法，否则获取数据后立即返回。</param>
        void GetRootFiles(GetFilesCallback cb);
    }
}
