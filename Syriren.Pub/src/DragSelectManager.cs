using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Syriren
{
    /// <summary>
    /// Класс, управляющий «перетаскиванием» мышью выделятора. Сделано как класс, а не контрол,
    /// т.к. его поведение может быть привязано к родительскому элементу, через методы кот. он управляется.
    /// </summary>
    public class DragSelectManager
    {
        //Ссылка на родительский контрол, внутри которого работает выделятор
        private FrameworkElement _parent;
        
        //Флаг - пользователь уже сделал MouseDown, и пока не сделал MouseUp, move'ы надо учитывать
        private bool _mDown;
        
        //положение мыши в тот момент, когда нажата была кнопка мыши
        private Point _startPos;
        
        //нужен, чтобы выделятор знал, где ж у родителя (0,0), дабы нарисоватся в нужном месте.
        private GeneralTransform _trans;
        
        /// <summary>
        /// Решен только на добавление и удаление банальными +=, -=,
        /// т.к. ознакомившись со спецификой реализации, было сочтено нецелесообразным тратить время на
        /// написание более продвинутой версии.
        /// </summary>
        public event EventHandler<SelectedRectChangedEventArgs> SelectedRectChanged;
        
        //Сам popup внутри которого рисуется собственно выделятор
        private Popup _popup = new Popup();
        //Сам выделятор
        private Rectangle rect = new Rectangle();
        //нужен для генерации прямоугольника перерисовки, чтобы его размеры были минимально возможны
        private Rect _lastRect = Rect.Empty;
        /// <summary>
        /// Counts clicks so that the second click of a double click starts no selection.
        /// </summary>
        private DoubleClickHelper _dcHelper = new DoubleClickHelper();

        /// <summary>
        /// Геттер, показывающий выполняет ли в данный момент класс какую-то работу
        /// </summary>
        public bool IsBusy
        {
            get { return _mDown; }
        }

        public DragSelectManager()
        {
            //настраиваем выделяторе
            rect.Stroke = new SolidColorBrush(Colors.Black);
            rect.StrokeThickness = 1;
            rect.IsHitTestVisible = false;
            
            DoubleCollection dc = new DoubleCollection();
            dc.Add(1);
            dc.Add(2);
            
            rect.StrokeDashArray = dc;
            _popup.Child = rect;
        }

        public void HandleMouseDown(MouseButtonEventArgs e, FrameworkElement parent)
        {
            _dcHelper.CheckMouseDown(e);
            //reject double clicks
            if (_dcHelper.ClickCount % 2 == 1)
            {
                if (parent == null)
                    throw new ArgumentException("parent not set");
                
                _parent = parent;

                try
                {
                    // The transform maps parent coordinates to root coordinates, and the popup is
                    // placed in root coordinates; it can throw when the parent is not in the
                    // visual tree.
                    _trans = _parent.TransformToVisual(null);
                }
                catch
                {
                    //дабы избежать срывов приложения - отказываемся от идеи рисовать выделятор на этот раз
                    return;
                }

                // Removing the handler before adding it keeps exactly one subscription across
                // repeated mouse-downs.
                _parent.LostMouseCapture -= new MouseEventHandler(_parent_LostMouseCapture);
                _parent.LostMouseCapture += new MouseEventHandler(_parent_LostMouseCapture);

                //перехватываем все входящие в параент сообщения мыши
                bool doIt = _parent.CaptureMouse();

                _mDown = true;
                //Запоминаем позицию мыши
                _startPos = e.GetPosition(_parent);

                //для первой перерисовки без бликов, запоминаем положение.
                _lastRect.X = _popup.HorizontalOffset = _startPos.X;
                _lastRect.Y = _popup.VerticalOffset = _startPos.Y;
                _lastRect.Height = _lastRect.Width = 0;
        
                _popup.IsOpen = true;
            }
            else
            {
                ResetAndReleaseMouse();
            }
        }

        void _parent_LostMouseCapture(object sender, MouseEventArgs e)
        {
            (sender as FrameworkElement).LostMouseCapture -= new MouseEventHandler(_parent_LostMouseCapture);
            ResetAndReleaseMouse();
        }

        public void HandleMouseMove(MouseEventArgs e)
        {
            if (_mDown)
            {
                Point p = e.GetPosition(_parent);

                // The pointer is clamped to the parent bounds, so the rectangle never extends past
                // the parent.
                p.X = Math.Max(0, p.X);
                p.Y = Math.Max(0, p.Y);

                p.X = Math.Min(_parent.ActualWidth, p.X);
                p.Y = Math.Min(_parent.ActualHeight, p.Y);

                rect.Width = Math.Abs(_startPos.X - p.X);
                rect.Height = Math.Abs(_startPos.Y - p.Y);

                // After the size is taken, p becomes the top-left corner, which lets a drag up or
                // left work: start (50,50) and pointer (20,80) give a rectangle at (20,50) with
                // size 30x30.
                p.X = Math.Min(_startPos.X, p.X);
                p.Y = Math.Min(_startPos.Y, p.Y);

                Rect curRect = new Rect(p.X, p.Y, rect.Width, rect.Height);
                // Subscribers get the previous and current rectangles together, so they can work
                // out the region that changed.
                if (SelectedRectChanged != null)
                    SelectedRectChanged(this, new SelectedRectChangedEventArgs(_lastRect, curRect));

                _lastRect = curRect;

                // The event rectangle uses parent coordinates, but the popup offset needs root
                // coordinates.
                Point sp = _trans.Transform(p);

                _popup.HorizontalOffset = sp.X;
                _popup.VerticalOffset = sp.Y;
            }
        }

        public void HandleMouseUp(MouseButtonEventArgs e)
        {
            ResetAndReleaseMouse();
        }

        private void ResetAndReleaseMouse()
        {
            // Losing capture raises LostMouseCapture, which calls back here; _parent is cleared
            // right after, so the second pass does nothing more.
            if (_parent != null)
                _parent.ReleaseMouseCapture();

            _parent = null;
            _mDown = false;
            _popup.IsOpen = false;
            rect.Width = rect.Height = 0;
        }
    }
}
