/*
 * Event data for ISyrirenFileViewer.FolderChanged. Path holds a FileNode object, not a string, and
 * has a public setter.
 */
using System;
using Syriren.FileSystem;

namespace Syriren.Controls.FileViewer
{
    public class ParentFolderChangedEventArgs : EventArgs
    {
        private FileNode _path;

        public FileNode Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public ParentFolderChangedEventArgs(FileNode path)
        {
            Path = path;
        }
    }
}
