/*
 * Event data that wraps a single object of any type, which handlers can both read and replace.
 */
using System;

namespace Syriren.Controls.ListView
{
    public class ListViewItemDoubleClickEventArgs : EventArgs
    {
        private object _item;

        public object Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public ListViewItemDoubleClickEventArgs(object item)
        {
            // Null is stored as-is, with no check.
            Item = item;
        }
    }
}
