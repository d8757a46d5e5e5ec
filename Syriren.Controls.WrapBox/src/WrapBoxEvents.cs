/*
 * Defines four event argument types that each wrap one settable value; three carry a ListBoxItem,
 * while the loading-item arguments carry the raw item data as a plain object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syriren.Controls;

namespace Syriren.Controls
{
    public class WrapBoxItemMouseHoverEventArgs : EventArgs
    {
        private ListBoxItem p_Item;

        public ListBoxItem Item
        {
            get { return p_Item; }
            // Public, so the item can be replaced after construction rather than fixed by the
            // constructor.
            set { p_Item = value; }
        }

        public WrapBoxItemMouseHoverEventArgs(ListBoxItem item)
            : base()
        {
            Item = item;
        }
    }

    public class WrapBoxItemLoadedEventArgs : EventArgs
    {
        private ListBoxItem p_Item;

        public ListBoxItem Item
        {
            get { return p_Item; }
            set { p_Item = value; }
        }

        public WrapBoxItemLoadedEventArgs(ListBoxItem item)
            : base()
        {
            Item = item;
        }
    }

    public class WrapBoxLoadingItemEventArgs : EventArgs
    {
        private object p_ItemData;

        /// <summary>
        /// Typed as object and holding item data rather than a ListBoxItem container; null is
        /// accepted since nothing checks it.
        /// </summary>
        public object ItemData
        {
            get { return p_ItemData; }
            set { p_ItemData = value; }
        }

        public WrapBoxLoadingItemEventArgs(object item)
            : base()
        {
            ItemData = item;
        }
    }

    public class WrapBoxItemDoubleClickEventArgs : EventArgs
    {
        private ListBoxItem p_Item;

        public ListBoxItem Item
        {
            get { return p_Item; }
            set { p_Item = value; }
        }

        public WrapBoxItemDoubleClickEventArgs(ListBoxItem item)
            : base()
        {
            // No null check, so a null item is passed on to handlers as is.
            Item = item;
        }
    }
}
