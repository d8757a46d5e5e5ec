/*
 * Callbacks a drop target gets as a drag enters it, leaves it, and drops onto it.
 */
namespace Syriren
{
    public interface IDragTarget
    {
        void OnDragEnter(DragEventArgs e);
        void OnDragOut(DragEventArgs e);
        void OnDragDrop(DragDropEventArgs e);
    }
}
