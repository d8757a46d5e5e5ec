/*
 * Wraps a content element in a draggable, resizable window template and manages every such window
 * through shared static state: the activation-ordered Windows list, the Current window, and the
 * lazily found container grids. A window is built in three stages. The constructor runs Load,
 * which reads IWindow info and registers a drag target. Optional setup calls (SetType, SetName,
 * SetPosition, SetParent, SetTemplate) come next. Show then picks a unique name and calls Create,
 * which builds the template, wires buttons and drag helpers, and adds the window to its container.
 * Position is settled asynchronously: PopSizeChange measures the chrome, and MainGrid_SizeChanged
 * turns Base.Left/Top into translate offsets and marks the window loaded. When a task bar is
 * present, geometry is cached per content type and saved to isolated storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;

namespace Syriren.Window
{
    public partial class Pop : UserControl, IDragTarget
    {
        /// <summary>
        /// Activation order, with the most recently activated window last. Active moves a window to
        /// the end; HideCompleted and _Kill remove it; GetLastWindow reads the end; GetZindex
        /// renumbers z-indexes in this order.
        /// </summary>
        public static List<Pop> Windows = new List<Pop>();
        /// <summary>
        /// When non-null at Show time, the window counts as "in desktop". Task bar entries, the
        /// geometry cache, its Uin-based storage key, Hide and _Kill's activation of the next
        /// window all depend on this.
        /// </summary>
        public static ITaskBar TaskBar;
        /// <summary>
        /// Shared by all non-blocking windows. Create resolves it once from the first Grid under
        /// the root visual: that grid's first child when in desktop, otherwise the grid itself.
        /// </summary>
        public static Grid PopsContainer;
        /// <summary>
        /// Created by the first blocking window's Show and appended to the layout root grid.
        /// Blocking windows and their translucent backgrounds live here.
        /// </summary>
        public static Grid BlockPopsContainer;
        /// <summary>
        /// Set whenever any window is deactivated. popWinBg_MouseLeftButtonDown ignores clicks
        /// arriving less than 0.1 s after it.
        /// </summary>
        private static DateTime noActiveTime;

        /// <summary>
        /// Both events are raised with a null sender; the window is passed in PopEventArgs. PopOpen
        /// fires once at the end of the first Create, PopClose at the end of _Kill.
        /// </summary>
        public event EventHandler<PopEventArgs> PopOpen;
        public event EventHandler<PopEventArgs> PopClose;

        /// <summary>
        /// Geometry, title, icon and status. Left/Top may hold WindowPosition values (Center,
        /// Right, Bottom) until MainGrid_SizeChanged resolves them to pixels. A Width or Height of
        /// -1 makes PopSizeChange fill the container.
        /// </summary>
        public PopBasicInfo Base;

        /// <summary>
        /// False until MainGrid_SizeChanged first runs. While false, PopSizeChange re-measures the
        /// template spans and PopSizeChangeWithBrowser does nothing. Maximized windows reset it to
        /// redo the full sizing.
        /// </summary>
        private bool IsLoaded = false;
        private Grid BlockBackground;
        /// <summary>
        /// False only while maximized (see UpdateSize), which disables header dragging and the
        /// resize handle.
        /// </summary>
        private bool CanDrag = true;
        /// <summary>
        /// Once true, Create skips the build and only re-adds the element to its container.
        /// </summary>
        private bool isCreated = false;
        /// <summary>
        /// True when the content page declares a finite, non-NaN Width or Height. A fixed axis is
        /// not stretched by maximize or changed by the resize handle, and if both axes are fixed
        /// the max and resize buttons are hidden.
        /// </summary>
        private bool _contentPageHasWidth = false;
        private bool _contentPageHasHeight = false;
        private bool isBlock = false;
        private DateTime Time;

        /// <summary>
        /// Close, OK and Cancel hooks. PopCloseDo receives the same PopCloseEventArgs as
        /// WindowInfo.OnClose, so setting Handled there stops the close.
        /// </summary>
        public EventHandler<PopCloseEventArgs> PopCloseDo;
        public EventHandler ButtonOkDo;
        public EventHandler ButtonCancelDo;

        /// <summary>
        /// The window last passed through Active. _Kill clears it when in desktop;
        /// popWinBg_MouseLeftButtonDown and ToggleStatus compare against it.
        /// </summary>
        private static Pop _Current;
        public static Pop Current
        {
            get { return Pop._Current; }
            private set { Pop._Current = value; }
        }

        /// <summary>
        /// Auto and Max are the visible states. Auto_Min and Max_Min are their hidden versions, so
        /// Active knows which one to restore.
        /// </summary>
        private WindowSize _Size;
        public WindowSize Size
        {
            get { return _Size; }
            private set { _Size = value; }
        }

        /// <summary>
        /// Set by SetParent. A window with a RootPop is listed in RootPop.Children, which drives
        /// cascaded activation, hiding and killing.
        /// </summary>
        private Pop _RootPop;
        public Pop RootPop
        {
            get { return _RootPop; }
            private set { _RootPop = value; }
        }
        /// <summary>
        /// Recomputed from the window type in SetType and again in Show. An Alone child gets its
        /// own task bar entry, a min button, and independent activation.
        /// </summary>
        private bool IsAlone;
        /// <summary>
        /// Created in Create. Non-alone children are activated after this window, all children are
        /// hidden with it, and a top-level Kill closes them first.
        /// </summary>
        private List<Pop> Children;
        
        /// <summary>
        /// Shared counter for unnamed windows; Show increments it before use. The first unnamed
        /// window of type "A.B" therefore gets the name "A.B_1" through the name setter.
        /// </summary>
        private static Int64 AutoName = 0;
        /// <summary>
        /// Prefixes the value with the content type name unless it already starts with it. With
        /// _typeName "A.B", "x" becomes "A.B_x" and "A.B_x" stays unchanged. Null or empty values
        /// are ignored, so the name can't be cleared here.
        /// </summary>
        private string name
        {
            get { return base.Name; }
            set
            {
                if (!String.IsNullOrEmpty(value))
                    base.Name =
                        value.IndexOf(_typeName) == 0
                        ? value
                        : String.Format("{0}_{1}", _typeName, value);
            }
        }
        /// <summary>
        /// Last z-index handed out by GetZindex.
        /// </summary>
        private static int Index = 0;

        /// <summary>
        /// Outline popup shown while the resize handle is dragged. The first DragDo creates it;
        /// DragDone applies its size and discards it.
        /// </summary>
        private Popup DragBorder;
        public FrameworkElement ContentPage;
        private IWindow _iWindow;
        private WindowInfo _wInfo;
        /// <summary>
        /// Bit flags tested with PopType.Check. Load combines in WindowInfo.Type, SetType
        /// overwrites everything, and Create falls back to PopType.Default when the value is zero
        /// or negative.
        /// </summary>
        private int _type;
        private Object _icon;
        private String _title;
        private bool _inDesktop;
        private ShortcutInfo _shortcut;
        /// <summary>
        /// Full type name of the content page. It prefixes window names and keys the shared
        /// geometry cache, so all windows of one content type share a saved size and position.
        /// </summary>
        private String _typeName;
        /// <summary>
        /// Supplies name, title, icon and single-instance fallbacks. The Object constructor uses an
        /// empty AppTool.
        /// </summary>
        private AppTool App;
        public ITemplate MainGrid;
        /// <summary>
        /// Chrome size: MainGrid's actual size minus its Container's, measured in PopSizeChange
        /// before the window is loaded. Content sizes are converted to window sizes by adding
        /// these.
        /// </summary>
        private double _templateSpan_x;
        private double _templateSpan_y;

        /// <summary>
        /// Set by SetParent only when a parent window was found. popWinBg_MouseLeftButtonDown
        /// activates a window with neither RootPop nor LogicalParent directly.
        /// </summary>
        public object LogicalParent { get; set; }

        /// <summary>
        /// A page that isn't a FrameworkElement leaves ContentPage null and skips Load; Show later
        /// returns immediately.
        /// </summary>
        public Pop(Object page)
        {
            FrameworkElement element = page as FrameworkElement;
            if (element == null) return;
            ContentPage = element;
            App = new AppTool();
            Load();
        }
        /// <summary>
        /// The AppTool's Result must be a UserControl; otherwise Load is skipped and Show does
        /// nothing.
        /// </summary>
        public Pop(AppTool app)
        {
            ContentPage = app.Result as UserControl;
            if (ContentPage == null) return;
            App = app;
            Load();
        }

        /// <summary>
        /// Forwards to the optional WindowInfo callbacks. SetStatus calls OnFocus for IsActive and
        /// OnBlur for any other status, including ChildIsActive.
        /// </summary>
        private void OnBlur()
        {
            if (_wInfo != null)
                if (_wInfo.OnBlur != null) _wInfo.OnBlur();
        }
        /// <summary>
        /// WindowInfo.OnClose runs before PopCloseDo with the same args, so either can set Handled
        /// for CloseButton_Click to check.
        /// </summary>
        private void OnCloseDo(PopCloseEventArgs e)
        {
            if (_wInfo != null)
                if (_wInfo.OnClose != null) _wInfo.OnClose(this, e);
            if (PopCloseDo != null) PopCloseDo(this, e);
        }
        private void OnFocus()
        {
            if (_wInfo != null)
                if (_wInfo.OnFocus != null) _wInfo.OnFocus();
        }

        /// <summary>
        /// Runs from the constructors. Reads the content page's IWindow info, takes its PopName
        /// through the prefixing setter, and merges its Type flags: a zero _type takes them as is,
        /// a nonzero one is ORed with them.
        /// </summary>
        private void Load()
        {
            _typeName = ContentPage.GetType().ToString();
            _iWindow = ContentPage as IWindow;
            if (_iWindow != null) _wInfo = _iWindow.WindowInfo;

            if (_wInfo != null)
            {
                if (!String.IsNullOrEmpty(_wInfo.PopName)) name = _wInfo.PopName;
                if (_wInfo.Type != 0)
                    _type = _type == 0 ? _wInfo.Type : _type | _wInfo.Type;
            }

            // Registers this window with DragHelper, which calls the OnDrag* handlers at the end
            // of the class.
            DragHelper.Current.RegisterTarget(this);
        }
        public bool CheckType(int type)
        {
            return PopType.Check(_type, type);
        }
        /// <summary>
        /// Replaces all type flags, including any merged from WindowInfo in Load.
        /// </summary>
        public void SetType(int type)
        {
            _type = type;
            IsAlone = PopType.Check(type, PopType.Alone);
        }
        public void SetName(string title, object icon)
        {
            SetName(null, title, icon);
        }
        /// <summary>
        /// Null or empty arguments leave earlier values in place. Before the window is loaded, the
        /// values are only stored for Create, where a non-empty WindowInfo Title or non-null Icon
        /// still overrides them. After load, Base and the template title and icon update
        /// immediately.
        /// </summary>
        public void SetName(string __name, string title, object icon)
        {
            if (!String.IsNullOrEmpty(__name))
            {
                name = __name;
            }
            if (!String.IsNullOrEmpty(title))
                _title = title;
            if (icon != null)
                _icon = icon;

            if (IsLoaded)
            {
                if (!String.IsNullOrEmpty(title))
                    Base.Title = title;
                if (icon != null)
                    Base.Icon = Images.Get(_icon);
                UpdateTitleIcon();
            }
        }
        /// <summary>
        /// Only takes effect if called before Create builds the window; Create keeps an existing
        /// MainGrid and creates a PopTemplate only when none is set.
        /// </summary>
        public void SetTemplate(ITemplate template)
        {
            MainGrid = template == null ? new PopTemplate() : template;
        }
        /// <summary>
        /// Left/Top may be WindowPosition values and Width/Height may be -1, to be resolved later
        /// during sizing. A Base set here stops Create from applying its 800x600 centered default,
        /// but a geometry cached for the same content type still overrides it when in desktop.
        /// </summary>
        public void SetPosition(double width, double height, double left, double top)
        {
            if (Base == null) Base = new PopBasicInfo();

            Base.Width = width;
            Base.Height = height;
            Base.Left = left;
            Base.Top = top;
        }

        /// <summary>
        /// Accepts either a Pop or a content page, which is looked up with Find(object). If no
        /// window matches, RootPop stays null and LogicalParent is left unchanged.
        /// </summary>
        public void SetParent(object parent)
        {
            RootPop = parent as Pop;
            if (RootPop == null)
                RootPop = Find(parent);
            if (RootPop == null) return;
            LogicalParent = parent;
        }

        /// <summary>
        /// Does nothing without a content page. A blocked layout lookup, or an existing window with
        /// the same name when duplicates aren't allowed, also ends Show without creating a window.
        /// </summary>
        public void Show()
        {
            if (ContentPage == null) return;

            // IsAlone follows flag 512 of the window type, including a flag set through SetType
            // before this call.
            IsAlone = PopType.Check(_type, PopType.Alone);
            Size = WindowSize.Auto;
            // Desktop mode is decided per window by whether TaskBar was assigned before Show.
            _inDesktop = TaskBar == null ? false : true;

            // Infinity and NaN both mean the content size is not fixed, so that axis may stretch.
            if (!double.IsInfinity(ContentPage.Width) && !double.IsNaN(ContentPage.Width))
                _contentPageHasWidth = true;
            if (!double.IsInfinity(ContentPage.Height) && !double.IsNaN(ContentPage.Height))
                _contentPageHasHeight = true;

            isBlock = PopType.Check(_type, PopType.Block);

            // The first blocking window creates the block container. If the root visual has no
            // Grid, a message Pop is created and this window is abandoned.
            if (isBlock)
            {
                if (BlockPopsContainer == null)
                {
                    BlockPopsContainer = new Grid();
                    Grid LayoutRoot = MyVisualTreeHelper.GetFirstElementByType(Application.Current.RootVisual as FrameworkElement, typeof(Grid)) as Grid;
                    if (LayoutRoot == null)
                    {
                        new Syriren.Pop("Incorrect Layout .");
                        return;
                    }
                    LayoutRoot.Children.Add(BlockPopsContainer);
                }
                // Blocking windows never get a min button, whatever flags were set.
                _type = _type & ~PopType.ButtonMin;
            }

            // Single-instance apps with no explicit name take App.AppName, so a second Show of the
            // same app finds the first window by name.
            if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(App.Name))
            {
                if (App.OnlyOne)
                {
                    name = App.AppName;
                }
            }

            // Unnamed windows get a fresh counter name and skip the duplicate lookup.
            if (String.IsNullOrEmpty(name))
            {
                AutoName++;
                name = AutoName.ToString();
                Create();
            }
            else
            {
                // The lookup only searches the container this window would go into; blocking and
                // non-blocking names are checked separately here.
                Pop _win = (isBlock ? BlockPopsContainer.FindName(name) : PopsContainer.FindName(name)) as Pop;

                if (_win == null)
                {
                    Create();
                }
                else
                {
                    // Flag 1024 allows duplicates: "_" is appended until the name is new. Without
                    // it, the existing window is activated instead.
                    if (PopType.Check(_type, 1024))
                    {
                        while (Find(name) != null)
                            name += "_";
                        Create();
                    }
                    else
                        _win.Active();
                }
            }
        }

        /// <summary>
        /// Searches the normal container, then the block container. Any exception, including one
        /// from a container that doesn't exist yet, returns null.
        /// </summary>
        public static Pop Find(string name)
        {
            if (String.IsNullOrEmpty(name)) return null;

            try
            {
                var p = PopsContainer.FindName(name) as Pop;
                if (p != null) return p;
                if (BlockPopsContainer != null)
                {
                    p = BlockPopsContainer.FindName(name) as Pop;
                    if (p != null) return p;
                }
                return p;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the argument itself if it is a Pop. Otherwise it compares each window's
        /// ContentPage to it with Equals, normal container first.
        /// </summary>
        public static Pop Find(object page)
        {
            if (page is Pop) return page as Pop;
            Pop p;
            foreach (UIElement child in PopsContainer.Children)
            {
                p = (Pop)child;
                if (p.ContentPage.Equals(page))
                    return p;
            }
            if (BlockPopsContainer != null)
            {
                foreach (UIElement child in BlockPopsContainer.Children)
                {
                    p = (Pop)child;
                    if (p.ContentPage.Equals(page))
                        return p;
                }
            }
            return null;
        }

        /// <summary>
        /// The first call builds the window; later calls, after isCreated, only re-add the existing
        /// element to its container.
        /// </summary>
        private void Create()
        {
            if (isCreated)
            {
                if (isBlock)
                {
                    BlockPopsContainer.Children.Add(this);
                    BlockPopsContainer.Children.Add(BlockBackground);
                }
                else PopsContainer.Children.Add(this);
                return;
            }
            else
            {
                // Needs a name (set by Show) and content; without them it silently does nothing.
                if (String.IsNullOrEmpty(base.Name)) return;
                if (ContentPage == null) return;

                // WindowInfo values take precedence over SetName; App values only fill what is
                // still missing, and only when the App has a Name.
                if (_wInfo != null)
                {
                    if (!String.IsNullOrEmpty(_wInfo.Title))
                        _title = _wInfo.Title;
                    if (_wInfo.Icon != null)
                        _icon = _wInfo.Icon;
                }

                if (_icon == null && !string.IsNullOrEmpty(App.Name))
                    _icon = App.Icon;
                if ((object)_title == null && !string.IsNullOrEmpty(App.Name))
                    _title = App.Title;

                if (Base == null)
                {
                    SetPosition(800, 600, WindowPosition.Center, WindowPosition.Center);
                }

                Base.Name = base.Name;

                if (_wInfo != null)
                    if (_wInfo.PopName != base.Name) _wInfo.PopName = base.Name;

                // An untitled window shows its name as its title.
                Base.Title = _title == null ? base.Name : _title;
                Base.Icon = Images.Get(_icon);
                Time = DateTime.Now;

                if (_type <= 0) _type = PopType.Default;

                if (MainGrid == null)
                {
                    MainGrid = new PopTemplate();
                }

                // Passing true makes the handler run even for clicks that child controls already
                // handled, so any click inside the window reaches the activation logic.
                MainGrid.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(popWinBg_MouseLeftButtonDown), true);
                base.Content = MainGrid;
                // Spanning 100 rows and columns makes the element cover the whole container grid,
                // whatever its row and column layout.
                base.SetValue(Grid.RowSpanProperty, 100);
                base.SetValue(Grid.ColumnSpanProperty, 100);

                // A geometry saved for the same content type replaces Base size, position and Size
                // state, including a restored Max.
                if (_inDesktop)
                {
                    if (TaskBar.PopInfoCache == null)
                        TaskBar.PopInfoCache = new Dictionary<string, PopInfo>();
                    if (TaskBar.PopInfoCache.ContainsKey(_typeName))
                    {
                        var info = TaskBar.PopInfoCache[_typeName];
                        Base.Width = info.Width;
                        Base.Height = info.Height;
                        Base.Left = info.Left;
                        Base.Top = info.Top;
                        Size = info.Size;
                    }
                }

                Children = new List<Pop>();

                // Only top-level or Alone windows get a task bar entry; Service windows are listed
                // as services instead of tasks.
                if (RootPop == null || PopType.Check(_type, PopType.Alone))
                {
                    if (_inDesktop)
                    {
                        if (CheckType(PopType.Service)) TaskBar.AddService(this);
                        else TaskBar.AddTask(this);
                    }
                }
                if (RootPop != null)
                {
                    if (!RootPop.Children.Contains(this))
                        RootPop.Children.Add(this); ;
                }

                // Applies Size (Auto from Show unless the cache restored Max), which sets CanDrag
                // and the max button state.
                UpdateSize(Size);

                // All later placement goes through this translate transform. Base.Left/Top are
                // converted into offsets from where layout puts the grid.
                TranslateTransform t = new TranslateTransform();

                MainGrid.RenderTransform = t;

                // Only the first window creates the shared container, from the root visual's first
                // Grid. On failure a message Pop is shown and this window is not added.
                if (PopsContainer == null)
                {
                    Grid LayoutRoot = MyVisualTreeHelper.GetFirstElementByType(Application.Current.RootVisual as FrameworkElement, typeof(Grid)) as Grid;
                    if (LayoutRoot == null)
                    {
                        new Syriren.Pop("Incorrect Layout .");
                        return;
                    }

                    if (_inDesktop)
                    {
                        PopsContainer = LayoutRoot.Children[0] as Grid;
                    }
                    else
                        PopsContainer = LayoutRoot;

                    if (PopsContainer == null)
                    {
                        new Syriren.Pop("Incorrect Layout .");
                        return;
                    }
                }
                // The translucent background is added before the window so it sits beneath it and
                // covers the rest of the block container.
                if (isBlock)
                {
                    if (BlockBackground == null)
                    {
                        BlockBackground = new Grid();
                        BlockBackground.Background = new SolidColorBrush(Colors.White);
                        BlockBackground.Opacity = .2;
                    }
                    BlockPopsContainer.Children.Add(BlockBackground);
                    BlockPopsContainer.Children.Add(this);
                }
                else PopsContainer.Children.Add(this);

                if (PopOpen != null) PopOpen(null, new PopEventArgs(this));

                // A non-positive size leaves that dimension to layout until PopSizeChange sets it,
                // for example when Base.Width is -1.
                if (Base.Width > 0)
                    MainGrid.SetValue(FrameworkElement.WidthProperty, Base.Width);
                if (Base.Height > 0)
                    MainGrid.SetValue(FrameworkElement.HeightProperty, Base.Height);

                base.SetValue(Canvas.ZIndexProperty, GetZindex());
                if (ContentPage != null)
                {
                    // Moves the content page out of a previous Grid parent, since an element can
                    // only have one visual parent.
                    Grid oldParent = ContentPage.Parent as Grid;
                    if (oldParent != null) oldParent.Children.Remove(ContentPage);
                    MainGrid.Container.Children.Add(ContentPage);

                    // Removing before adding keeps a single subscription even if this code runs
                    // again for the same page.
                    ContentPage.SizeChanged -= new SizeChangedEventHandler(PopSizeChange);
                    ContentPage.SizeChanged += new SizeChangedEventHandler(PopSizeChange);

                    // Follows resizes of the shared container (the browser area). _Kill removes
                    // this subscription.
                    PopsContainer.SizeChanged += new SizeChangedEventHandler(PopSizeChangeWithBrowser);

                }

                MouseEventHelper mouseEventHelper = Mousehelper = new MouseEventHelper(MainGrid.Header);
                mouseEventHelper.DragDo += new MouseEventHandler(PopHeader_DragDo);
                mouseEventHelper.DragDone += new MouseEventHandler(PopHeader_DragDone);

                MainGrid.IsHitTestVisible = true;

                // Button availability comes from the type flags, narrowed by layout. For example,
                // a content width of 400 with a NaN height still allows maximize and resizing,
                // which then only stretch the height. Minimize is only offered to top-level or
                // Alone windows.
                bool CanSnapshot = CheckType(PopType.Shortcut);
                bool CanMaxSize = CheckType(PopType.ButtonMax)
                    && (!_contentPageHasWidth || !_contentPageHasHeight);
                bool CanMinSize = CheckType(PopType.ButtonMin)
                    && (RootPop == null || IsAlone);
                bool CanClosed = CheckType(PopType.ButtonClose);
                bool CanClose = CheckType(PopType.ButtonOk);
                bool CanCancel = CheckType(PopType.ButtonCancel);
                bool CanSizeChange = CheckType(PopType.SizeChangeButton)
                    && (!_contentPageHasWidth || !_contentPageHasHeight); ;

                // A quick double click on the header toggles maximize through MaxButton_Click.
                if (CanMaxSize)
                    mouseEventHelper.DoubleQuickClickDo += new MouseEventHandler(PopHeader_DoubleQuickClickDo);
                if (CanSizeChange)
                {
                    // The resize helper is only created when resizing is allowed; its handlers
                    // also check CanDrag and Size at drag time.
                    MouseEventHelper sizeDragMousehelper = new MouseEventHelper(MainGrid.SizeChangeButton);
                    sizeDragMousehelper.DragDo += new MouseEventHandler(SizeDragMousehelper_DragDo);
                    sizeDragMousehelper.DragDone += new MouseEventHandler(SizeDragMousehelper_DragDone);
                }

                MainGrid.ShortcutButton.Visibility = CanSnapshot ? Visibility.Visible : Visibility.Collapsed;
                MainGrid.MaxButton.Visibility = CanMaxSize ? Visibility.Visible : Visibility.Collapsed;
                MainGrid.MinButton.Visibility = CanMinSize ? Visibility.Visible : Visibility.Collapsed;
                MainGrid.CloseButton.Visibility = CanClosed ? Visibility.Visible : Visibility.Collapsed;
                MainGrid.OkButton.Visibility = CanClose ? Visibility.Visible : Visibility.Collapsed;
                MainGrid.CancelButton.Visibility = CanCancel ? Visibility.Visible : Visibility.Collapsed;
                MainGrid.SizeChangeButton.Visibility = CanSizeChange ? Visibility.Visible : Visibility.Collapsed;

                if (CanMinSize)
                    MainGrid.MinButton.Click += new RoutedEventHandler(MinButton_Click);
                if (CanMaxSize)
                    MainGrid.MaxButton.Click += new RoutedEventHandler(MaxButton_Click);
                if (CanClosed)
                    MainGrid.CloseButton.Click += new RoutedEventHandler(CloseButton_Click);
                if (CanClose)
                    MainGrid.OkButton.Click += new RoutedEventHandler(OkButton_Click);
                if (CanCancel)
                    MainGrid.CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
                if (CanSnapshot)
                    MainGrid.ShortcutButton.Click += new RoutedEventHandler(ShortcutButton_Click);

                UpdateTitleIcon();

                isCreated = true;

                // Service windows start hidden immediately (Hide does nothing outside desktop
                // mode). All other windows become active, which plays the show animation.
                if (CheckType(PopType.Service))
                {
                    Hide(true);
                }
                else
                    Active();
            }
        }

        /// <summary>
        /// Routes mouse-up on the container to the same activation logic as mouse-down.
        /// </summary>
        private void Container_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            popWinBg_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Builds shortcut info from WindowInfo.AddShortcut when provided, else from App.Name. An
        /// empty app name falls back to this App's name for top-level windows, or the root window's
        /// App name for children. If it is still empty, no shortcut is added. Name defaults to
        /// App.AppName.
        /// </summary>
        private void ShortcutButton_Click(object sender, RoutedEventArgs e)
        {
            if (_wInfo != null)
            {
                if (_wInfo.AddShortcut == null)
                    _shortcut = new ShortcutInfo { AppName = App.Name };
                else
                    _shortcut = _wInfo.AddShortcut();
            }
            else
                _shortcut = new ShortcutInfo { AppName = App.Name };

            if (String.IsNullOrEmpty(_shortcut.AppName))
            {
                if (RootPop == null) _shortcut.AppName = App.Name;
                else _shortcut.AppName = RootPop.App.Name;
            }
            if (String.IsNullOrEmpty(_shortcut.AppName)) return;
            if (_shortcut.Name == null) _shortcut.Name = App.AppName;

            SyrirenProxy.Desktop.AddOneShortcut(_shortcut);
        }

        /// <summary>
        /// Forwards the Cancel button click to ButtonCancelDo, if set.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonCancelDo != null) ButtonCancelDo(sender, e);
        }

        /// <summary>
        /// Forwards the OK button click to ButtonOkDo, if set.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (ButtonOkDo != null) ButtonOkDo(sender, e);
        }

        /// <summary>
        /// Resizes the window for a requested content size by adding the chrome spans; for example,
        /// 300x200 content with spans 10x40 gives a 310x240 window. Nothing happens if the
        /// container already has that size. The one-shot MainGrid_SizeChanged re-places the window,
        /// and a maximized window goes back to Auto.
        /// </summary>
        public void ContentPageSizeChange(double width, double height)
        {
            if (MainGrid.Container.ActualWidth == width && MainGrid.Container.ActualHeight == height) return;

            Base.Width = width + _templateSpan_x;
            Base.Height = height + _templateSpan_y;

            MainGrid.SetValue(FrameworkElement.WidthProperty, Base.Width);
            MainGrid.SetValue(FrameworkElement.HeightProperty, Base.Height);

            MainGrid.SizeChanged += new SizeChangedEventHandler(MainGrid_SizeChanged);
            if (Size == WindowSize.Max) UpdateSize(WindowSize.Auto);
        }
        /// <summary>
        /// Handles the content page's SizeChanged. Before load, it measures the chrome spans and
        /// computes the first window size. After load, it either only records the current size, or
        /// re-derives the fixed-axis flags and resizes.
        /// </summary>
        private void PopSizeChange(object sender, EventArgs e)
        {
            bool IsMax = Size == WindowSize.Max;
            if (IsLoaded)
            {
                // If the container already matches the content, the page fits. A non-maximized
                // window then records its size and shifts the transform so the window stays at
                // Base.Left/Top. For example, Base.Left 100 with an actual x of 90 adds 10 to t.X.
                if (MainGrid.Container.ActualHeight == ContentPage.ActualHeight
                    && MainGrid.Container.ActualWidth == ContentPage.ActualWidth)
                {
                    if (!IsMax)
                    {
                        Base.Width = MainGrid.ActualWidth;
                        Base.Height = MainGrid.ActualHeight;
                        Point p = MainGrid.TransformToVisual(PopsContainer).Transform(new Point(0, 0));

                        TranslateTransform t = MainGrid.RenderTransform as TranslateTransform;
                        t.X += Base.Left - p.X;
                        t.Y += Base.Top - p.Y;
                    }
                    return;
                }
                else
                {
                    // The content's declared size changed, so the fixed-axis flags are refreshed
                    // before the size is recomputed below.
                    _contentPageHasWidth = !double.IsInfinity(ContentPage.Width) && !double.IsNaN(ContentPage.Width);
                    _contentPageHasHeight = !double.IsInfinity(ContentPage.Height) && !double.IsNaN(ContentPage.Height);
                }
            }

            if (!IsLoaded)
            {
                // Chrome size is window size minus container size, measured while the template is
                // still laid out around the content page.
                _templateSpan_x = MainGrid.ActualWidth - MainGrid.Container.ActualWidth;
                _templateSpan_y = MainGrid.ActualHeight - MainGrid.Container.ActualHeight;
            }

            // A fixed content width plus chrome wins. Otherwise -1 or a maximized window fills the
            // container width, and any other width is kept.
            if (_contentPageHasWidth)
            {
                Base.Width = ContentPage.Width + _templateSpan_x;
            }
            else if (Base.Width == -1 || IsMax) Base.Width = PopsContainer.ActualWidth;

            // Same rule as width, but a free height is also capped at the container height so the
            // window never starts taller than the available area.
            if (_contentPageHasHeight)
            {
                Base.Height = ContentPage.Height + _templateSpan_y;
            }
            else if (Base.Height == -1 || IsMax || Base.Height > PopsContainer.ActualHeight)
                Base.Height = PopsContainer.ActualHeight;

            // Setting an unchanged size raises no size change, so the positioning handler is
            // called directly. Its null sender tells it there is no subscription to remove.
            if (Base.Width == MainGrid.ActualWidth && Base.Height == MainGrid.ActualHeight)
            {
                MainGrid_SizeChanged(null, null);
            }
            else
            {
                MainGrid.SetValue(FrameworkElement.WidthProperty, Base.Width);
                MainGrid.SetValue(FrameworkElement.HeightProperty, Base.Height);

                // A new subscription is added on every resize; MainGrid_SizeChanged removes one
                // when it runs from the event.
                MainGrid.SizeChanged += new SizeChangedEventHandler(MainGrid_SizeChanged);
            }
        }
        /// <summary>
        /// Turns Base.Left/Top into pixel positions inside the container, then sets the transform
        /// so the grid lands there relative to its layout position p. For example, a 1000-wide
        /// container, Width 800 and Left Center give Left 100; if layout already puts the grid at x
        /// 100, t.X becomes 0.
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            bool IsMax = Size == WindowSize.Max;

            TranslateTransform t = MainGrid.RenderTransform as TranslateTransform;
            Point p = MainGrid.TransformToVisual(PopsContainer).Transform(new Point(0, 0));

            // A maximized window with a free width sits at the left edge; its transform was
            // already zeroed by MaxButton_Click.
            if (IsMax && !_contentPageHasWidth) Base.Left = 0;
            else
            {
                // Right-aligns for WindowPosition.Right. Otherwise Left is clamped to a maximum of
                // container width minus chrome width minus 20; for example, 1000 and 10 give 970.
                // Negative values become 0.
                if (Base.Left == WindowPosition.Center) Base.Left = (PopsContainer.ActualWidth - Base.Width) / 2;
                else if (Base.Left == WindowPosition.Right) Base.Left = PopsContainer.ActualWidth - Base.Width;
                else if (Base.Left > PopsContainer.ActualWidth - _templateSpan_x - 20) Base.Left = PopsContainer.ActualWidth - _templateSpan_x - 20;
                else if (Base.Left < 0) Base.Left = 0;

                t.X = Base.Left - p.X;
            }

            if (IsMax && !_contentPageHasHeight)
                Base.Top = 0;
            else
            {
                // Resolves Center or Bottom, then keeps Top between 0 and container height minus
                // chrome height, so at most the chrome height sits at the bottom edge.
                if (Base.Top == WindowPosition.Center) Base.Top = (PopsContainer.ActualHeight - Base.Height) / 2;
                else if (Base.Top == WindowPosition.Bottom) Base.Top = PopsContainer.ActualHeight - Base.Height;
                else if (Base.Top < 0) Base.Top = 0;
                else if (Base.Top > PopsContainer.ActualHeight - _templateSpan_y) Base.Top = PopsContainer.ActualHeight - _templateSpan_y;

                t.Y = Base.Top - p.Y;
            }
            // The one-shot subscription from PopSizeChange or ContentPageSizeChange is removed
            // only when this was raised by the event.
            if (sender != null)
                MainGrid.SizeChanged -= new SizeChangedEventHandler(MainGrid_SizeChanged);

            // From here on, size changes take the loaded paths in PopSizeChange and
            // PopSizeChangeWithBrowser.
            IsLoaded = true;
        }

        /// <summary>
        /// Reacts to the shared container resizing. Non-maximized windows are shrunk and pulled
        /// back into view; maximized ones are fully resized again through PopSizeChange.
        /// </summary>
        private void PopSizeChangeWithBrowser(object sender, EventArgs e)
        {
            if (!IsLoaded) return;

            if (!(Size == WindowSize.Max))
            {
                TranslateTransform t = MainGrid.RenderTransform as TranslateTransform;

                //捕捉并修正属性
                bool _left =
                    (
                        Base.Left + MainGrid.ActualWidth
                        >= PopsContainer.ActualWidth + _templateSpan_x + 20
                    );
                bool _top =
                    (
                        Base.Top + MainGrid.ActualHeight
                        >= PopsContainer.ActualHeight + _templateSpan_y + 20
                    );

                if (_left)
                {
                    // Width is forced down to the container width only when the window is wider
                    // than the container and the content width is free or the window has no resize
                    // button.
                    if (PopsContainer.ActualWidth < MainGrid.ActualWidth &&
                        (!_contentPageHasWidth || !CheckType(PopType.SizeChangeButton)))
                    {
                        MainGrid.SetValue(FrameworkElement.WidthProperty, PopsContainer.ActualWidth);
                        Base.Width = PopsContainer.ActualWidth;
                    }
                }

                // Resets a far-off horizontal offset. With a 1000-wide container and a 400-wide
                // window, t.X 800 gives |800 - 200| = 600 > 500, so t.X becomes 0.
                if (Math.Abs(t.X - MainGrid.ActualWidth / 2) > PopsContainer.ActualWidth / 2)
                    t.X = 0;

                if (_top)
                {
                    if (PopsContainer.ActualHeight < MainGrid.ActualHeight &&
                        (!_contentPageHasHeight || !CheckType(PopType.SizeChangeButton)))
                    {
                        MainGrid.SetValue(FrameworkElement.HeightProperty, PopsContainer.ActualHeight);
                        Base.Height = PopsContainer.ActualHeight;
                    }
                }

                // Clamps the vertical offset into a band around 0. With a 600-high container and a
                // 300-high window, any t.Y below -150 becomes -150, and any t.Y above 450 becomes
                // 150.
                if (t.Y - MainGrid.ActualHeight / 2 < -PopsContainer.ActualHeight / 2)
                    t.Y = (MainGrid.ActualHeight - PopsContainer.ActualHeight) / 2;
                else if (t.Y - MainGrid.ActualHeight / 2 > PopsContainer.ActualHeight / 2)
                    t.Y = (-MainGrid.ActualHeight + PopsContainer.ActualHeight) / 2;


            }
            else
            {
                // A maximized window reruns the unloaded sizing path, which re-measures chrome,
                // refills the container and repositions via MainGrid_SizeChanged.
                IsLoaded = false;
                PopSizeChange(sender, e);
            }
        }

        /// <summary>
        /// The title text comes from _title, not Base.Title; a null Base.Icon leaves the previous
        /// icon.
        /// </summary>
        private void UpdateTitleIcon()
        {
            MainGrid.Title.Text = _title;
            if (Base.Icon != null) MainGrid.Icon.Source = Base.Icon;
        }

        /// <summary>
        /// Hands out increasing z-indexes. Past 999999 it renumbers the template of every window in
        /// Windows from 0 in activation order and returns the next value. With three windows they
        /// get 0, 1 and 2, and the caller gets 3.
        /// </summary>
        private int GetZindex()
        {
            if (Index > 999999)
            {
                Index = 0;
                foreach (Pop win in Windows)
                {
                    win.MainGrid.SetValue(Canvas.ZIndexProperty, Index);
                    Index++;
                }
            }
            else Index++;
            return Index;
        }

        #region Active Events
        /// <summary>
        /// Task-bar-style toggle. A minimized or inactive window is activated. A window whose child
        /// is active is hidden, without animation, only when the current window's root is this one.
        /// An active window is hidden with its animation.
        /// </summary>
        public void ToggleStatus()
        {
            if (Size == WindowSize.Max_Min || Size == WindowSize.Auto_Min || Base.Status == WindowStatus.IsNoActive)
                Active();
            else if (Base.Status == WindowStatus.ChildIsActive)
            {
                if (Current.RootPop == this)
                    Hide(true);
            }
            else Hide(false);
        }
        /// <summary>
        /// Applies a status to the template, Base and the task bar. An IsNoActive status also
        /// stamps noActiveTime for the click filter.
        /// </summary>
        private void SetStatus(WindowStatus active)
        {
            bool focus = active == WindowStatus.IsActive;
            MainGrid.Active(active);

            if (active == WindowStatus.IsNoActive) noActiveTime = DateTime.Now;

            UpdateStatus(active);
            if (_inDesktop) TaskBar.UpdateUI(this);
            if (focus)
                OnFocus();
            else
                OnBlur();
        }
        /// <summary>
        /// Activates this window and deactivates the previous one according to parent links. If
        /// Current is this window's non-alone parent, that parent is marked ChildIsActive. If
        /// Current is a non-alone sibling under the same root, the call returns at once. Otherwise
        /// Current and its root, if any, become inactive. This window then moves to the top and to
        /// the end of Windows.
        /// </summary>
        public void Active()
        {
            if (Current != null && Current != this)
            {
                if (RootPop == null || RootPop != Current || IsAlone)
                {
                    if (Current.RootPop != null)
                    {
                        if (RootPop != Current.RootPop || IsAlone)
                        {
                            Current.RootPop.SetStatus(WindowStatus.IsNoActive);
                        }
                        else
                            return;
                    }
                    Current.SetStatus(WindowStatus.IsNoActive);
                }
                else if (RootPop == Current && !IsAlone)
                {
                    Current.SetStatus(WindowStatus.ChildIsActive);
                }
            }

            base.SetValue(Canvas.ZIndexProperty, GetZindex());

            if (MainGrid.Visibility == Visibility.Collapsed) MainGrid.Visibility = Visibility.Visible;

            // The show animation plays only when the window is not in Windows: on first activation
            // or after a hide. Otherwise the window just moves to the end of the list.
            if (!Windows.Contains(this))
            {
                Windows.Add(this);
                MainGrid.UIShowDo.Stop();
                MainGrid.UIShowDo.Begin();
            }
            else
            {
                Windows.Remove(this);
                Windows.Add(this);
            }

            Current = this;

            UpdateStatus(WindowStatus.IsOpen);
            Current.SetStatus(WindowStatus.IsActive);

            // Minimized windows restore to the size they had before hiding.
            if (Size == WindowSize.Auto_Min || Size == WindowSize.Max_Min)
            {
                UpdateSize(Size == WindowSize.Auto_Min ? WindowSize.Auto : WindowSize.Max);
            }

            // Non-alone children are activated after this window becomes Current. The first such
            // call marks this window ChildIsActive and makes that child current.
            if (Children.Count > 0)
            {
                foreach (Pop child in Children)
                {
                    if (!child.IsAlone) child.Active();
                }
            }
        }
        #endregion

        #region Drag Events
        /// <summary>
        /// Previews a resize in an outline popup placed at the window's top-left. The drag offset
        /// is clamped so the size stays at least 30, stays inside the container, and changes only
        /// free axes. The result is then held between the minimum (chrome + 50 by chrome + 30) and
        /// the container size. For example, nowW 400 with offsetX -380 becomes 30 - 400 = -370,
        /// giving 30, which chrome 10 raises to MinW 60.
        /// </summary>
        private void SizeDragMousehelper_DragDo(object sender, EventArgs e)
        {
            if (!CanDrag) return;
            if (!(Size == WindowSize.Auto)) return;
            Border _textBk;
            if (DragBorder == null)
            {
                DragBorder = new Popup() { IsOpen = true };
                _textBk = new Border();
                DragBorder.Child = _textBk;
                _textBk.BorderThickness = new Thickness(1);
                _textBk.BorderBrush = new SolidColorBrush(Colors.Gray);
                Point p = MainGrid.TransformToVisual(null).Transform(new Point(0, 0));
                DragBorder.HorizontalOffset = p.X;
                DragBorder.VerticalOffset = p.Y;
            }
            else
            {
                _textBk = DragBorder.Child as Border;
            }

            Point position = (sender as MouseEventHelper).MouseAbsolutePosition;

            Point mousePosition = (e as MouseEventArgs).GetPosition(MainGrid.SizeChangeButton);
            double offsetX = mousePosition.X - position.X;
            double offsetY = mousePosition.Y - position.Y;
            double w = PopsContainer.ActualWidth;
            double h = PopsContainer.ActualHeight;
            double MinW = _templateSpan_x + 50;
            double MinH = _templateSpan_y + 30;
            double nowW = MainGrid.ActualWidth;
            double nowH = MainGrid.ActualHeight;
            if (nowW + offsetX < 30) offsetX = 30 - nowW;
            if (nowH + offsetY < 30) offsetY = 30 - nowH;
            Point abPoint = MainGrid.TransformToVisual(PopsContainer).Transform(new Point(nowW, nowH));

            if (abPoint.X + offsetX > w) offsetX = w - abPoint.X;
            if (abPoint.Y + offsetY > h) offsetY = h - abPoint.Y;
            double t_w = nowW + (_contentPageHasWidth ? 0 : offsetX);
            double t_h = nowH + (_contentPageHasHeight ? 0 : offsetY);
            if (t_w < MinW) t_w = MinW;
            if (t_h < MinH) t_h = MinH;
            _textBk.SetValue(FrameworkElement.WidthProperty, (t_w > w ? w : t_w));
            _textBk.SetValue(FrameworkElement.HeightProperty, (t_h > h ? h : t_h));
        }
        /// <summary>
        /// Applies the outline's rendered size to free axes only and closes the popup. Unless flag
        /// 1 is set, the geometry is saved and flushed to isolated storage.
        /// </summary>
        private void SizeDragMousehelper_DragDone(object sender, EventArgs e)
        {
            if (!CanDrag) return;
            if (!(Size == WindowSize.Auto)) return;
            Border _textBk = DragBorder.Child as Border;

            if (!_contentPageHasWidth)
            {
                MainGrid.SetValue(FrameworkElement.WidthProperty, _textBk.ActualWidth);
                Base.Width = _textBk.ActualWidth;
            }

            if (!_contentPageHasHeight)
            {
                MainGrid.SetValue(FrameworkElement.HeightProperty, _textBk.ActualHeight);
                Base.Height = _textBk.ActualHeight;
            }
            DragBorder.IsOpen = false;
            DragBorder = null;
            if (!PopType.Check(_type, 1))
            {
                SavePopStyle(true);
            }
        }
        /// <summary>
        /// Records where dragging left the window as the new Base.Left/Top and restores full
        /// opacity. Unless flag 1 is set, the geometry is saved and flushed.
        /// </summary>
        private void PopHeader_DragDone(object sender, EventArgs e)
        {
            if (!CanDrag) return;
            Opacity = 1;
            Point p = MainGrid.TransformToVisual(PopsContainer).Transform(new Point(0, 0));
            Base.Left = p.X;
            Base.Top = p.Y;

            if (!PopType.Check(_type, 1))
            {
                SavePopStyle(true);
            }
        }
        /// <summary>
        /// Moves the window by the pointer offset on each move. Horizontal motion stops while the
        /// pointer is within 20 px of either container edge. The header never goes above the
        /// container top, and vertical motion stops once the pointer nears the bottom by the header
        /// height. The window is semi-transparent while moving.
        /// </summary>
        private void PopHeader_DragDo(object sender, EventArgs e)
        {
            if (!CanDrag) return;
            Point position = (sender as MouseEventHelper).MouseAbsolutePosition;

            Point mousePosition = (e as MouseEventArgs).GetPosition(MainGrid.Header);
            double offsetX = mousePosition.X - position.X;
            double offsetY = mousePosition.Y - position.Y;
            Point p = MainGrid.Header.TransformToVisual(PopsContainer).Transform(new Point(0, 0));
            TranslateTransform t = MainGrid.RenderTransform as TranslateTransform;

            if (p.X + mousePosition.X < 20) offsetX = 0;
            if (p.X + mousePosition.X > PopsContainer.ActualWidth - 20) offsetX = 0;
            if (p.Y + offsetY < 0) offsetY = -p.Y;
            if (p.Y + mousePosition.Y > PopsContainer.ActualHeight - MainGrid.Header.ActualHeight) offsetY = 0;
            t.X += offsetX;
            t.Y += offsetY;
            Opacity = 0.7;
        }
        /// <summary>
        /// Double click toggles maximize, exactly as the max button does.
        /// </summary>
        private void PopHeader_DoubleQuickClickDo(object sender, EventArgs e)
        {
            MaxButton_Click(sender, null);
        }
        #endregion

        #region Close Events
        /// <summary>
        /// Removes the window from every shared structure. In desktop mode it also unlinks the
        /// window from its parent, removes its task bar entry, clears Current, optionally activates
        /// the last remaining window, and stores geometry in the settings without flushing. Then it
        /// detaches from the container, removes the element (and block background) and raises
        /// PopClose.
        /// </summary>
        private void _Kill(bool ActiveNext)
        {
            if (Windows.Contains(this))
            {
                Windows.Remove(this);
            }

            if (_inDesktop)
            {
                if (RootPop != null && RootPop.Children.Contains(this))
                    RootPop.Children.Remove(this);
                if (PopType.Check(_type, PopType.Service))
                    TaskBar.RemoveService(this);
                else
                    TaskBar.RemoveTask(this);

                Current = null;
                if (ActiveNext && Windows.Count > 0) GetLastWindow().Active();
                SavePopStyle(false);
            }
            PopsContainer.SizeChanged -= new SizeChangedEventHandler(PopSizeChangeWithBrowser);
            if (isBlock)
            {
                BlockPopsContainer.Children.Remove(BlockBackground);
                BlockPopsContainer.Children.Remove(this);
            }
            else PopsContainer.Children.Remove(this);
            if (PopClose != null) PopClose(null, new PopEventArgs(this));
        }

        /// <summary>
        /// Undoes the IsClosing status set by CloseButton_Click, for example after a close handler
        /// set Handled, so the window can be closed again.
        /// </summary>
        public void CancelKill()
        {
            if (Base.Status == WindowStatus.IsClosing)
            {
                UpdateStatus(WindowStatus.IsActive);
            }
        }

        /// <summary>
        /// A top-level window closes all its children first without activating others, then itself,
        /// and then activates the last window. A child leaves its parent's list before closing.
        /// </summary>
        public void Kill()
        {
            if (RootPop == null)
            {
                if (Children != null)
                {
                    // Iterates a copy because each child's _Kill removes itself from this list in
                    // desktop mode.
                    foreach (Pop child in Children.ToList())
                    {
                        child._Kill(false);
                    }
                }
                Children.Clear();
                _Kill(true);
            }
            else
            {
                if (RootPop.Children.Contains(this))
                    RootPop.Children.Remove(this);
                _Kill(true);
            }
        }
        /// <summary>
        /// Closes just this window: no children are closed and no other window is activated.
        /// </summary>
        public void OnlyKill()
        {
            _Kill(false);
        }
        #endregion

        #region PopStyle
        /// <summary>
        /// Does nothing unless the desktop exists. Otherwise it stores this window's geometry and
        /// Size in the task bar cache under the content type name, and puts the whole cache into
        /// application settings under "&lt;CacheDB.Pops&gt;_&lt;TaskBar.Uin&gt;". The settings are
        /// flushed to disk only when SaveISO is true.
        /// </summary>
        public void SavePopStyle(bool SaveISO)
        {
            if (!SyrirenProxy.Desktop.Exsited) return;
            PopInfo pi = new PopInfo();
            pi.Width = Base.Width;
            pi.Height = Base.Height;
            pi.Left = Base.Left;
            pi.Top = Base.Top;
            pi.Size = Size;

            if (TaskBar.PopInfoCache.ContainsKey(_typeName))
            {
                TaskBar.PopInfoCache[_typeName] = pi;
            }
            else
                TaskBar.PopInfoCache.Add(_typeName, pi);


            IsolatedStorageSettings ISetting = IsolatedStorageSettings.ApplicationSettings;
            string key = string.Format("{0}_{1}", CacheDB.Pops, TaskBar.Uin);
            ISetting[key] = TaskBar.PopInfoCache;
            if (SaveISO)
                ISetting.Save();
        }
        #endregion

        #region Logical
        /// <summary>
        /// Returns the most recently activated window; a non-alone child is replaced by its root so
        /// activation starts from the top-level window. Returns null for an empty list.
        /// </summary>
        private Pop GetLastWindow()
        {
            Pop w = null;
            if (Windows.Count > 0)
            {
                w = Windows[Windows.Count - 1];
                if (w.RootPop != null && !w.IsAlone) w = w.RootPop;
            }
            return w;
        }
        #endregion

        #region Tool Events
        /// <summary>
        /// Runs the close sequence once. Status becomes IsClosing, close handlers may cancel by
        /// setting Handled, a running close animation is not restarted, and Kill runs when the
        /// animation completes. A cancelled close keeps IsClosing until CancelKill resets it.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Base.Status == WindowStatus.IsClosing)
                return;

            UpdateStatus(WindowStatus.IsClosing);

            PopCloseEventArgs Ev = new PopCloseEventArgs();
            OnCloseDo(Ev);
            if (Ev.Handled) return;

            if (MainGrid.UICloseDo.GetCurrentState() == ClockState.Active) return;
            MainGrid.UICloseDo.Begin();
            MainGrid.UICloseDo.Completed += (object s, EventArgs ev) =>
            {
                Kill();
            };
        }

        /// <summary>
        /// Same path as the close button, including the close handlers and animation.
        /// </summary>
        public void Close()
        {
            CloseButton_Click(this, null);
        }

        /// <summary>
        /// Auto to Max clears the explicit size on free axes so the grid stretches, and zeros their
        /// offsets. Max to Auto restores Base size and offsets relative to a centered grid. For
        /// example, a 1000-wide container, Width 600 and Left 50 give t.X = 50 - 200 = -150.
        /// </summary>
        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            TranslateTransform t = MainGrid.RenderTransform as TranslateTransform;

            if (Size == WindowSize.Auto)
            {
                if (!_contentPageHasWidth)
                {
                    MainGrid.ClearValue(FrameworkElement.WidthProperty);
                    t.X = 0;
                }
                if (!_contentPageHasHeight)
                {
                    MainGrid.ClearValue(FrameworkElement.HeightProperty);
                    t.Y = 0;
                }
                UpdateSize(WindowSize.Max);
            }
            else if (Size == WindowSize.Max)
            {
                MainGrid.SetValue(FrameworkElement.WidthProperty, Base.Width);
                MainGrid.SetValue(FrameworkElement.HeightProperty, Base.Height);
                UpdateSize(WindowSize.Auto);

                t.X = Base.Left - (PopsContainer.ActualWidth - Base.Width) / 2;
                t.Y = Base.Top - (PopsContainer.ActualHeight - Base.Height) / 2;
            }
        }

        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            Hide(false);
        }
        /// <summary>
        /// Only works in desktop mode and is ignored while already hiding. Children are hidden at
        /// once without activating others. A direct hide finishes immediately; otherwise the hide
        /// animation runs and HideCompleted follows.
        /// </summary>
        public void Hide(bool direct)
        {
            if (!_inDesktop) return;

            if (Base.Status == WindowStatus.IsHiding) return;
            if (Children.Count > 0)
            {
                foreach (Pop child in Children)
                {
                    child.HideCompleted(null, null);
                }
            }

            if (direct) HideCompleted(null, null);
            else
            {
                UpdateStatus(WindowStatus.IsHiding);
                MainGrid.UIHideDo.Stop();
                MainGrid.UIHideDo.Begin();
                MainGrid.UIHideDo.Completed += new EventHandler(HideCompleted);
            }
        }
        /// <summary>
        /// Records the minimized form of the current size, collapses the template and removes the
        /// window from Windows. When called directly (null sender) it stops there; after the
        /// animation, a top-level or Alone window also activates the last remaining window.
        /// </summary>
        private void HideCompleted(object sender, EventArgs e)
        {
            if (Size == WindowSize.Auto) UpdateSize(WindowSize.Auto_Min);
            else if (Size == WindowSize.Max) UpdateSize(WindowSize.Max_Min);

            UpdateStatus(WindowStatus.IsHide);
            MainGrid.Visibility = Visibility.Collapsed;

            Windows.Remove(this);
            // Removes the completion subscription added by Hide.
            MainGrid.UIHideDo.Completed -= new EventHandler(HideCompleted);
            if (sender == null) return;

            if (Windows.Count > 0 && (IsAlone || RootPop == null))
                GetLastWindow().Active();
        }

        /// <summary>
        /// Decides what a click activates. A click on an inactive Current window reactivates it in
        /// place. A click on the parent of a non-alone current child does nothing. A click on a
        /// sibling activates the sibling only if it is Alone, or the root if the current child is
        /// Alone. Other children activate their root unless Alone. Clicks on an already active
        /// window, or within 0.1 s of a deactivation, are ignored.
        /// </summary>
        private void popWinBg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Base.Status == WindowStatus.IsActive)
                return;
            if (DateTime.Now.Subtract(noActiveTime).TotalSeconds < 0.1)
                return;

            if (Current == this && Base.Status == WindowStatus.IsNoActive)
                Current.SetStatus(WindowStatus.IsActive);
            else if (Current.RootPop == this)
            {
                if (!Current.IsAlone) return;
                Active();
            }
            else if (RootPop == null && LogicalParent == null)
                Active();
            else if (Current.RootPop == RootPop)
            {
                if (IsAlone) Active();
                else if (Current.IsAlone) RootPop.Active();
            }
            else if (IsAlone) Active();
            else if (RootPop != null) RootPop.Active();
            else Active();
        }
        #endregion

        #region UI
        private void UpdateStatus(WindowStatus _status)
        {
            Base.Status = _status;
        }

        /// <summary>
        /// Only Max disables dragging. The max button's DataContext string and its tooltip switch
        /// with CanDrag, so the button reflects whether it will maximize or restore.
        /// </summary>
        private void UpdateSize(WindowSize _size)
        {
            Size = _size;
            CanDrag = _size == WindowSize.Max ? false : true;
            MainGrid.MaxButton.DataContext = CanDrag ? "1" : "2";
            ToolTipService.SetToolTip(MainGrid.MaxButton, CanDrag ? "最大化" : "还原");
        }

        #endregion

        #region ClipBoardEvent
        /// <summary>
        /// The window accepts drag-and-drop events by marking them handled, without acting on them.
        /// </summary>
        public void OnDragEnter(DragEventArgs e)
        {
            e.Handled = true;
        }

        public void OnDragOut(DragEventArgs e)
        {
            e.Handled = true;
        }

        public void OnDragDrop(DragDropEventArgs e)
        {
            e.Handled = true;
        }
        #endregion
    }
}
