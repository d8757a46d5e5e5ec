using System;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// Reports an item opened by a double click or by Enter. Path is the node's path, and isFolder
    /// comes from its IsDirectory.
    /// </summary>
    public class ItemDoubleClickEventArgs : EventArgs
    {
        private string path;
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        private bool folder;
        public bool isFolder
        {
            get { return folder; }
            set { folder = value; }
        }

        public ItemDoubleClickEventArgs(string path, bool isFolder)
        {
            this.Path = path;
            this.isFolder = isFolder;
        }
    }
}
