/*
 * Hosts a log panel inside a given panel with z-index 100 and lets it be shown or hidden. IsOpen
 * maps straight to the panel's Visible flag, a PotentialError from the panel opens it, and while
 * logging is enabled, key-ups reaching the parent panel toggle it. The constructor fixes look and
 * stacking, then SetPosition sizes the panel and adds it to a parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Syriren.Log
{
    /// <summary>
    /// 打开冒泡。v2v版本的。
    /// 
    /// </summary>
    public class LogPop
    {
        private LogPanel _logPanel;
        /// <summary>
        /// 是否开启
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _logPanel.Visible;
            }
            set
            {
                _logPanel.Visible = value;
            }
        }
        /// <summary>
        /// NaN width and height let the panel size itself: at least 100 wide and stretched
        /// vertically.
        /// </summary>
        public LogPop(Panel Parent)
            : this(Parent, double.NaN, double.NaN)
        { }
        /// <summary>
        /// 构造。
        /// </summary>
        /// <param name="Parent">一定要有这个父panel</param>
        public LogPop(Panel Parent, double width, double height)
        {
            _logPanel = new LogPanel();
            _logPanel.PotentialError += (sender, e) =>
            {
                IsOpen = true;
            };
            Parent.KeyUp += (sender, e) =>
            {
                if (LogHelper.IsEnabled)
                {
                    // Ctrl or Ctrl+Shift with L, O or G toggles the panel; other modifier
                    // combinations are ignored.
                    if ((e.Key == Key.L || e.Key == Key.O || e.Key == Key.G) && (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) || Keyboard.Modifiers == ModifierKeys.Control))
                    {
                        IsOpen = !IsOpen;
                    }
                }
            };
            _logPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            _logPanel.Visibility = Visibility.Collapsed;
            _logPanel.SetValue(Canvas.ZIndexProperty, 100);
            SetPosition(Parent, width, height);
        }
        public void SetPosition(Panel Parent, double width, double height)
        {
            // A panel already inside a Panel is moved to the new parent; if its current parent is
            // not a Panel, the call changes nothing.
            if (_logPanel.Parent != null)
            {
                Panel pan = _logPanel.Parent as Panel;
                if (pan != null)
                    pan.Children.Remove(_logPanel);
                else
                    return;
            }
            if (double.IsNaN(width))
                _logPanel.MinWidth = 100;
            else
                _logPanel.Width = width;
            if (double.IsNaN(height))
                _logPanel.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            else
                _logPanel.Height = height;
            Parent.Children.Add(_logPanel);
        }
    }
}
