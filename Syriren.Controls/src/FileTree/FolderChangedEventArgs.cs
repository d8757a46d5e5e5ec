/*
 * Event data holding the new folder, the previous folder and a file list.
 */
using System;
using System.Collections.Generic;
using Syriren.FileSystem;

namespace Syriren.Controls.FileTree
{
    public class FolderChangedEventArgs : EventArgs
    {
        public FileNode Folder
        {
            get;
            private set;
        }
        public FileNode OldFolder
        {
            get;
            private set;
        }
        public List<FileNode> Files
        {
            get;
            private set;
        }
        public FolderChangedEventArgs(FileNode fd, FileNode ofd, List<FileNode> fList)
        {
            this.Folder = fd;
            this.Files = fList;
            this.OldFolder = ofd;

            // A null list is replaced by an empty one, so handlers can read Files without a null
            // check.
            if (this.Files == null)
                this.Files = new List<FileNode>();

        }
    }
}
