/*
 * Wraps a MediaElement with play, pause and stop buttons, a volume slider, a download bar and a
 * playback bar. A one-second timer moves the playback bar as the position changes, and clicking
 * the bar seeks to the matching point. Double-clicking the video toggles full screen. The
 * full-screen handler stretches the player across the grid, and in full screen the control panel
 * hides when the pointer moves above it and reappears near the bottom edge. When the media ends it
 * is rewound and played again, so playback loops.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Net;
using Syriren.Domain.Coree;
using System.Windows.Threading;
using Syriren.Log;

namespace Syriren.V2v
{
    public partial class MediaPlayer : UserControl
    {
        private ICoreEngine _coreEngine;
        private IPrivateAccountController _user;
        private string _rootUrl;
        private string _path;
        private string _pendingPath;
        private WebClient _webClient;
        /// <summary>
        /// Ticks once a second to update the playback bar through Refresh.
        /// </summary>
        private DispatcherTimer _refreshTimer;
        /// <summary>
        /// Counts clicks on the video so double clicks can be told apart from single ones.
        /// </summary>
        private DoubleClickHelper _dcHelper;

        public enum WorkType 
        { 
            Init 
        }

        private WebServerType _webServerType = WebServerType.Apache;

        public Uri MediaSource
        {
            get { return this.mePlayer.Source; }
            set { this.mePlayer.Source = value; }
        }

        public MediaPlayer()
        {
            InitializeComponent();

            // The engine and account controller are taken from the login proxy when the control is
            // built.
            _coreEngine = SyrirenProxy.Login.CoreEngine;
            _user = SyrirenProxy.Login.AccountController;
            _refreshTimer = new DispatcherTimer();
            _refreshTimer.Interval = TimeSpan.FromMilliseconds(1000);
            _refreshTimer.Tick += new EventHandler(_refreshTimer_Tick);
            _dcHelper = new DoubleClickHelper();
            _path = string.Empty;

            Application.Current.Host.Content.FullScreenChanged += 
                new EventHandler(Content_FullScreenChanged);

            mePlayer.DownloadProgressChanged += 
                new RoutedEventHandler(mePlayer_DownloadProgressChanged);

            mePlayer.MediaFailed += 
                new EventHandler<ExceptionRoutedEventArgs>(mePlayer_MediaFailed);

            mePlayer.MediaOpened += 
                new RoutedEventHandler(mePlayer_MediaOpened);

            mePlayer.MediaEnded += 
                new RoutedEventHandler(mePlayer_MediaEnded);

            mePlayer.CurrentStateChanged += 
                new RoutedEventHandler(mePlayer_CurrentStateChanged);

            mePlayer.BufferingProgressChanged += 
                new RoutedEventHandler(mePlayer_BufferingProgressChanged);

            // The slider is set from the current volume before its handler is attached, so this
            // first assignment doesn't write back into the player.
            sdVolume.Value = mePlayer.Volume;
            sdVolume.ValueChanged += 
                new RoutedPropertyChangedEventHandler<double>(sdVolume_ValueChanged);

            // The timer starts in the constructor and keeps ticking for the life of the control.
            _refreshTimer.Start();
        }

        private void sdVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.mePlayer.Volume = this.sdVolume.Value;
        }
        
        void mePlayer_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
            LogHelper.Log(string.Format("WF-BufferingProgressChanged: {0}", this.mePlayer.BufferingProgress));
        }

        void mePlayer_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            LogHelper.Log(string.Format("WF-CurrentStateChanged: {0}", this.mePlayer.CurrentState));
        }

        void mePlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            LogHelper.Log(string.Format("WF-MediaEnded"));

            // Stop rewinds to the start and Play restarts it, which makes the media loop.
            this.mePlayer.Stop();
            this.mePlayer.Play();
        }

        void mePlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            LogHelper.Log(string.Format("WF-MediaOpened"));
        }

        void mePlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (e.ErrorException != null)
            {
                // Only the network error message reaches the user; every failure is logged.
                if (e.ErrorException.Message == "AG_E_NETWORK_ERROR")
                {
                    MsgBox.Error(Syriren.V2v.Resources.Strings.opNetError);
                }
            }
            LogHelper.Log(string.Format("WF-MediaFailed: {0}", e.ErrorException));
        }

        private void _refreshTimer_Tick(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            // An unknown or zero duration sets the bar to 0 and avoids dividing by zero.
            if (this.mePlayer.NaturalDuration.TimeSpan.TotalMilliseconds > 0)
            {
                // The bar value is a fraction: 30 s played of 120 s gives 0.25.
                this.pbPlay.Value = this.mePlayer.Position.TotalMilliseconds / 
                    this.mePlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
            }
            else
            {
                this.pbPlay.Value = 0;
            }
        }

        private void mePlayer_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            // DownloadProgress is a fraction from 0 to 1.
            this.pbDownload.Value = this.mePlayer.DownloadProgress;
        }

        private void Start_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mePlayer.Play();
        }

        private void Pause_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mePlayer.Pause();
        }

        private void Stop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mePlayer.Stop();
        }

        private void pbPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(pbPlay);

            // Example: a click at 150 px on a 600 px bar gives 0.25, which seeks to 50 s of a 200
            // s clip.
            double value = p.X / this.pbPlay.ActualWidth;
            // Seeks only when the media allows it and its duration is known.
            if (this.mePlayer.CanSeek && 
                this.mePlayer.NaturalDuration.TimeSpan.TotalMilliseconds > 0)
            {
                TimeSpan ts = TimeSpan.FromMilliseconds(value * 
                    this.mePlayer.NaturalDuration.TimeSpan.TotalMilliseconds);

                LogHelper.Log(string.Format("WF-Set Position: {0}", ts.ToString()));

                this.mePlayer.Position = ts;

                // Updates the bar at once instead of waiting for the next timer tick.
                Refresh();
            }
        }

        private void Content_FullScreenChanged(object sender, EventArgs e)
        {
            if (Application.Current.Host.Content.IsFullScreen)
            {
                // full screen
                this.gdPlayerColumn.SetValue(Grid.ColumnProperty, 0);
                // In full screen the player spans from column 0 across ten columns, and its
                // container across ten rows.
                this.gdPlayerColumn.SetValue(Grid.ColumnSpanProperty, 10);
                this.gdPlayerContainer.SetValue(Grid.RowSpanProperty, 10); 
            }
            else
            {
                // frame
                this.gdPlayerColumn.SetValue(Grid.ColumnProperty, 2);
                this.gdPlayerColumn.SetValue(Grid.ColumnSpanProperty, 1);
                // Back in a frame the panel is shown again, since it may have been collapsed by
                // the mouse-move handler.
                this.gdPlayerPanel.Visibility = Visibility.Visible;
                this.gdPlayerContainer.SetValue(Grid.RowSpanProperty, 1);
            }
        }

        private void mePlayer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._dcHelper.CheckMouseDown(e);

            // Full screen toggles only when the helper's click count is even after this click is
            // recorded.
            if (this._dcHelper.ClickCount % 2 == 0)
            {
                if (Application.Current.Host.Content.IsFullScreen)
                {
                    Application.Current.Host.Content.IsFullScreen = false;
                }
                else
                {
                    Application.Current.Host.Content.IsFullScreen = true;
                }
            }
        }

        private void gdPlayerContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void gdPlayerColumn_MouseMove(object sender, MouseEventArgs e)
        {
            // switch playerpanel Visibility, only when full screen
            if (Application.Current.Host.Content.IsFullScreen)
            {
                if (this.gdPlayerPanel.Visibility == Visibility.Collapsed)
                {
                    // if hide
                    Point mousePos = e.GetPosition(null);
                    // Distance in pixels from the pointer to the bottom of the host content;
                    // within 5 px the panel reappears.
                    double mdis = Application.Current.Host.Content.ActualHeight - mousePos.Y;
                    if (mdis < 5)
                    {
                        this.gdPlayerPanel.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // if show
                    Point mousePos = e.GetPosition(this.gdPlayerPanel);
                    // A negative Y means the pointer is above the panel's top edge, so the panel
                    // is hidden.
                    if (mousePos.Y < 0)
                    {
                        this.gdPlayerPanel.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
