// Silverlight stand-in: System.Windows.Threading.DispatcherTimer. Not Silverlight's code: a thread-pool timer that
// raises Tick on the one UI dispatcher every Interval while enabled.
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private readonly object _lock = new object();
        private Timer _timer;
        private TimeSpan _interval = TimeSpan.Zero;
        private int _generation;
        private bool _enabled;

        public DispatcherTimer() { }

        public TimeSpan Interval
        {
            get { return _interval; }
            set
            {
                if (value < TimeSpan.Zero) throw new ArgumentOutOfRangeException("value");
                _interval = value;
                lock (_lock) if (_enabled) Arm();
            }
        }

        public bool IsEnabled { get { return _enabled; } }

        public event EventHandler Tick;

        public void Start()
        {
            lock (_lock)
            {
                _enabled = true;
                Arm();
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _enabled = false;
                _generation++;
                if (_timer != null) { _timer.Dispose(); _timer = null; }
            }
        }

        private void Arm()
        {
            int gen = ++_generation;
            if (_timer != null) _timer.Dispose();
            // at least 1 ms, as Silverlight ticks no faster than its frame rate
            long ms = Math.Max(1, (long)_interval.TotalMilliseconds);
            _timer = new Timer(_ => Fire(gen), null, ms, ms);
        }

        private int _pending;

        private void Fire(int gen)
        {
            // one tick waiting on the dispatcher at a time, as a real dispatcher timer does
            if (Interlocked.CompareExchange(ref _pending, 1, 0) != 0) return;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                Interlocked.Exchange(ref _pending, 0);
                lock (_lock) if (!_enabled || gen != _generation) return;
                EventHandler h = Tick;
                if (h != null) h(this, EventArgs.Empty);
            });
        }
    }
}
