/*
 * Contract for a draggable element: it supplies a copy to show during the drag and receives start
 * and finish callbacks; DragStartPosition offers Normal or UnderMouse placement.
 */
using System.Windows;

namespace Syriren
{
    public interface IDragElement
    {
        /// <summary>
        /// 拖拽时显示的等比例元素
        /// </summary>
        FrameworkElement DragCopy { get; }
        void OnDragStart(DragStartEventArgs e);
        void OnDragFinished(DragDropEventArgs e);

        /*
         * 这里不允许实现 MouseMove/MouseDown，
         * 拖动的过程由外部调用OnXXXX实现，DragElement无须关心具体拖动过程
         */
    }

    /// <summary>
    /// 支持拖动时鼠标的位置
    /// </summary>
    public enum DragStartPosition
    {
        Normal,
        UnderMouse
    }
}
