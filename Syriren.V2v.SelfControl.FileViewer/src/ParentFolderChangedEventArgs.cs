using System;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// Path is the folder now shown. It may be an empty FileSystem.FileNode when no folder was given.
    /// </summary>
    public class ParentFolderChangedEventArgs : EventArgs
    {
        private FileSystem.FileNode path;
        public FileSystem.FileNode Path
        {
            get { return path; }
            set { path = value; }
        }

        public ParentFolderChangedEventArgs(FileSystem.FileNode path)
        {
            this.Path = path;
        }
    }
}
