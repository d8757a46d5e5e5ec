/*
 * Passes a folder node and the file nodes under it to FolderChanged handlers, both set only
 * through the constructor.
 */
namespace Syriren.V2v.SelfControl
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 文件夹修改事件参数
	/// </summary>
	public class FolderChangedEventArgs : EventArgs
	{
		private FileNode folder;
		/// <summary>
		/// The caller's list reference is stored as passed.
		/// </summary>
		private List<FileNode> files;
		/// <summary>
		/// 修改之后的“文件夹”
		/// </summary>

		public FileNode Folder
		{
			get { return folder; }
			private set { folder = value; }
		}
		/// <summary>
		/// 修改之后的文件夹下的文件列表
		/// </summary>

		public List<FileNode> Files
		{
			get { return files; }
			private set { files = value; }
		}

		public FolderChangedEventArgs(FileNode fd, List<FileNode> fList)
		{
			Folder = fd;
			Files = fList;
		}
	}
}
