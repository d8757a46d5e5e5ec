using System.Windows;
using System.Windows.Controls;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// 鼠标箱滚动事件处理
    /// </summary>
    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);
}
