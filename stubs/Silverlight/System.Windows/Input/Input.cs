// Silverlight stand-in: System.Windows.Input (mouse and key event data, Key, ModifierKeys, Keyboard, Cursor). Not
// Silverlight's code: the host stand-in fills the event data when it plays the user's input.
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows.Input
{
    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Ctrl = 5, Alt = 6, CapsLock = 7, Escape = 8, Space = 9,
        PageUp = 10, PageDown = 11, End = 12, Home = 13, Left = 14, Up = 15, Right = 16, Down = 17, Insert = 18, Delete = 19,
        D0 = 20, D1 = 21, D2 = 22, D3 = 23, D4 = 24, D5 = 25, D6 = 26, D7 = 27, D8 = 28, D9 = 29,
        A = 30, B = 31, C = 32, D = 33, E = 34, F = 35, G = 36, H = 37, I = 38, J = 39, K = 40, L = 41, M = 42, N = 43, O = 44,
        P = 45, Q = 46, R = 47, S = 48, T = 49, U = 50, V = 51, W = 52, X = 53, Y = 54, Z = 55,
        F1 = 56, F2 = 57, F3 = 58, F4 = 59, F5 = 60, F6 = 61, F7 = 62, F8 = 63, F9 = 64, F10 = 65, F11 = 66, F12 = 67,
        NumPad0 = 68, NumPad1 = 69, NumPad2 = 70, NumPad3 = 71, NumPad4 = 72, NumPad5 = 73, NumPad6 = 74, NumPad7 = 75, NumPad8 = 76, NumPad9 = 77,
        Multiply = 78, Add = 79, Subtract = 80, Decimal = 81, Divide = 82, Unknown = 255
    }

    [Flags]
    public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4, Windows = 8, Apple = 8 }

    public static class Keyboard
    {
        /// <summary>Set by the host stand-in while it plays a key or a click with modifiers.</summary>
        public static ModifierKeys Modifiers { get; set; }
        public static UIElement FocusedElement { get { return Control.Focused; } }
    }

    public static class FocusManager
    {
        public static object GetFocusedElement() { return Control.Focused; }
    }

    public sealed class Cursor
    {
        internal Cursor(string name) { Name = name; }
        internal string Name;
        public override string ToString() { return Name; }
    }

    public static class Cursors
    {
        public static Cursor Arrow { get { return new Cursor("Arrow"); } }
        public static Cursor Hand { get { return new Cursor("Hand"); } }
        public static Cursor Wait { get { return new Cursor("Wait"); } }
        public static Cursor IBeam { get { return new Cursor("IBeam"); } }
        public static Cursor SizeNS { get { return new Cursor("SizeNS"); } }
        public static Cursor SizeWE { get { return new Cursor("SizeWE"); } }
        public static Cursor SizeNWSE { get { return new Cursor("SizeNWSE"); } }
        public static Cursor SizeNESW { get { return new Cursor("SizeNESW"); } }
        public static Cursor Stylus { get { return new Cursor("Stylus"); } }
        public static Cursor Eraser { get { return new Cursor("Eraser"); } }
        public static Cursor None { get { return new Cursor("None"); } }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        /// <summary>The position of the mouse relative to the root visual (the host stand-in sets it).</summary>
        internal Point Position;
        public MouseEventArgs() { }
        internal MouseEventArgs(Point position) { Position = position; }
        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null) return Position;
            Point o = UIElement.OffsetToRoot(relativeTo);
            return new Point(Position.X - o.X, Position.Y - o.Y);
        }
        /// <summary>
        /// Always null in this stub, unlike Silverlight, which hands back a StylusDevice for the
        /// device that raised the event.
        /// </summary>
        public StylusDevice StylusDevice { get { return null; } }
    }

    public sealed class StylusDevice { }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs() { }
        internal MouseButtonEventArgs(Point position, int clickCount) : base(position) { ClickCount = clickCount; }
        public bool Handled { get; set; }
        public int ClickCount { get; internal set; }
    }

    public sealed class MouseWheelEventArgs : MouseEventArgs
    {
        internal MouseWheelEventArgs(Point position, int delta) : base(position) { Delta = delta; }
        public int Delta { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key, int platformKeyCode) { Key = key; PlatformKeyCode = platformKeyCode; }
        public Key Key { get; private set; }
        public int PlatformKeyCode { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class TextCompositionEventArgs : RoutedEventArgs
    {
        public string Text { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void TextCompositionEventHandler(object sender, TextCompositionEventArgs e);
}

namespace System.Windows
{
    public sealed class DragEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public IDataObject Data { get; internal set; }
        /// <summary>
        /// Always returns a zero Point whatever relativeTo is, unlike Silverlight, which gives the
        /// drag position relative to that element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
    }

    public interface IDataObject
    {
        object GetData(string format);
        bool GetDataPresent(string format);
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);
}
