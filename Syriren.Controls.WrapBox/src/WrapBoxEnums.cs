/*
 * Declares selection state and mode enums, plus a delegate type that turns an item object into a
 * string key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syriren.Controls;

namespace Syriren.Controls
{
    public enum SelectionState
    {
        Unselected,
        Selected
    }

    public delegate string WrapBoxItemKeyGenerator(object item);

    public enum WrapBoxSelectionMode
    {
        Extended,
        Single
    }
}
