/*
 * Draws a dashed rubber-band rectangle in a popup while the mouse is dragged over a host element,
 * and reports each new selection rectangle to listeners. Calls must come in order: HandleMouseDown
 * captures the mouse and records the start point, HandleMouseMove clamps the cursor to the host
 * and raises SelectedRectChanged with the old and new rectangles, and HandleMouseUp releases
 * capture and hides the popup. IsBusy is true between down and up.
 */
namespace Syriren.Jalleza.SelfControl {
  using System;
  using System.Windows;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Shapes;

  public class DragSelectManager {
    // parent element for any clever calculations and containing element.
    private FrameworkElement _parent;

    private bool _mDown;
    private Point _startPos;
    private GeneralTransform _trans;

    // Tracks changes to the selection rectangle
    public event EventHandler<SelectedRectChangedEventArgs> SelectedRectChanged;

    public bool IsBusy {
      get { return _mDown; }
    }

    private Popup _popup = new Popup();
    private Rectangle rect = new Rectangle();

    private Rect _lastRect = Rect.Empty;

    public DragSelectManager() {
      rect.Stroke = new SolidColorBrush(Colors.Black);
      rect.StrokeThickness = 1;
      rect.IsHitTestVisible = false;

      DoubleCollection dc = new DoubleCollection();
      dc.Add(1);
      dc.Add(2);
      rect.StrokeDashArray = dc;

      _popup.Child = rect;
    }

    public void HandleMouseDown(MouseButtonEventArgs e, FrameworkElement parent) {
      if (parent == null)
        throw new ArgumentException("parent not set");

      _parent = parent;
      // The transform to root coordinates is taken once per drag, so moving the host during a drag
      // is not reflected.
      _trans = _parent.TransformToVisual(null);

      _parent.CaptureMouse();
      _mDown = true;
      _startPos = e.GetPosition(_parent);
      _popup.HorizontalOffset = _lastRect.X = _startPos.X;
      _popup.VerticalOffset = _lastRect.Y = _startPos.Y;
      // The first SelectedRectChanged then reports this zero-size rectangle at the start point as
      // the old rectangle.
      _lastRect.Width = _lastRect.Height = 0;
      _popup.IsOpen = true;
    }

    public void HandleMouseMove(MouseEventArgs e) {
      if (_mDown) {
        Point cur = e.GetPosition(_parent);
        cur.X = Math.Max(0, cur.X);
        cur.Y = Math.Max(0, cur.Y);
        cur.X = Math.Min(_parent.ActualWidth, cur.X);
        cur.Y = Math.Min(_parent.ActualHeight, cur.Y);

        // Size is the absolute difference and the top-left is the smaller coordinate, so dragging
        // up or left works: start (50,40) and cursor (20,60) give (20,40) sized 30 by 20.
        rect.Width = Math.Abs(_startPos.X - cur.X);
        rect.Height = Math.Abs(_startPos.Y - cur.Y);
        cur.X = Math.Min(_startPos.X, cur.X);
        cur.Y = Math.Min(_startPos.Y, cur.Y);

        var newRect = new Rect( cur.X, cur.Y, rect.Width, rect.Height );
        if ( SelectedRectChanged != null )
          SelectedRectChanged(this, new SelectedRectChangedEventArgs(_lastRect, newRect));
        _lastRect = newRect;

        Point p2 = _trans.Transform(cur);
        _popup.HorizontalOffset = p2.X;
        _popup.VerticalOffset = p2.Y;
      }
    }

    public void HandleMouseUp(MouseButtonEventArgs e) {
      if( _parent != null )
			  _parent.ReleaseMouseCapture();

      _parent = null;
      _mDown = false;
      _popup.IsOpen = false;
      rect.Width = rect.Height = 0;
    }
  }
}
