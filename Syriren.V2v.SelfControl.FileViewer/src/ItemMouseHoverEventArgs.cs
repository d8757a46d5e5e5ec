using System;
using System.Windows.Controls;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// Raised after the pointer rests on one item for the hover delay. Item is that item's
    /// container.
    /// </summary>
    public class ItemMouseHoverEventArgs : EventArgs
    {
        private ListBoxItem item;
        public ListBoxItem Item
        {
            get { return item; }
            set { item = value; }
        }

        public ItemMouseHoverEventArgs(ListBoxItem item)
        {
            this.Item = item;
        }
    }
}
