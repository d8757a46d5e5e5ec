/*
 * Carries one object of any type as event data, and handlers can read it or swap it.
 */
using System;

namespace Syriren.Controls.ListView
{
    public class ListViewItemMouseHoverEventArgs : EventArgs
    {
        private object _item;

        public object Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public ListViewItemMouseHoverEventArgs(object item)
        {
            // The value is assigned through the setter, which accepts null unchecked.
            Item = item;
        }
    }
}
