/*
 * Pairs a loaded tree view item with its file tree item type, and adds a Cancel flag that anyone
 * holding the argument can change.
 */
using System;
using System.Windows.Controls;

namespace Syriren.Controls
{
    public class ItemLoadedEventArgs : System.EventArgs
    {
        #region Properties

        public TreeViewItem Item { get; set; }
        public FileTreeItemType Type { get; set; }
        /// <summary>
        /// Defaults to false, because the constructor never sets it.
        /// </summary>
        public bool Cancel { get; set; }
        #endregion

        #region Constructors

        public ItemLoadedEventArgs(TreeViewItem item, FileTreeItemType type)
        {
            Item = item;
            Type = type;
        }
        #endregion
    }
}
