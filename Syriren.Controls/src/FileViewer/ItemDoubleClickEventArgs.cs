/*
 * Carries the path of a double-clicked item and whether it is a folder as event data; the
 * constructor sets both, and the public setters let handlers change them afterwards.
 */
using System;

namespace Syriren.Controls.FileViewer
{
    public class ItemDoubleClickEventArgs : EventArgs
    {
        string pathValue;
        public string Path
        {
            get
            {
                return pathValue;
            }
            set
            {
                pathValue = value;
            }
        }
        bool folderValue;
        public bool isFolder
        {
            get
            {
                return folderValue;
            }
            set
            {
                folderValue = value;
            }
        }
        public ItemDoubleClickEventArgs(string path, bool isFolder)
        {
            Path = path;
            // The this qualifier is required here because the parameter shadows the isFolder
            // property.
            this.isFolder = isFolder;
        }

    }
}
