/*
 * Lets an object hand out a visual element for task drag-and-drop.
 */
using System.Windows;


namespace Syriren
{
    /// <summary>
    /// 获得(表示可以获得)外观控件用于任务拖放。
    /// </summary>
    public interface IHasDragCopy
    {
        FrameworkElement DragCopy { get; }
    }
}
