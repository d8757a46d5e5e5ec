/*
 * Contract for a file list view: it exposes the current folder and selected file nodes, fills from
 * a supplied node list, and raises folder-change, double-click and hover events.
 */
namespace Syriren.V2v.SelfControl {
  using System.Collections.Generic;

	public interface IFileViewer
	{
		FileSystem.FileNode SelectedFile { get; }
		List<FileSystem.FileNode> SelectedFiles { get; }
		FileSystem.FileNode CurrentFolder { get; set; }
		FileViewerSelectionMode SelectionMode { get; set; }

		void FillListBox(List<FileSystem.FileNode> fileList, FileSystem.FileNode parentPath, string selectPath);
		void SelectAll();

		event ParentFolderChangedEventHandler FolderChanged;
		event ItemDoubleClickEventHandler ItemDoubleClick;
		event System.EventHandler<ItemMouseHoverEventArgs> ItemMouseHover;
	}
}
