using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Syriren.Net
{
    public interface IAsyncArgs
    {
        ushort Index { get; set; }
        uint Error { get; set; }
        byte[] AsyncBuffer { get; set; }
        int AsyncBufferOffset { get; set; }
        void OnCompleted(object sender);
    }

    /// <summary>An asynchronous request: Completed is raised on the UI thread when its reply has been stored.</summary>
    public class AsyncArgs : EventArgs, IAsyncArgs
    {
        public ushort Index { get; set; }
        public uint Error { get; set; }
        public byte[] AsyncBuffer { get; set; }
        public int AsyncBufferOffset { get; set; }

        public event Action<object, AsyncArgs> Completed;

        public virtual void OnCompleted(object sender)
        {
            Action<object, AsyncArgs> completed = Completed;
            if (completed != null) completed(sender, this);
        }
    }

    public interface IAsyncDispatcher
    {
        void Add(object owner, IAsyncArgs arg);
        void Add(object owner, ushort type, IAsyncArgs arg);
        IAsyncArgs Find(ushort index);
        List<IAsyncArgs> Remove(ushort index);
        IList<IAsyncArgs> Remove(ushort type, Predicate<IAsyncArgs> matcher);
        void CompleteAll(object owner);
    }

    /// <summary>
    /// The pending asynchronous requests of every engine. Add gives each request an Index (0x8000..0xFFFF, apart
    /// from the synchronous callers' indexes) that its reply carries back; requests added with a type are found by
    /// type and content instead.
    /// </summary>
    public class AsyncDispatcher : IAsyncDispatcher
    {
        public const uint ERROR_CLOSED = 0xFFFFFFFF;

        private sealed class Entry
        {
            public object Owner;
            public ushort Type;
            public IAsyncArgs Arg;
        }

        private static readonly AsyncDispatcher _instance = new AsyncDispatcher();
        private readonly List<Entry> _entries = new List<Entry>();
        private ushort _lastIndex;

        public static IAsyncDispatcher Instanse { get { return _instance; } }

        public static Dispatcher MainThreadDispatcher { get { return Deployment.Current.Dispatcher; } }

        public void Add(object owner, IAsyncArgs arg)
        {
            Add(owner, 0, arg);
        }

        public void Add(object owner, ushort type, IAsyncArgs arg)
        {
            lock (_entries)
            {
                do { _lastIndex = (ushort)(0x8000 | (_lastIndex + 1)); } while (_entries.Exists(e => e.Arg.Index == _lastIndex));
                arg.Index = _lastIndex;
                _entries.Add(new Entry { Owner = owner, Type = type, Arg = arg });
            }
        }

        public IAsyncArgs Find(ushort index)
        {
            lock (_entries)
            {
                Entry entry = _entries.Find(e => e.Arg.Index == index);
                return entry == null ? null : entry.Arg;
            }
        }

        public List<IAsyncArgs> Remove(ushort index)
        {
            return Take(e => e.Arg.Index == index);
        }

        public IList<IAsyncArgs> Remove(ushort type, Predicate<IAsyncArgs> matcher)
        {
            return Take(e => e.Type == type && matcher(e.Arg));
        }

        public void CompleteAll(object owner)
        {
            List<IAsyncArgs> args = Take(e => e.Owner == owner);
            if (args.Count == 0) return;
            foreach (IAsyncArgs arg in args) arg.Error = ERROR_CLOSED;
            MainThreadDispatcher.BeginInvoke(delegate()
            {
                foreach (IAsyncArgs arg in args) arg.OnCompleted(owner);
            });
        }

        private List<IAsyncArgs> Take(Predicate<Entry> match)
        {
            lock (_entries)
            {
                List<IAsyncArgs> taken = _entries.FindAll(match).ConvertAll(e => e.Arg);
                _entries.RemoveAll(match);
                return taken;
            }
        }
    }
}
