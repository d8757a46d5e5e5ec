/*
 * Shows log entries from LogHelper, keeping at most 5000 of them, and displays either the full
 * list or a filtered copy that depends on the selected type and maximum level. Incoming entries
 * are marshalled to the UI thread and appended to _logItems. When they match, they also go to the
 * per-type list _typeItems and the displayed _filterItems. Changing the type or the level rebuilds
 * _filterItems from whichever of those lists applies. A one-second timer scrolls to the newest
 * entry only when something has arrived since its last tick and auto-scroll is on. Warnings and
 * errors also raise PotentialError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Syriren.Log
{
    public partial class LogPanel : UserControl
    {
        /// <summary>
        /// The entry arriving when 5000 are held is turned into a limit notice; every entry after
        /// that is dropped until Clear.
        /// </summary>
        public static readonly int MaxLogCount = 5000;

        private ObservableCollection<LogEventArgs> _logItems = new ObservableCollection<LogEventArgs>();
        private ObservableCollection<LogEventArgs> _filterItems = new ObservableCollection<LogEventArgs>();
        /// <summary>
        /// Holds only entries of the selected type and serves as the source for level filtering
        /// while a type is selected.
        /// </summary>
        private List<LogEventArgs> _typeItems = new List<LogEventArgs>();
        /// <summary>
        /// With no type selected and the level at this maximum, nothing is filtered and the list
        /// binds straight to _logItems.
        /// </summary>
        private LogLevel _maxLevel = LogLevel.L4;
        private bool _autoScroll = false;
        /// <summary>
        /// for bind width
        /// </summary>
        private FrameworkElement _fe;
        /// <summary>
        /// drag
        /// </summary>
        private MoveManager _moveHelper;
        /// <summary>
        /// current setting
        /// </summary>
        private LogLevel _logLevel;
        /// <summary>
        /// current setting
        /// </summary>
        private LogType? _logType;
        private DispatcherTimer _scrollTimer = new DispatcherTimer();
        /// <summary>
        /// Set by each arriving entry and cleared by the timer, so scrolling happens at most once
        /// per second however fast entries come in.
        /// </summary>
        private bool _dirty;

        public event EventHandler PotentialError;

        public LogPanel()
        {
            InitializeComponent();

            this.LogLevel = LogLevel.L3;
            this.LogType = null;

            rbLv4.IsChecked = true;

            // Drops any Width and Height set in XAML so the panel sizes from its layout until the
            // two-argument constructor or BindWidth sets them.
            ClearValue(WidthProperty);
            ClearValue(HeightProperty);

            MouseWheelHelper.AddClient(lbLog);
            _scrollTimer.Interval = TimeSpan.FromSeconds(1);
            _scrollTimer.Tick += ScrollTimer_Tick;
            _scrollTimer.Start();

            _moveHelper = new MoveManager(this);

            // Without logging enabled the panel is not subscribed and only shows entries passed to
            // Log directly.
            if (LogHelper.IsEnabled)
                LogHelper.OneLog += LogHelper_Log;
            // When a desktop host exists, the resize and close buttons are hidden.
            if (SyrirenProxy.Desktop.Exsited)
            {
                btNarrower.Visibility = Visibility.Collapsed;
                btWider.Visibility = Visibility.Collapsed;
                btnClose.Visibility = Visibility.Collapsed;
            }
            // The toggle reads the link's current caption, so this call turns auto-scroll on
            // unless the caption already shows the turn-off text.
            AutoScroll_Click(null, null);
        }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set
            {
                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                // Stopping the timer while hidden keeps it from scrolling a collapsed list.
                if (value)
                    _scrollTimer.Start();
                else
                    _scrollTimer.Stop();
            }
        }

        private void ScrollTimer_Tick(object sender, EventArgs e)
        {
            if (_dirty)
            {
                _dirty = false;
                if (_autoScroll)
                {
                    try
                    {
                        // Scrolls whichever collection is currently bound.
                        if (lbLog.ItemsSource == _logItems)
                        {
                            lbLog.ScrollIntoView(_logItems[_logItems.Count - 1],null);
                        }
                        else
                        {
                            lbLog.ScrollIntoView(_filterItems[_filterItems.Count - 1],null);
                        }
                    }
                    catch(ArgumentOutOfRangeException)
                    {

                    }
                    catch
                    {
                        // This log entry feeds back into the panel as an Error and so also raises
                        // PotentialError.
                        LogHelper.Log("Auto Scroll Fail", Syriren.Log.LogType.Error, LogLevel.L3);
                    }
                }
            }
        }
        #region ctor
        public LogPanel(double Width,double Height)
            : this()
        {
            this.Width = Width;
            this.Height = Height;
        }
        #endregion
        void LogHelper_Log(object sender, LogEventArgs e)
        {
            // Runs on the UI thread because the collections are bound to the list and must be
            // changed there.
            Dispatcher.BeginInvoke(()=>
            {
                Log(e);
                _dirty = true;
                // The check runs after Log, so the limit notice, which Log rewrites to Error, also
                // raises PotentialError.
                if (e.Type == Syriren.Log.LogType.Warn || e.Type == Syriren.Log.LogType.Error)
                {
                    if (PotentialError != null)
                        PotentialError(this, EventArgs.Empty);
                }
            });
        }
        #region Binding
        private void BindingElementWidthChanged(object sender, SizeChangedEventArgs e)
        {
            this.Width = e.NewSize.Width;
        }
        public void BindWidth(FrameworkElement fe)
        {
            if (fe == null)
                throw new ArgumentException();

            // Reset to 0 so the next SizeChanged of the element sets the real width.
            this.Width = 0;

            _fe = fe;

            //if already bound, de-register first
            _fe.SizeChanged -= BindingElementWidthChanged;

            // Removing the handler first prevents a double subscription when the same element is
            // bound twice.
            _fe.SizeChanged += BindingElementWidthChanged;
        }
        #endregion
        #region Log & filter
        public void Log(LogEventArgs e)
        {
            if (_logItems.Count < MaxLogCount)
            {
                _logItems.Add(e);
                if (_logType != null && _logType == e.Type) _typeItems.Add(e);

                // In the unfiltered mode the list shows _logItems itself, so adding to
                // _filterItems is unnecessary.
                if (_logType == null && _logLevel == _maxLevel)
                    return;

                //e passed type and level check
                if ((_logType == null || _logType == e.Type) && _logLevel >= e.Level)
                {
                    _filterItems.Add(e);
                }
            }
            else if (_logItems.Count == MaxLogCount)
            {
                // The caller's entry object is rewritten in place into the notice, at L0 and of
                // type Error.
                e.Message = string.Format("日志条数达到{0}条，请清空后再继续接收新的日志。", MaxLogCount);
                e.Function = string.Empty;
                e.Level = LogLevel.L0;
                e.Type = Syriren.Log.LogType.Error;
                _logItems.Add(e);

                if (_logType == null && _logLevel == _maxLevel)
                    return;

                // The notice is an Error, so it joins the type list only when Error is the
                // selected type.
                if (_logType == e.Type)
                    _typeItems.Add(e);

                //e passed type and level check
                if ((_logType == null || _logType == e.Type) && _logLevel >= e.Level)
                {
                    _filterItems.Add(e);
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {           
           Visible = false;
        }

        private void FilterType(LogType? type)
        {
            // Rebuilt from the full list on each type change; it stays empty when no type is
            // selected.
            _typeItems.Clear();

            if (type.HasValue)
            {
                foreach (LogEventArgs e in _logItems)
                {
                    if (e.Type == type.Value)
                    {
                        _typeItems.Add(e);
                    }
                }
            }
            RefreshFilterItems();
        }

        private void FilterLevel(LogLevel level)
        {
            RefreshFilterItems();
        }

        private void RefreshFilterItems()
        {
            // Three modes: fully unfiltered; type only, which copies _typeItems; or a level cut
            // applied to _typeItems or to _logItems.
            if (_logType == null && _logLevel == _maxLevel)
            {
                UnFilterItems();
            }
            else
            {
                IEnumerable<LogEventArgs> originItems;

                if (_logType != null)
                    originItems = _typeItems;
                else
                    originItems = _logItems;

                _filterItems.Clear();

                if (_logLevel == _maxLevel)
                {
                    foreach (LogEventArgs e in originItems)
                    {
                        _filterItems.Add(e);
                    }                    
                }
                else
                {
                    foreach (LogEventArgs e in originItems)
                    {
                        // Same test as in Log: entries whose level orders above the selection are
                        // hidden.
                        if (e.Level > _logLevel)
                            continue;
                        _filterItems.Add(e);
                    }
                }

                lbLog.ItemsSource = _filterItems;
            }
        }

        private void UnFilterItems()
        {
            _filterItems.Clear();
            lbLog.ItemsSource = _logItems;
        }

        private LogLevel LogLevel
        {
            get { return _logLevel; }
            set
            {
                // Refilters only on a real change, so setting the same level again does no work.
                if (_logLevel != value)
                {
                    _logLevel = value;
                    FilterLevel(_logLevel);
                }
            }
        }

        #endregion
        #region ClickEvent
        private void rbLevel_Checked(object sender, RoutedEventArgs e)
        {
            LogLevel level;
            try
            {
                // A Tag of 3 becomes "L3" and parses case-insensitively to L3; a failed parse is
                // logged and the level stays as it was.
                level = (LogLevel)Enum.Parse(typeof(LogLevel), "L" + (sender as FrameworkElement).Tag.ToString(), true);
            }
            catch
            {
                LogHelper.Log("Parse log level failed.", Syriren.Log.LogType.Error);
                return;
            }

            this.LogLevel = level;
        }

        public LogType? LogType
        {
            get { return _logType; }
            set
            {
                // Assigning the same type again skips the rebuild of _typeItems.
                if (_logType != value)
                {
                    _logType = value;
                    FilterType(_logType);
                }
            }
        }
        private void rbType_Checked(object sender, RoutedEventArgs e)
        {
            string type = (sender as FrameworkElement).Tag.ToString();
            switch (type)
            {
                case "All":
                    this.LogType = null;
                    break;
                case "Error":
                    this.LogType = Syriren.Log.LogType.Error;
                    break;
                case "Warn":
                    this.LogType = Syriren.Log.LogType.Warn;
                    break;
                case "Tip":
                    // The "Tip" tag maps to the Tips type.
                    this.LogType = Syriren.Log.LogType.Tips;
                    break;
                case "Succ":
                    this.LogType = Syriren.Log.LogType.Successful;
                    break;
                default:
                    LogHelper.Log("Parse log type failed.", Syriren.Log.LogType.Error);
                    break;
            }
        }

        private void ClearAll_Click(object sender, RoutedEventArgs e)
        {
            Clear();
        }
        public void Clear()
        {
            // Emptying _logItems also resets the 5000-entry limit.
            _logItems.Clear();
            _filterItems.Clear();
        }
        private void btWider_Click(object sender, RoutedEventArgs e)
        {
            // Grows by a third, for example 600 to 800, but only while it stays narrower than the
            // plugin's content area.
            double w = this.ActualWidth * 4 / 3;
            if (w < Application.Current.Host.Content.ActualWidth)
                this.Width = w;
        }

        private void btNarrower_Click(object sender, RoutedEventArgs e)
        {
            // Shrinks to three quarters, for example 60 to 45, which is refused because it is not
            // above 50.
            double w = this.ActualWidth * 3 / 4;
            if (w > 50)
                this.Width = w;
        }

        private void Log_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Hides the Type and Time columns and shortens the Level header to LV.
            switch (e.Column.Header.ToString())
            {
                case "Type":
                case "Time":
                    e.Cancel = true;
                    break;
                case "Level":
                    e.Column.Header = "LV";
                    break;
            }
        }

        private void AutoScroll_Click(object sender, RoutedEventArgs e)
        {
            HyperlinkButton hb = hbAutoScroll;
            
            // The caption doubles as the state, so changing these strings changes how the toggle
            // reads the current state.
            if (hb.Content.ToString() == "关闭自动滚动")
            {
                _autoScroll = false;
                hb.Content = "打开自动滚动";
            }
            else
            {
                _autoScroll = true;
                hb.Content = "关闭自动滚动";
            }
        }       
        #endregion        
    }
}
