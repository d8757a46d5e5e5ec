/*
 * Event data for ISyrirenFileViewer.LoadingItem: a ListBoxItem plus the parent path as a plain
 * string, unlike FolderChanged, which passes a FileNode. Both properties have public setters.
 */
using System;
using System.Windows.Controls;

namespace Syriren.Controls
{
    public class ListBoxLoadingItemEventArgs : EventArgs
    {
        private ListBoxItem _item;

        public ListBoxItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        private string _parentPath;

        public string ParentPath
        {
            get { return _parentPath; }
            set { _parentPath = value; }
        }

        public ListBoxLoadingItemEventArgs(ListBoxItem item, string parentPath)
        {
            Item = item;
            ParentPath = parentPath;
        }
    }
}
