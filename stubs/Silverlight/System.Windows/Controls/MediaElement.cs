// Silverlight stand-in: System.Windows.Controls.MediaElement and MediaElementState (System.Windows.dll). Not
// Silverlight's code: there is no decoder and nothing is played or drawn. Play/Pause/Stop move CurrentState (and
// raise CurrentStateChanged); Position, Volume and Source are stored values; a source is never opened, so
// NaturalDuration stays zero and the progress values stay 0.
using System;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Play, Pause and Stop only move CurrentState through SetState, which raises
    /// CurrentStateChanged synchronously and only when the state actually differs.
    /// </summary>
    public enum MediaElementState { Closed, Opening, Individualizing, AcquiringLicense, Buffering, Playing, Paused, Stopped }

    public sealed class MediaElement : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MediaElement), null);
        public static readonly DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(MediaElement), new PropertyMetadata(true));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(MediaElement), new PropertyMetadata(Stretch.Uniform));
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(MediaElement), new PropertyMetadata(0.5));
        private MediaElementState _state = MediaElementState.Closed;

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public bool AutoPlay { get { return (bool)GetValue(AutoPlayProperty); } set { SetValue(AutoPlayProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        public double Volume { get { return (double)GetValue(VolumeProperty); } set { SetValue(VolumeProperty, value); } }
        public TimeSpan Position { get; set; }
        public Duration NaturalDuration { get { return new Duration(TimeSpan.Zero); } }
        public double DownloadProgress { get { return 0; } }
        public double BufferingProgress { get { return 0; } }
        /// <summary>
        /// Always false here, whereas Silverlight reports whether the opened media allows seeking.
        /// </summary>
        public bool CanSeek { get { return false; } }
        public MediaElementState CurrentState { get { return _state; } }

        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler DownloadProgressChanged;
        public event RoutedEventHandler BufferingProgressChanged;
        /// <summary>
        /// MediaOpened, MediaEnded and MediaFailed are never raised in this stub; Silverlight
        /// raises them as media opens, ends or fails.
        /// </summary>
        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;

        public void Play() { SetState(MediaElementState.Playing); }
        public void Pause() { SetState(MediaElementState.Paused); }
        public void Stop() { Position = TimeSpan.Zero; SetState(MediaElementState.Stopped); }

        private void SetState(MediaElementState s)
        {
            if (_state == s) return;
            _state = s;
            if (CurrentStateChanged != null) CurrentStateChanged(this, new RoutedEventArgs());
        }
    }
}
