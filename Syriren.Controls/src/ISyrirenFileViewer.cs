/*
 * Sets the contract for a file-list control. Callers populate it through FillListBox or AddItem,
 * move between folders with CurrentFolder and the GoParent command, and read the selection through
 * SelectedFile or SelectedFiles. They then react to the folder-changed, file-changed,
 * double-click, hover and item-loading events. File sizes come from a settable IFileSizeProvider.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Syriren.Controls.FileViewer;
using Syriren.FileSystem;

namespace Syriren.Controls
{
    public interface ISyrirenFileViewer
    {
        FileNode SelectedFile { get; }
         List<FileNode> SelectedFiles { get; }
         FileNode CurrentFolder { get; set; }
         FileViewerSelectionMode SelectionMode { get; set; }

         bool AllowDrag { get; set; }
         IFileSizeProvider FileSizeProvider { get; set; }

         ICommand GoParent { get; set; }
        void FillListBox(IEnumerable<FileNode> fileList, FileNode parentPath, string selectPath);
        void SelectAll();
        void UnSelectAll();
        void AddItem(FileNode node);

        event ParentFolderChangedEventHandler FolderChanged;
        event EventHandler FileChanged;
        event ItemDoubleClickEventHandler ItemDoubleClick;

        event EventHandler<ItemMouseHoverEventArgs> ItemMouseHover;
        event EventHandler<ListBoxLoadingItemEventArgs> LoadingItem;

    }

}
