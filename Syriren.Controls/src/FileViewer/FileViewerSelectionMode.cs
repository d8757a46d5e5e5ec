/*
 * Offers the selection choices for a file viewer: many items, or one.
 */
using System;
using System.Windows.Controls;

namespace Syriren.Controls.FileViewer
{
    public enum FileViewerSelectionMode
    {
        Extended, Single
    }
}
