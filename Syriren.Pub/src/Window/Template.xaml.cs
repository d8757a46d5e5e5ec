/*
 * Declares a UserControl that exposes the parts of a window as settable properties: a mask layer,
 * body, header, container grid, minimize, maximize and close buttons, show, hide and close
 * storyboards, a title, an icon and a resize image. It has no logic, and each auto-property starts
 * null until assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Browser;

namespace Syriren.Window
{
    public class Template : UserControl
    {
        //蒙版层
        public UIElement MaskGrid { get; set; }

        //主体部分
        public FrameworkElement Body { get; set; }

        //头部
        public FrameworkElement Header { get; set; }

        //容器
        public Grid Container { get; set; }

        //最小化按钮
        public Button MinButton { get; set; }

        //最大化按钮
        public Button MaxButton { get; set; }

        //关闭按钮
        public Button CloseButton { get; set; }

        //窗口展开方法集
        public Storyboard UIShowDo { get; set; }

        //窗口收起方法集
        public Storyboard UIHideDo { get; set; }

        //窗口退出方法集
        public Storyboard UICloseDo { get; set; }

        //标题
        public TextBlock Title { get; set; }

        //图标
        public ImageSource Icon { get; set; }

        //可变大小按钮
        public Image SizeChangeButton { get; set; }
    }
}
