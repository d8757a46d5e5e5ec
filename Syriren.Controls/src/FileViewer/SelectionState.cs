/*
 * Two-value enum marking an item as unselected or selected.
 */
namespace Syriren.Controls.FileViewer
{
    public enum SelectionState { Unselected, Selected }
}
