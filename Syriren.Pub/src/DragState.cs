/*
 * Progress of a drag: idle, button pressed, then dragging.
 */
namespace Syriren
{
    public enum DragState
    {
        None,
        MouseDown,
        Dragging
    }
}
