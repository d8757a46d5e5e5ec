/*
 * Turns a user control into a page that can host child pages over its own content: when first
 * needed, it wraps the existing content in a grid layered as content, a dimming cover, and a
 * centred canvas for children. A page becomes active through BindParentPage or by being added with
 * AddChildPage. Either way parent and child are linked, and dragging, child hosting and logging
 * are turned on; by default the parent is also dimmed until the child closes. Children are centred
 * against the host content on load, on host resize and on parent resize. They can be dragged by a
 * Border within a range set by MoveStyle. Window-style changes and log messages pass from each
 * child to its parent, and closing removes the child from the parent's canvas and raises Quit.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Syriren.Log;

namespace Syriren
{
    /// <summary>
    /// 页面基类
    /// 
    /// </summary>
    public class BasePage : UserControl, ISyrirenPage, IPageLogable
    {
        #region Public Events
        /// <summary>
        /// 退出事件
        /// </summary>
        public event EventHandler<QuitEventArgs> Quit;
        
        #endregion

        #region Private Fields

        /// <summary>
        /// 用来处理移动的类
        /// </summary>
        MoveManager moveManager;
        /// <summary>
        /// 用来处理Log的类
        /// </summary>
        LogManager logManager;
        /// <summary>
        /// 用来处理Child的类
        /// </summary>
        ChildManager childManager;

        /// <summary>
        /// 用来分割RootGrid
        /// </summary>
        private Grid rootGrid
        {
            get;
            set;
        }

        /// <summary>
        /// 用来分割RootGrid
        /// </summary>
        private Grid contentGrid
        {
            get;
            set;
        }

        /// <summary>
        /// 用来显示child
        /// </summary>
        private Canvas childrenCanvas
        {
            get;
            set;
        }

        /// <summary>
        /// 罩子
        /// </summary>
        private Border _cover;
        /// <summary>
        /// 伪捕获焦点4cover
        /// </summary>
        private TextBox _tbFocus;
        /// <summary>
        /// 双击辅助
        /// </summary>
        private DoubleClickHelper _doubleClickHelper = new DoubleClickHelper();
        #endregion

        #region Public Properties/Functions
        /// <summary>
        /// 父页面
        /// </summary>
        public BasePage ParentPage { get; private set; }
        /// <summary>
        /// 子页面
        /// </summary>
        public BasePage ChildPage { get; private set; }
        /// <summary>
        /// 是否可以移动，决定了页面能否靠 标题 拖动
        /// </summary>
        public MoveStyle MoveStyle { get; set; }
        /// <summary>
        /// 是否可变形，决定了页面大小 位置 能否改变
        /// </summary>
        public ResizeMode ResizeMode { get; set; }
        /// <summary>
        /// 页面 最大化最小化设置
        /// </summary>
        private WindowStyle _windowStyle;
        /// <summary>
        /// 页面 最大化最小化设置
        /// </summary>
        public WindowStyle WindowStyle
        {
            get
            {
                return _windowStyle;
            }
            set
            {
                // Values are ignored unless ResizeMode is CanResize, and setting the current value
                // again raises nothing. Handlers run before the field changes, so reading
                // WindowStyle inside a handler still gives the old style.
                if (ResizeMode == ResizeMode.CanResize)
                {
                    if (_windowStyle != value)
                    {
                        OnWindowStyleChanged(new WindowStyleChangedEventArgs(_windowStyle, value));
                        _windowStyle = value;
                        // Alignment and re-centring apply only to a page with a parent other than
                        // itself; styles other than Center and Max, such as Close, keep the
                        // alignment but still re-centre.
                        if (ParentPage != this&&ParentPage!=null)
                        {
                            if (_windowStyle == WindowStyle.Center)
                            {
                                HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                VerticalAlignment = System.Windows.VerticalAlignment.Center;
                            }
                            else if (_windowStyle == WindowStyle.Max)
                            {
                                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                                VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                            }
                            AdjustSizeAndPosition();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 页面内容
        /// </summary>
        public new UIElement Content
        {
            get
            {
                // Until checkBasePage builds the wrapper, content is the control's own; afterwards
                // base.Content holds rootGrid, and the page's content is the first child of
                // contentGrid.
                if (rootGrid != null)
                {
                    if (rootGrid != null && rootGrid.Children.Count > 0)
                    {
                        return contentGrid.Children[0];
                    }
                    return null;
                }
                else
                    return base.Content;

            }
            set
            {
                // Once the wrapper exists, this replaces whatever contentGrid holds and leaves the
                // cover and child canvas in place.
                if (rootGrid != null)
                {
                    if (rootGrid != null)
                    {
                        contentGrid.Children.Clear();
                        contentGrid.Children.Add(value);
                    }
                }
                else
                    base.Content = value;
            }
        }
        /// <summary>
        /// 构造函数，在里面设定了基本参数
        /// </summary>
        public BasePage()
        {
            // ResizeMode is set before WindowStyle because the WindowStyle setter ignores any
            // value unless ResizeMode is CanResize; with no parent yet, that assignment changes no
            // alignment.
            MoveStyle = Syriren.MoveStyle.InsideApplication;
            ResizeMode = Syriren.ResizeMode.CanResize;
            WindowStyle = Syriren.WindowStyle.Center;
            this.Loaded += new RoutedEventHandler(BasePage_Loaded);
        }
        /// <summary>
        /// 大小或位置改变事件，在WindowStyle setter里被手动触发。
        /// </summary>
        public event WindowStyleChangedEvent WindowStyleChanged;
        /// <summary>
        /// 首次加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BasePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the page against the host content area, then hooks host resizes; removing
            // the handler first keeps a page loaded more than once from getting it twice. A child
            // added by ChildManager starts collapsed and only becomes visible here.
            AdjustSizeAndPosition(new Size(Application.Current.Host.Content.ActualWidth, Application.Current.Host.Content.ActualHeight));
            Application.Current.Host.Content.Resized -= new EventHandler(Content_Resized);
            Application.Current.Host.Content.Resized += new EventHandler(Content_Resized);
            Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// 当页面大小改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Content_Resized(object sender, EventArgs e)
        {
            // Only pages attached to a parent are re-centred; a top-level page ignores host
            // resizes.
            if (ParentPage != null && ParentPage != this)
            {
                AdjustSizeAndPosition(new Size(Application.Current.Host.Content.ActualWidth, Application.Current.Host.Content.ActualHeight));
            }
        }

        /// <summary>
        /// 调整大小、位置
        /// </summary>
        private void AdjustSizeAndPosition()
        {
            AdjustSizeAndPosition(new Size(Application.Current.Host.Content.ActualWidth, Application.Current.Host.Content.ActualHeight));
        }
        /// <summary>
        /// 调整大小、位置
        /// </summary>
        /// <param name="pageSize">整个页面的大小</param>
        private void AdjustSizeAndPosition(Size pageSize)
        {
            // Measures the page against the host size; when the page sits on a canvas, Canvas.Left
            // and Top are set so its centre lands on the host centre. Example: host 800x600, size
            // 200x100, canvas origin at root (400,300): the half-size point maps to (500,350), so
            // Left = 400-500 = -100 and Top = -50, which puts the page at root (300,250). Pages
            // not on a canvas are not moved.
            Size childSize = MeasureOverride(pageSize);
            Canvas parent = Parent as Canvas;
            if (parent != null)
            {
                /*清除RenderTransform确保计算正确，后面重新计算X，Y*/
                RenderTransform = null;
                // Clearing the transform also drops any drag offset MoveManager applied, so a
                // re-centred child loses its dragged position.
                GeneralTransform gt = parent.TransformToVisual(null);
                Point pLeftTop = gt.Transform(new Point(childSize.Width / 2, childSize.Height / 2));
                Point pPageCenter = new Point(Application.Current.Host.Content.ActualWidth / 2, Application.Current.Host.Content.ActualHeight / 2);
                this.SetValue(Canvas.LeftProperty, pPageCenter.X - pLeftTop.X);
                this.SetValue(Canvas.TopProperty, pPageCenter.Y - pLeftTop.Y);
            }
        }
        /// <summary>
        /// 引发WindowStyleChanged
        /// </summary>
        /// <param name="e"></param>
        private void OnWindowStyleChanged(WindowStyleChangedEventArgs e)
        {
            if (WindowStyleChanged != null)
            {
                WindowStyleChanged(this, e);
            }
        }
        /// <summary>
        /// 创建cover
        /// </summary>
        private void CreateCover()
        {
            // The cover is a collapsed border that sits over the content; its zero-height TextBox
            // gives UIWait something to focus.
            _cover = new Border();
            _tbFocus = new TextBox();

            _tbFocus.Height = 0;
            _cover.Child = _tbFocus;
            _cover.Visibility = System.Windows.Visibility.Collapsed;
            // Any failure looking up the MainBorder style is swallowed, leaving the default border
            // look.
            try
            {
                _cover.Style = Application.Current.Resources["MainBorder"] as Style;
            }
            catch { }
            // Alpha 100 of 255 gives a partly transparent black tint.
            _cover.Background = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
        }
        /// <summary>
        /// 保证页面去确定要不要创建 basepage
        /// </summary>
        private void checkBasePage()
        {
            // Builds the wrapper once, and every method that touches contentGrid, the cover or
            // childrenCanvas calls this first. The existing content is read before rootGrid is
            // assigned, because after that the Content getter would look in the still empty
            // contentGrid.
            if (rootGrid == null)
            {
                UIElement uie = Content;
                rootGrid = new Grid();
                contentGrid = new Grid();
                CreateCover();
                childrenCanvas = new Canvas();
                // Centred with no size of its own, the canvas has its origin at the middle of the
                // page, and AdjustSizeAndPosition places children relative to that point.
                childrenCanvas.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                childrenCanvas.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                // Order sets stacking: content at the bottom, the cover above it and child pages
                // on top, so the cover dims the parent but not its children.
                rootGrid.Children.Add(contentGrid);
                rootGrid.Children.Add(_cover);
                rootGrid.Children.Add(childrenCanvas);

                base.Content = rootGrid;
                // Center keeps the page at its natural size in the middle of its container; any
                // other style stretches it.
                if (WindowStyle == WindowStyle.Center)
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    VerticalAlignment = System.Windows.VerticalAlignment.Center;
                }
                else
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                }
                if (uie != null)
                    contentGrid.Children.Add(uie);
                // The double-click toggle is wired only if ResizeMode is CanResize when the
                // wrapper is first built; changing ResizeMode later neither adds nor removes it.
                if (ResizeMode == Syriren.ResizeMode.CanResize)
                {
                    contentGrid.MouseLeftButtonDown += new MouseButtonEventHandler(ContentGrid_MouseLeftButtonDown);
                }
            }
        }
        /// <summary>
        /// 双击时改变大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ContentGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses whose original source is a Border count; an even ClickCount from
            // DoubleClickHelper switches Max to Center and any other style to Max.
            _doubleClickHelper.CheckMouseDown(e);
            if (e.OriginalSource is Border && _doubleClickHelper.ClickCount % 2 == 0)
            {
                if (WindowStyle == WindowStyle.Max)
                    WindowStyle = WindowStyle.Center;
                else
                    WindowStyle = WindowStyle.Max;
            }
        }
        #endregion
        #region private functions
        /// <summary>
        /// 有parent的时候需要初始化的东西
        /// 
        /// 
        /// </summary>
        private void enableAll()
        {
            // Called by ChildManager after it has set ParentPage, so EnableLog here forwards this
            // page's messages to its parent.
            EnableMove();
            EnableAddChild();
            EnableLog();
        }
        #endregion
        #region ISyrirenPage 成员


        /// <summary>
        /// BasePage 的parent
        /// </summary>
        /// <param name="pPage"></param>
        public void BindParentPage(BasePage pPage)
        {
            // A page can be bound once; a second call throws even with the same parent.
            // ChildManager links pages by setting ParentPage directly and never goes through this
            // check.
            if (ParentPage == null)
            {
                ParentPage = pPage;
                EnableMove();
                EnableAddChild();
                EnableLog(pPage);

            }
            else
            {
                throw new InvalidOperationException("Parent page can be set only once");
            }
        }
        #region 加载  和  窗口大小位置改变
        /// <summary>
        /// 可拖动标题
        /// </summary>
        private void EnableMove()
        {
            // Builds the wrapper so contentGrid exists, then creates the drag handler on it once;
            // later calls only turn dragging back on.
            checkBasePage();
            if (moveManager == null)
                moveManager = new MoveManager(this, contentGrid);
            moveManager.EnableMove = true;
        }
        /// <summary>
        /// 禁用可拖动
        /// </summary>
        private void DisableMove()
        {
            // Does nothing if dragging was never enabled.
            if (moveManager == null)
                return;
            moveManager.EnableMove = false;
        }
        /// <summary>
        /// 可写log
        /// </summary>
        /// <param name="pPage"></param>
        private void EnableLog(IPageLogable pPage)
        {
            // With no target nothing is logged; the first target is kept, and later calls never
            // replace it.
            if (pPage == null)
                return;
            if (logManager == null)
                logManager = new LogManager(pPage);
        }
        /// <summary>
        /// 可写log
        /// </summary>
        private void EnableLog()
        {
            EnableLog(ParentPage);
        }
        /// <summary>
        /// 可写子页面
        /// </summary>
        private void EnableAddChild()
        {
            // Child hosting needs childrenCanvas, so the wrapper is built first.
            checkBasePage();
            if (childManager == null)
                childManager = new ChildManager(this);
        }
        /// <summary>
        /// 添加子页面
        /// </summary>
        /// <param name="page"></param>
        public void AddChildPage(BasePage page)
        {
            // The parent is dimmed while the child is open.
            AddChildPage(page, true);
        }
        /// <summary>
        /// 写入子页面
        /// </summary>
        /// <param name="page"></param>
        /// <param name="parentWait">是否父页面等待</param>
        public void AddChildPage(BasePage page, bool parentWait)
        {
            // A page never bound or added as a child has no ChildManager, so the call does nothing
            // and the child is not shown.
            if (childManager != null)
            {
                childManager.addChild(page);
                // The cover goes on after the child is added; the child's OnQuit hides it again
                // through UIActive.
                if (parentWait)
                    UIWait();
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// 增加绑定
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="str"></param>
        public void bind(FrameworkElement obj, string str)
        {
            // A one-time binding whose source is the string itself shows that text once; elements
            // of any other type are left unbound.
            Binding b = new Binding();
            b.Mode = BindingMode.OneTime;
            b.Source = str;
            if (obj is TextBlock)
            {
                obj.SetBinding(TextBlock.TextProperty, b);
            }
            else if (obj is TextBox)
            {
                obj.SetBinding(TextBox.TextProperty, b);
            }
            else if (obj is Button)
            {
                obj.SetBinding(Button.ContentProperty, b);
            }
            else if (obj is CheckBox)
            {
                obj.SetBinding(CheckBox.ContentProperty, b);
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        protected virtual void OnQuit()
        {
            // Close goes through the setter, which raises WindowStyleChanged only if ResizeMode is
            // CanResize and the style changed; the next line raises it again in every case, with
            // Close as the new style.
            WindowStyle = WindowStyle.Close;
            if (WindowStyleChanged != null)
                WindowStyleChanged(this, new WindowStyleChangedEventArgs(this.WindowStyle, Syriren.WindowStyle.Close));
            // Stops host resizes from re-centring the closed page.
            Application.Current.Host.Content.Resized -= new EventHandler(Content_Resized);
            if (ParentPage != null)
            {
                // Only a page still on its parent's canvas is removed, and the parent's cover is
                // then hidden.
                if (ParentPage.childrenCanvas != null && ParentPage.childrenCanvas.Children.Contains(this))
                {
                    ParentPage.childrenCanvas.Children.Remove(this);
                    ParentPage.UIActive();
                }
            }
            // Quit is raised after removal, so its handlers see the page already off its parent.
            QuitEventArgs e = new QuitEventArgs();
            if (Quit != null)
                Quit(this, e);
        }

        #region IPage 成员

        public void Close()
        {
            OnQuit();
        }

        #endregion

        #region IPageLogable 成员

        public virtual void Log(string msg, LogType type)
        {
            // Without a LogManager messages are dropped; with one they go to the parent's Log, and
            // onward from there while each page keeps forwarding.
            if (logManager != null)
                logManager.Log(msg, type);
        }

        #endregion
        #region 用于界面绑定

        public void UIWait()
        {
            // Shows the cover and moves focus to its hidden text box, so clicks land on the cover
            // and keyboard focus leaves the content until UIActive.
            checkBasePage();
            _cover.Visibility = System.Windows.Visibility.Visible;
            _tbFocus.Focus();
        }
        public void UIActive()
        {
            checkBasePage();
            _cover.Visibility = System.Windows.Visibility.Collapsed;
        }
        public bool IsWaiting()
        {
            // Waiting means the cover is visible; the wrapper is built if needed, so this works on
            // a page never bound.
            checkBasePage();
            return _cover.Visibility == System.Windows.Visibility.Visible ? true : false;
        }
        #endregion
        /// <summary>
        /// 处理二级页面的类
        /// </summary>
        public class ChildManager
        {
            /// <summary>
            /// 所属页面
            /// </summary>
            BasePage _page;
            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="_page"></param>
            public ChildManager(BasePage _page)
            {
                this._page = _page;
            }
            /// <summary>
            /// 添加
            /// </summary>
            /// <param name="page"></param>
            public void addChild(BasePage page)
            {
                // Re-raises the child's style changes from this page, so handlers on the parent
                // hear about them, and through its own link further up.
                page.WindowStyleChanged += new WindowStyleChangedEvent((sender, e) =>
                {
                    _page.OnWindowStyleChanged(e);
                });
                // The handler is detached when the child quits. The try block absorbs
                // failures from re-centring a removed child.
                SizeChangedEventHandler sizeHandler = new SizeChangedEventHandler((d, e) =>
                {
                    try
                    {
                        if (page != null)
                            page.AdjustSizeAndPosition();
                    }
                    catch { }
                });
                _page.SizeChanged += sizeHandler;
                page.Quit += (s, e) => _page.SizeChanged -= sizeHandler;
                // Starts collapsed so it is not seen before BasePage_Loaded centres it and makes
                // it visible.
                page.Visibility = System.Windows.Visibility.Collapsed;
                _page.childrenCanvas.Children.Add(page);
                // ChildPage holds only the most recently added child.
                _page.ChildPage = page;
                // enableAll relies on ParentPage being set here first to route the child's log
                // messages.
                page.ParentPage = _page;
                page.enableAll();
            }
        }
        /// <summary>
        /// 处理log的类
        /// </summary>
        public class LogManager
        {
            IPageLogable pPage;
            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="pPage"></param>
            public LogManager(IPageLogable pPage)
            {
                this.pPage = pPage;
            }
            /// <summary>
            /// 把log提交给父级
            /// </summary>
            /// <param name="msg"></param>
            /// <param name="type"></param>
            public void Log(string msg, LogType type)
            {
                // pPage is never null here, since EnableLog creates no LogManager without a
                // target.
                pPage.Log(msg, type);
            }
        }
        /// <summary>
        /// 处理多种移动方式的类
        /// </summary>
        public class MoveManager
        {
            #region 公共属性
            /// <summary>
            /// 移动。如果这个值设为false，那么过程中拖动也会终止。
            /// </summary>
            public bool EnableMove { get; set; }
            /// <summary>
            /// 鼠标是否按下
            /// </summary>
            public bool _mouseDown;
            #endregion
            #region 私有成员
            /// <summary>
            /// 辅助移动功能，点击的起始坐标
            /// </summary>
            Point _beginPoint;
            /// <summary>
            /// 本页面对象引用
            /// </summary>
            BasePage _page;
            /// <summary>
            /// 整个页面的根元素
            /// </summary>
            FrameworkElement _rootElement;
            /// <summary>
            /// 移动参照物，用这个元素的最外层WIndow进行移动
            /// </summary>
            FrameworkElement _eventTarget;
            #endregion
            #region public functions
            /// <summary>
            /// 构造，处理事件在这里确定
            /// </summary>
            /// <param name="Page"></param>
            /// <param name="EventTarget"></param>
            public MoveManager(BasePage Page, FrameworkElement EventTarget)
            {
                // Handlers are attached to contentGrid, so drags start from the page's content
                // while the page itself is what moves.
                _page = Page;
                _eventTarget = EventTarget;
                _rootElement = Application.Current.RootVisual as FrameworkElement;
                _eventTarget.MouseLeftButtonDown += new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonDown);
                _eventTarget.MouseLeftButtonUp += new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonUp);
                _eventTarget.MouseMove += new MouseEventHandler(LayoutRoot_MouseMove);
            }
            #endregion
            #region 私有函数
            /// <summary>
            /// 按下鼠标
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                // Only a press whose original source is a Border starts a drag, so presses on
                // other elements are left alone; a RenderTransform that is not a
                // TranslateTransform is replaced.
                if (_page.MoveStyle != MoveStyle.Immovable)
                {
                    if (e.OriginalSource as Border != null)
                    {
                        if (_page.RenderTransform as TranslateTransform == null)
                            _page.RenderTransform = new TranslateTransform();
                        _mouseDown = true;
                        // Capture keeps move and up events coming when the pointer leaves the page
                        // during a drag.
                        _eventTarget.CaptureMouse();
                        _beginPoint = e.GetPosition(null);
                    }
                }
            }
            /// <summary>
            /// 放开鼠标
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                // Capture is released and the position clamped on any left-button up, even when no
                // drag was started.
                if (_page.MoveStyle != MoveStyle.Immovable)
                {
                    _mouseDown = false;
                    _eventTarget.ReleaseMouseCapture();
                    RestrictPosition();
                }
            }
            /// <summary>
            /// 限制页面位置，使页面不能超出整个窗口
            /// </summary>
            private void RestrictPosition()
            {
                // Maps the page's corners into the box's coordinates and shifts the drag
                // translation so they fall inside it. Example: box 800 wide, corners at X 700 and
                // 950: the right edge overshoots by 150, so tran.X drops by 150 and the page spans
                // 550 to 800. Both shifts on an axis use the corners measured before either shift,
                // and the left and top checks run last.
                GeneralTransform gt = null;
                Point boxRange = new Point();
                /*根据不同移动方式得到限制页面范围的矩形框，gt用于做反变换*/
                if (_page.MoveStyle == MoveStyle.InsideApplication)
                {
                    // RootVisual is read again so the box uses its current size.
                    _rootElement = Application.Current.RootVisual as FrameworkElement;
                    gt = _page.TransformToVisual(_rootElement);
                    boxRange = new Point(_rootElement.ActualWidth, _rootElement.ActualHeight);
                }
                else if (_page.MoveStyle == MoveStyle.InsideParent)
                {
                    // The box is the parent's actual size, so ParentPage must be set for this
                    // style.
                    gt = _page.TransformToVisual(_page.ParentPage);
                    boxRange = new Point(_page.ParentPage.ActualWidth, _page.ParentPage.ActualHeight);
                }
                else if (_page.MoveStyle == MoveStyle.Anywhere)
                {
                    // An unbounded box with the page's own coordinates, where the top-left is
                    // (0,0), means no shift ever applies.
                    gt = null;
                    boxRange = new Point(double.PositiveInfinity, double.PositiveInfinity);
                }
                /*得到页面位置：从其父级转换过来的坐标系，左上角和右下角*/
                Point pageleftTop = new Point(0, 0);
                Point pageRightBottom = new Point(_page.ActualWidth, _page.ActualHeight);

                if (gt != null)
                {
                    pageleftTop = gt.Transform(pageleftTop);
                    pageRightBottom = gt.Transform(pageRightBottom);
                }

                /*做位置调整*/
                TranslateTransform tran = _page.RenderTransform as TranslateTransform;
                // Nothing is corrected if no drag transform exists, for example after
                // AdjustSizeAndPosition cleared it.
                if (tran == null)
                    return;
                if (pageRightBottom.X > boxRange.X)
                    tran.X -= (pageRightBottom.X - boxRange.X);
                if (pageRightBottom.Y > boxRange.Y)
                    tran.Y -= (pageRightBottom.Y - boxRange.Y);
                if (pageleftTop.X < 0)
                    tran.X -= pageleftTop.X;
                if (pageleftTop.Y < 0)
                    tran.Y -= pageleftTop.Y;
            }
            /// <summary>
            /// 移动鼠标
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
            {
                // Turning EnableMove off stops a drag in progress even while the button is held.
                // Each move adds the pointer's change in root coordinates since the last event:
                // going from (100,100) to (110,95) shifts the page 10 right and 5 up.
                if (EnableMove && _mouseDown && _page.MoveStyle != MoveStyle.Immovable)
                {
                    Point currentRootPoint = e.GetPosition(null);
                    Point currentAbsolutePoint = e.GetPosition(_page);
                    TranslateTransform tran = _page.RenderTransform as TranslateTransform;
                    tran.X += (currentRootPoint.X - _beginPoint.X);
                    tran.Y += (currentRootPoint.Y - _beginPoint.Y);
                    _beginPoint = currentRootPoint;
                }
            }
            #endregion
        }
    }
}
