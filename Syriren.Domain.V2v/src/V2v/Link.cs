using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Syriren.Domain.V2v2;
using Syriren.Domain.V2v.Tcp;

namespace Syriren.Domain.V2v
{
    /// <summary>One callback of the engine as the older API hands it out: Type 0x6001..0x6006, Data its content.</summary>
    public class CallbackData
    {
        public ushort Type;
        public object Data;

        public CallbackData(ushort type, object data) { Type = type; Data = data; }
    }

    /// <summary>
    /// The one V2v engine (013 Self) under the older static API (Self, Gateway, Tcp.Api): init connects and
    /// authenticates it once, every static call goes to it, and its events are queued as CallbackData for
    /// Tcp.Api.getCallback. The program may hand in its own engine (Engine) instead.
    /// </summary>
    internal static class Link
    {
        public const ushort CB_SOCKET_CLOSED = 0x6001, CB_PROGRESS = 0x6002, CB_RECV_FILE = 0x6003,
            CB_TRANSFER_ERROR = 0x6004, CB_SEND_COMPLETED = 0x6005, CB_PEER_GET_FILE = 0x6006;
        /// <summary>Connecting or authenticating gives up after this.</summary>
        private const int CONNECT_TIMEOUT = 15000;

        private static readonly object _sync = new object();
        private static readonly Queue<CallbackData> _callbacks = new Queue<CallbackData>();
        private static Syriren.Domain.V2v2.Self _engine;
        private static string _host;
        private static uint _fromIp;

        public static Syriren.Domain.V2v2.Self Engine
        {
            get { lock (_sync) return _engine; }
        }

        /// <summary>Connects and authenticates the engine unless it is ready; fromIp is the address the service saw.</summary>
        public static uint Connect(uint mySyrirenIp, string host, ushort port, ref uint fromIp)
        {
            lock (_sync)
            {
                if (_engine != null && _engine.Ready)
                {
                    fromIp = _fromIp;
                    return ERROR.None;
                }
                Syriren.Domain.V2v2.Self engine = new Syriren.Domain.V2v2.Self();
                SocketError result = SocketError.TimedOut;
                ManualResetEvent connected = new ManualResetEvent(false);
                engine.OnConnected += e => { result = e; connected.Set(); };
                try
                {
                    engine.ConnectAsync(host, port);
                }
                catch (ArgumentException) { return CONSTS.V2V_ERROR_INVALID_PARAMETER; }
                if (!connected.WaitOne(CONNECT_TIMEOUT) || result != SocketError.Success)
                {
                    engine.Close();
                    return CONSTS.V2V_ERROR_TCP_SERVER_DOWN;
                }
                // The older API talks to the service of this machine only: without an address of its own, the
                // loopback address stands for it, and the service takes the user it is bound to.
                if (mySyrirenIp == 0) mySyrirenIp = 0x7F000001;
                uint ret = engine.Auth(mySyrirenIp, "");
                if (ret != ERROR.None || !engine.Ready)
                {
                    engine.Close();
                    return ret != ERROR.None ? ret : CONSTS.V2V_ERROR_NO_PRIVILEGE;
                }
                Attach(engine, host);
                _fromIp = fromIp = mySyrirenIp;
                return ERROR.None;
            }
        }

        private static void Attach(Syriren.Domain.V2v2.Self engine, string host)
        {
            _engine = engine;
            _host = host;
            engine.OnClosed += e =>
            {
                lock (_sync) if (_engine == engine) _engine = null;
                Post(CB_SOCKET_CLOSED, host);
            };
            Events.Attach(engine);
        }

        /// <summary>The engine, or null when init has not connected it.</summary>
        public static T Get<T>() where T : class
        {
            return Engine as T;
        }

        public static void Post(ushort type, object data)
        {
            lock (_callbacks)
            {
                _callbacks.Enqueue(new CallbackData(type, data));
                Monitor.PulseAll(_callbacks);
            }
        }

        /// <summary>Waits up to timeout for a callback, then hands over all that are queued.</summary>
        public static Queue<CallbackData> Take(int timeout)
        {
            lock (_callbacks)
            {
                if (_callbacks.Count == 0) Monitor.Wait(_callbacks, timeout);
                Queue<CallbackData> taken = new Queue<CallbackData>(_callbacks);
                _callbacks.Clear();
                return taken;
            }
        }
    }
}
