/*
 * Defines the page contract. A page links to one parent and one child BasePage, and carries
 * window-style, move and resize settings. It raises Quit and WindowStyleChanged events, and can be
 * put into and taken out of a waiting state, which IsWaiting reports. Logging is inherited from
 * IPageLogable.
 */
using System;
using System.Windows.Controls;
using Syriren.Log;

namespace Syriren
{
    public interface ISyrirenPage : IPageLogable
    {
        BasePage ParentPage { get; }
        BasePage ChildPage { get; }
        WindowStyle WindowStyle { get; set; }
        MoveStyle MoveStyle { get; set; }
        ResizeMode ResizeMode { get; set; }
        void AddChildPage(BasePage page);
        void AddChildPage(BasePage page, bool parentWait);
        event EventHandler<QuitEventArgs> Quit;
        event WindowStyleChangedEvent WindowStyleChanged;
        void Close();
        void UIWait();
        void UIActive();
        bool IsWaiting();
        void BindParentPage(BasePage pPage);
    }

    public enum WindowStyle
    {
        Max,
        Stretch,
        Center,
        Close,
        Window,
        NoWindow,
        StackingWindow
    }

    public enum ResizeMode
    {
        NoResize,
        CanResize
    }

    public enum MoveStyle
    {
        Immovable,
        InsideApplication,
        InsideParent,
        Anywhere
    }

    public delegate void WindowStyleChangedEvent(object sender, WindowStyleChangedEventArgs e);
}
