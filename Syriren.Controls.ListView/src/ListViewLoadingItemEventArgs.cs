/*
 * Event data holding a single untyped object, which the constructor sets and the public setter can
 * later replace.
 */
using System;

namespace Syriren.Controls.ListView
{
    public class ListViewLoadingItemEventArgs : EventArgs
    {
        private object _item;

        public object Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public ListViewLoadingItemEventArgs(object item)
        {
            Item = item;
        }
    }
}
