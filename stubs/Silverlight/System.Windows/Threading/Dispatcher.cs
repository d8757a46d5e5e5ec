// Silverlight stand-in: System.Windows.Threading.Dispatcher and Deployment. Not Silverlight's code: one UI thread
// of its own with a queue of work, started on first use; nothing is drawn.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly Thread _thread;

        internal Dispatcher()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == _thread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (_queue)
            {
                _queue.Enqueue(a);
                Monitor.Pulse(_queue);
            }
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return BeginInvoke(() => d.DynamicInvoke(args));
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            while (true)
            {
                Action next;
                lock (_queue)
                {
                    while (_queue.Count == 0) Monitor.Wait(_queue);
                    next = _queue.Dequeue();
                }
                try { next(); }
                catch (Exception e) { Deployment.RaiseUnhandled(e); }
            }
        }
    }

    public class DispatcherOperation
    {
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _dispatcher.BeginInvoke(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_dispatcher.CheckAccess()) { d(state); return; }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _dispatcher.BeginInvoke(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }
    }
}
