/*
 * Lets the user drag an element by pressing the left button near its top edge, moving it through a
 * TranslateTransform set as its RenderTransform. The handlers on the event target form a press,
 * move, release cycle. A press captures the mouse and records the start point in root coordinates,
 * each move adds the pointer's delta to the transform, and a release drops capture. An optional
 * ValidatePosition callback can veto a proposed offset, and EnableMove gates all three handlers.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Syriren.Log;

namespace Syriren.Log
{
	public class MoveManager
	{
		/// <summary>
		/// Height in pixels, measured from the element's top, within which a press starts a drag.
		/// It is static and shared by every instance.
		/// </summary>
		public static double MovingTopOffset = 30 ;
		public bool _mouseDown = false;
		private Point _beginPoint;
		private FrameworkElement _page;
		private FrameworkElement _rootElement;
		private FrameworkElement _eventTarget;
		private bool enableMove;
		public bool EnableMove
		{
			get { return enableMove; }
			set { enableMove = value; }
		}

		private ValidatePositionHandler vph;
		public ValidatePositionHandler ValidatePosition
		{
			get { return vph; }
			set { vph = value; }
		}

		public MoveManager(FrameworkElement element)
			: this(element, element)
		{
		}

		public MoveManager(FrameworkElement fe, FrameworkElement et)
		{
			_eventTarget = et;
			_page = fe;
			_rootElement = Application.Current.RootVisual as FrameworkElement;
            EnableMove = true;
			_eventTarget.MouseLeftButtonDown += new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonDown);
			_eventTarget.MouseLeftButtonUp += new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonUp);
			_eventTarget.MouseMove += new MouseEventHandler(LayoutRoot_MouseMove);
		}

		void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            if (!EnableMove) return;
			// If not drag on the title-bar
			if (e.GetPosition(_page).Y > MovingTopOffset)
			{
				return;
			}
			_mouseDown = true;
			// Capture keeps move and release events reaching the target after the pointer leaves
			// it.
			_eventTarget.CaptureMouse();
			// A null argument gives root coordinates, so the deltas do not shift as the element
			// itself moves.
			_beginPoint = e.GetPosition(null);
			TranslateTransform translate = _page.RenderTransform as TranslateTransform;
			// Any other kind of transform is replaced, because the move handler assumes a
			// TranslateTransform.
			if (translate == null)
				_page.RenderTransform = new TranslateTransform();
		}


		void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
		{
            if (!EnableMove) return;
			if (!_mouseDown) return;
			Point prelativePos = e.GetPosition(null);
			Point relativePos = e.GetPosition(_page);
			TranslateTransform translate = _page.RenderTransform as TranslateTransform;
			// Example: translate.X is 10, the begin X is 100 and the pointer is now at 115, so the
			// new X is 25.
			double newPos_x = translate.X + prelativePos.X - _beginPoint.X;
			double newPos_y = translate.Y + prelativePos.Y - _beginPoint.Y;
			if (ValidatePosition != null)
                if (!ValidatePosition(newPos_x, newPos_y)) return;
			translate.X = newPos_x;
			translate.Y = newPos_y;
			// The begin point advances only after an accepted move, so a vetoed delta carries into
			// the next move event.
			_beginPoint = prelativePos;
		}

		void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!EnableMove) return;
			// A release is ignored unless this manager started a drag.
			if (!_mouseDown) return;
			_mouseDown = false;
			_eventTarget.ReleaseMouseCapture();
		}


		private void RestrictPosition()
		{
			GeneralTransform t = null;
			Point RootMax;
			_rootElement = Application.Current.RootVisual as FrameworkElement;
			t = _page.TransformToVisual(_rootElement);
			RootMax = new Point(_rootElement.ActualWidth, _rootElement.ActualHeight);
			Point t_min = new Point(0, 0);
			Point t_max = new Point(_page.ActualWidth, _page.ActualHeight);
			if (t != null)
			{
				t_min = t.Transform(t_min);
				t_max = t.Transform(t_max);
			}
			TranslateTransform translate = _page.RenderTransform as TranslateTransform;
			if (t_max.X > RootMax.X)
				translate.X -= t_max.X - RootMax.X;
			if (t_max.Y > RootMax.Y)
				translate.Y -= t_max.Y - RootMax.Y;
			if (t_min.X < 0)
				translate.X -= t_min.X;
			if (t_min.Y < 0)
				translate.Y -= t_min.Y;
		}
	}
}
