using System;
using Microsoft.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace Syriren.V2v.SelfControl
{
	/// <summary>
	/// 文件改变事件的委托
	/// </summary>
	public delegate void FileChangedEventHandler(object sender, FileChangedEventArgs e);

	/// <summary>
	/// 文件夹改变事件的委托
	/// </summary>
	public delegate void FolderChangedEventHandler(object sender, FolderChangedEventArgs e);

	/// <summary>
	/// 文件系统 TreeView 的辅助接口
	/// </summary>
	public interface IFileTree
	{
		/// <summary>
		/// 指定是否只显示文件夹
		/// </summary>
		bool OnlyShowFolder { get; set; }
		/// <summary>
		/// 绑定数据源的属性。指示当前文件夹下的选择项Node
		/// </summary>
		FileNode SelectedFile { get; set; }
		/// <summary>
		/// 数据提供器
		/// </summary>
		IFileSystemDataProvider DataProvider { get; set; }

		/// <summary>
		/// Raised when a folder's contents cannot be read.
		/// </summary>
		event GetDataErrorEventHandler FolderOpenFailed;
		/// <summary>
		/// 双击节点
		/// </summary>
		event NodeClickEventHandler NodeDoubleClick;
		/// <summary>
		/// 文件夹改变的事件
		/// </summary>
		event FolderChangedEventHandler FolderChanged;
		/// <summary>
		/// 文件改变事件
		/// </summary>
		event FileChangedEventHandler FileChanged;
		/// <summary>
		/// 文件树选择发生变化
		/// </summary>
		event EventHandler<SelectionChangedEventArgs> SelectionChanged;
		/// <summary>
		/// Navigates the tree to the given path.
		/// </summary>
		void GoPath(string path);
		/// <summary>
		/// Navigates to the parent of the given path.
		/// </summary>
		void GoParent(string basePath);
		/// <summary>
		/// 刷新节点
		/// </summary>
		void RefreshPath(string fullpath, bool select);
	}

	/// <summary>
	/// 节点单击事件的委托
	/// </summary>
	public delegate void NodeClickEventHandler(object sender, NodeClickEventArgs e);
}
