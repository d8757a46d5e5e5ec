/*
 * Event data for ISyrirenFileViewer.ItemMouseHover, carrying a ListBoxItem. Item has a public
 * setter, so anyone holding the args can replace it.
 */
using System;
using System.Windows.Controls;

namespace Syriren.Controls.FileViewer
{
    public class ItemMouseHoverEventArgs : EventArgs
    {
        private ListBoxItem _item;

        public ListBoxItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public ItemMouseHoverEventArgs(ListBoxItem item)
        {
            Item = item;
        }
    }
}
