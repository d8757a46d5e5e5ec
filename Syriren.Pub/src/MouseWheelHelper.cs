/*
 * Scrolls the element under a mouse wheel event, picking a method by the sender's type: a ListBox
 * through its VirtualizingStackPanel or ScrollViewer, a ScrollViewer directly, a DataGrid through
 * its automation scroll pattern, and anything else through a ScrollViewer found inside it.
 * AddClient wires an element's MouseWheel to this handler.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation;

namespace Syriren
{
    #region MouseWheelHelper

    /// <summary>
    /// 整理版本，用于处理鼠标滚轮的动作
    /// 1、某些支持滚动、_mouseWheelClient中又没有包含的control可以滚动
    /// 2、支持设定的滚动增量 																
    /// MSDN参考资料：http://code.msdn.microsoft.com/Forum-Thread-Redirect-bb773f17/
    /// </summary>
    public class MouseWheelHelper
    {

        public static void Element_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // 120 is one wheel notch; integer division means Delta -240 gives 2 steps while a
            // partial notch such as 60 gives 0, so nothing scrolls.
            int iStep = Math.Abs(e.Delta / 120);

            if (sender is System.Windows.Controls.ListBox)
            {   // 多数情况下是 ListBox 有 Scroll
                VirtualizingStackPanel vsp = MyVisualTreeHelper.GetFirstElementByType(sender as FrameworkElement, typeof(VirtualizingStackPanel)) as VirtualizingStackPanel;
                if (vsp != null)
                {
                    if (e.Delta < 0)
                    {
                        for (int i = 0; i < iStep; i++)
                        {
                            vsp.MouseWheelDown();
                        }
                    }
                    else if (e.Delta > 0)
                    {
                        for (int i = 0; i < iStep; i++)
                        {
                            vsp.MouseWheelUp();
                        }
                    }
                }
                else
                {   // ListBox 没有 Scroll，只有 Scrollviewer
                    ScrollViewer sv = MyVisualTreeHelper.GetFirstElementByType(sender as FrameworkElement, typeof(ScrollViewer)) as ScrollViewer;
                    if (sv != null)
                    {
                        // Each step moves half the ListBox's height; a positive Delta (wheel up)
                        // lowers the offset. Example: Delta 120 and height 300 move the offset up
                        // by 150.
                        sv.ScrollToVerticalOffset(sv.VerticalOffset - iStep * Math.Sign(e.Delta) * (sender as ListBox).ActualHeight / 2);
                    }
                }
            }
            else if (sender is ScrollViewer)
            {   // ScrollViewer 相对单纯
                ScrollViewer sv = sender as ScrollViewer;
                sv.ScrollToVerticalOffset(sv.VerticalOffset - iStep * Math.Sign(e.Delta) * (sender as ScrollViewer).ActualHeight / 2);
            }
            else if (sender is DataGrid)
            {   // 例子: MailList -> CommonGrid -> DataGrid
                // DataGrid 不带有 ListBox 和 ScrollViewer 层级结构，所以作特殊处理
                DataGrid dg = sender as DataGrid;

                // DataGrid is scrolled through UI automation: each step is one small vertical
                // increment or decrement, with horizontal left unchanged.
                DataGridAutomationPeer peer = new DataGridAutomationPeer(dg);
                IScrollProvider scrollProvider = peer.GetPattern(PatternInterface.Scroll) as IScrollProvider;

                if (scrollProvider != null)
                {
                    for (int i = 0; i < iStep; i++)
                    {
                        if (e.Delta < 0) scrollProvider.Scroll(ScrollAmount.NoAmount, ScrollAmount.SmallIncrement);
                        else scrollProvider.Scroll(ScrollAmount.NoAmount, ScrollAmount.SmallDecrement);
                    }
                }
            }
            else
            {
                ScrollViewer sv = MyVisualTreeHelper.GetFirstElementByType(sender as FrameworkElement, typeof(ScrollViewer)) as ScrollViewer;
                if (sv != null)
                {
                    // Fallback moves a fixed 48 pixels per step.
                    sv.ScrollToVerticalOffset(sv.VerticalOffset - iStep * Math.Sign(e.Delta) * 48);
                }
            }
        }


        public static void AddClient(UIElement Element)
        {
            // Removing first keeps the handler attached once, however often AddClient is called
            // for the same element.
            Element.MouseWheel -= new MouseWheelEventHandler(Element_MouseWheel);
            Element.MouseWheel += new MouseWheelEventHandler(Element_MouseWheel);
            
        }
    }
    #endregion
}
