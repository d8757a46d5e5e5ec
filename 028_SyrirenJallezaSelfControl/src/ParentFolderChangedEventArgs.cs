using System;

namespace Syriren.Jalleza.SelfControl
{
    /// <summary>
    /// Path is the folder now shown. It may be an empty FileNode when no folder was given.
    /// </summary>
    public class ParentFolderChangedEventArgs : EventArgs
    {
        private FileNode path;
        public FileNode Path
        {
            get { return path; }
            set { path = value; }
        }

        public ParentFolderChangedEventArgs(FileNode path)
        {
            this.Path = path;
        }
    }
}
