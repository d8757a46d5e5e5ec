/*
 * Three EventArgs subclasses each hold a dragged FrameworkElement, a start tag object and a mouse
 * Point. DragEventArgs and DragDropEventArgs also hold a target element, and DragDropEventArgs
 * adds a DropTag. Each constructor sets only the values it takes, so the flags and DropTag keep
 * their defaults.
 */
using System;
using System.Windows;
namespace Syriren
{
    public class DragEventArgs : EventArgs
    {
        public Point MousePosition { get; set; }
        public FrameworkElement DraggingElement { get; set; }
        public FrameworkElement TargetElement { get; set; }
        public object StartTag { get; set; }
        /// <summary>
        /// The constructor does not set Handled, so it is false until a handler sets it.
        /// </summary>
        public bool Handled { get; set; }

        public DragEventArgs(Point p, FrameworkElement fed, FrameworkElement fet, object tag)
        {
            MousePosition = p;
            DraggingElement = fed;
            TargetElement = fet;
            StartTag = tag;
        }
    }

    public class DragStartEventArgs : EventArgs
    {
        public FrameworkElement DraggingElement { get; set; }
        public object StartTag { get; set; }
        /// <summary>
        /// CancelDragging and Handled both start false, since the constructor sets neither.
        /// </summary>
        public bool CancelDragging { get; set; }
        public bool Handled { get; set; }
        public Point MousePosition { get; set; }
        public DragStartEventArgs(FrameworkElement de, object tag, Point p)
        {
            DraggingElement = de;
            StartTag = tag;
            MousePosition = p;
        }
    }

    public class DragDropEventArgs : EventArgs
    {
        public FrameworkElement DraggingElement { get; set; }
        public object StartTag { get; set; }
        /// <summary>
        /// The constructor leaves DropTag unset, so it stays null until something assigns it.
        /// </summary>
        public object DropTag { get; set; }
        public FrameworkElement TargetElement { get; set; }
        public Point MousePosition { get; set; }
        public bool Handled { get; set; }

        public DragDropEventArgs(FrameworkElement de, object startTag, FrameworkElement te, Point p)
        {
            DraggingElement = de;
            StartTag = startTag;
            TargetElement = te;
            MousePosition = p;
        }
    }
}
