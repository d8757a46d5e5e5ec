/*
 * Routes browser mouse-wheel events to registered elements. Each element is stored with a scroll
 * target, and MouseEnter and MouseLeave handlers flip an IsActive flag, so only elements the
 * pointer is over react. The static constructor hooks the DOM wheel events. OnMouseWheel
 * normalizes the delta, offers it to each active client, and scrolls a ScrollViewer by a fixed
 * step when the client leaves it unhandled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Browser;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// “鼠标滚轮”变化处理程序
    /// </summary>
    public class MouseWheelHelper
    {
        /// <summary>
        /// Pixels scrolled per wheel event that a client leaves unhandled, whatever the size of the
        /// delta.
        /// </summary>
        public static readonly double OneScrollHeight = 50;

        private class ClientInfo
        {
            public bool IsActive { get; set; }
            public FrameworkElement Scroll { get; set; }
            public ClientInfo(FrameworkElement Scroll, bool IsActive) { this.Scroll = Scroll; this.IsActive = IsActive; }
        }
        /// <summary>
        /// Keyed by the client element; the value holds its scroll target and whether the pointer
        /// is currently over it.
        /// </summary>
        private static Dictionary<IMouseWheelClient, ClientInfo> clients = new Dictionary<IMouseWheelClient, ClientInfo>();
        public static void AddClient<T>(T Element) where T : FrameworkElement, IMouseWheelClient
        {
            AddClient<T>(Element, Element);
        }
        public static void AddClient<T>(T Element, FrameworkElement ScrollParent) where T : FrameworkElement, IMouseWheelClient
        {
            // A repeat registration of the same element is ignored, so its mouse handlers are
            // attached only once.
            if (Element != null && ScrollParent != null && !clients.ContainsKey(Element))
            {
                clients.Add(Element, new ClientInfo(ScrollParent, false));
                MouseEventHandler GotFocusHandler = null, LostFocusHandler = null;
                // After the element is removed from clients, the next enter or leave event
                // detaches that handler instead of updating state; the other handler stays until
                // its own event fires.
                GotFocusHandler = (d, e) => { if (clients.ContainsKey(Element)) clients[Element].IsActive = true; else Element.MouseEnter -= GotFocusHandler; };
                LostFocusHandler = (d, e) => { if (clients.ContainsKey(Element)) clients[Element].IsActive = false; else Element.MouseLeave -= LostFocusHandler; };
                Element.MouseEnter += GotFocusHandler;
                Element.MouseLeave += LostFocusHandler;
            }
        }

        /// <summary>
        /// Only removes the dictionary entry; the mouse handlers unhook themselves on their next
        /// event.
        /// </summary>
        public static void RemoveClient(FrameworkElement Element)
        {
            IMouseWheelClient client = Element as IMouseWheelClient;
            if (client != null)
                if (clients.ContainsKey(client)) clients.Remove(client);
        }

        /// <summary>
        /// Runs before the class is first used, attaching OnMouseWheel to DOMMouseScroll and to
        /// onmousewheel on both window and document.
        /// </summary>
        static MouseWheelHelper()
        {
            HtmlPage.Window.AttachEvent("DOMMouseScroll", OnMouseWheel);
            HtmlPage.Window.AttachEvent("onmousewheel", OnMouseWheel);
            HtmlPage.Document.AttachEvent("onmousewheel", OnMouseWheel);
        }

        private static void OnMouseWheel(object sender, HtmlEventArgs args)
        {
            double delta = 0;
            ScriptObject eventObj = args.EventObject;
            // DOMMouseScroll's detail has the opposite sign from wheelDelta, so it is negated:
            // detail 3 (scrolling down) gives delta -3, the same sign as wheelDelta -120.
            if (eventObj.GetProperty("detail") != null && (double)eventObj.GetProperty("detail") != 0)
            {
                delta = -((double)eventObj.GetProperty("detail"));
            }
            else if (eventObj.GetProperty("wheelDelta") != null)
            {
                delta = ((double)eventObj.GetProperty("wheelDelta"));
            }

            MouseWheelEventArgs e = new MouseWheelEventArgs(delta);

            // All active clients share one event args object, so Handled set by one client also
            // stops scrolling for later active clients.
            foreach (var client in clients.Keys)
            {
                if (clients[client].IsActive)
                {
                    client.OnMouseWheel(e);
                    if (!e.Handled)
                    {
                        ScrollViewer vScroll = clients[client].Scroll as ScrollViewer;
                        // If the scroll target is not a ScrollViewer itself, the first one that
                        // GetFirstElementByType finds under it is used; if none is found, nothing
                        // scrolls.
                        if (vScroll == null)
                        {
                            vScroll = MyVisualTreeHelper.GetFirstElementByType(clients[client].Scroll, typeof(ScrollViewer)) as ScrollViewer;
                        }
                        if (vScroll != null)
                        {
                            // Only the sign is used: a negative delta scrolls down by
                            // OneScrollHeight, and any other delta, including zero, scrolls up.
                            if (delta < 0)
                                vScroll.ScrollToVerticalOffset(vScroll.VerticalOffset + OneScrollHeight);
                            else
                                vScroll.ScrollToVerticalOffset(vScroll.VerticalOffset - OneScrollHeight);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries the normalized wheel delta; a client sets Handled to skip the default scroll.
    /// </summary>
    public class MouseWheelEventArgs : EventArgs
    {
        public double WheelDelta { get; set; }
        public bool Handled;

        public MouseWheelEventArgs(double Delta)
        {
            this.WheelDelta = Delta;
        }
    }
}
