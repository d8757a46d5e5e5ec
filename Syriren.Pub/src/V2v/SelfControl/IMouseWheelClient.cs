/*
 * Contract for objects that react to mouse-wheel events passed to them.
 */
namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// 处理鼠标箱滚动功能的客户端接口。
    /// </summary>
    public interface IMouseWheelClient
    {
        void OnMouseWheel(MouseWheelEventArgs e);
    }
}
