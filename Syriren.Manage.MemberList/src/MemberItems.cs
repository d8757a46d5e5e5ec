using System;
using System.Windows;
using System.Windows.Controls;

namespace Syriren.Manage.MemberList
{
    public delegate void MemberItemAction(TreeViewItem item);

    /// <summary>
    /// Controls whether the picker allows one member or several to be chosen.
    /// </summary>
    public enum PeerPickerSelectionMode
    {
        /// <summary>
        /// Indicates that only one item can be selected. This is the default.
        /// </summary>
        Single = 0,
        /// <summary>
        /// Allows more than one member to be selected at once.
        /// </summary>
        Extended = 1
    }
}
