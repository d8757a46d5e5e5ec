namespace Syriren.Jalleza.SelfControl {
  using System.Collections.Generic;

	/// <summary>
	/// Contract for a file viewer: current folder, selection in either mode, and folder,
	/// double-click and hover events.
	/// </summary>
	public interface IFileViewer
	{
		FileNode SelectedFile { get; }
		List<FileNode> SelectedFiles { get; }
		FileNode CurrentFolder { get; set; }
		FileViewerSelectionMode SelectionMode { get; set; }

		void FillListBox(List<FileNode> fileList, FileNode parentPath, string selectPath);
		void SelectAll();

		event ParentFolderChangedEventHandler FolderChanged;
		event ItemDoubleClickEventHandler ItemDoubleClick;
		event System.EventHandler<ItemMouseHoverEventArgs> ItemMouseHover;
	}
}
