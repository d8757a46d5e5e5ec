/*
 * Drives a TCP connection to a local service and exchanges typed payload packets over it.
 * ConnectAsync creates the payload socket once and starts connecting. _socket_OnConnected moves
 * the state to Connected, and AuthConnectionSync then sends the 0x1001 request and, if the reply
 * checks out, moves it to AuthPassed. The send overloads block until Process hands the matching
 * reply to the sync helper, while sendAsync registers its arguments with the dispatcher and
 * returns. Process sends replies typed 0x2000 up to but not including 0xB000 to waiting callers,
 * and passes every other type to OnCallbackProcess. When the socket closes, the state goes back to
 * Initial, pending async entries are completed, OnClosed is queued to the main thread, and Clear
 * drops the socket.
 */
using System;
using System.Collections.Generic;
using Syriren.Net;
using Syriren.Log;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Syriren.Domain.V2v2
{
    public class Engine : IPayloadSocketCallback
    {
        #region STATE
        /// <summary>
        /// Keeps the connection state in a volatile int so reads from socket and caller threads see
        /// the latest value. The levels rise in number, so checks such as "&lt; Connected" depend
        /// on their order.
        /// </summary>
        internal sealed class STATE
        {
            /// <summary>
            /// The gaps between the levels leave room for new states. Closing (100) is above
            /// AuthPassed (30), so a check for "below AuthPassed" treats Closing as not below it.
            /// </summary>
            public static readonly int Initial = 0;
            public static readonly int Connecting = 10;
            public static readonly int Connected = 20;
            public static readonly int AuthPassed = 30;
            public static readonly int Closing = 100;

            /// <summary>
            /// Set(int) writes this field without a compare, while Set(int, int) uses
            /// CompareExchange so that only one thread wins a given transition.
            /// </summary>
            private volatile Int32 _current;

            public STATE() { _current = Initial; }
            public int Current { get { return _current; } }
            public void Set(int current) { _current = current; }
            /// <summary>
            /// Returns true only when this call changed the state from previous to current.
            /// </summary>
            public bool Set(int current, int previous) { return Interlocked.CompareExchange(ref _current, current, previous) == previous; }
        }
        #endregion

        #region members
        /// <summary>
        /// Every outgoing packet carries this value through Message.pack. It stays 0 until Process
        /// receives a 0x2000 reply and copies that header's sessIndex here, so the auth request
        /// itself goes out with 0.
        /// </summary>
        private ushort _sessIndex = 0;

        /// <summary>
        /// if set peer statu to default byself
        /// </summary>
        private bool _isSelfControl = false;

        /// <summary>
        /// Clear sets this back to Initial, so the engine reads as not ready after the socket has
        /// closed.
        /// </summary>
        private volatile STATE _state;

        /// <summary>
        /// Host and port are recorded only after the connect has been issued; Clear sets the host
        /// back to null.
        /// </summary>
        private string _destHost;                 // dest ip
        private ushort _destPort;                 // dest port

        /// <summary>
        /// _socketSyncHelper wraps this same socket. It gives each blocking send an index and later
        /// matches the reply packet to it.
        /// </summary>
        private ISocketAsync _socket;
        private ISocketSyncHelper _socketSyncHelper;

        /// <summary>
        /// Holds the AsyncArgs entries added by sendAsync; on socket close, CompleteAll(this)
        /// completes any that are still pending.
        /// </summary>
        protected IAsyncDispatcher _asyncDispatcher;
        #endregion

        #region events

        /// <summary>
        /// The constructor sets this to an empty delegate, so it can be invoked without a null
        /// check.
        /// </summary>
        Action<SocketError> _onClosed;
        /// <summary>
        /// The Synchronized attribute makes add and remove lock on this instance, so subscribing
        /// from several threads does not lose handlers.
        /// </summary>
        public event Action<SocketError> OnClosed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onClosed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onClosed -= value; }
        }

        /// <summary>
        /// This also starts as an empty delegate and is invoked on the main-thread dispatcher after
        /// the connect result.
        /// </summary>
        Action<SocketError> _onConnected;
        public event Action<SocketError> OnConnected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onConnected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onConnected -= value; }
        }
        #endregion

        #region constructor & destructor
        /// <summary>
        /// Port 0 here is only a placeholder; ConnectAsync always sets host and port before they
        /// are used.
        /// </summary>
        public Engine()
        {
            _destHost = "127.0.0.1";
            _destPort = 0;
            _state = new STATE();
            _socket = null;
            _socketSyncHelper = null;
            _asyncDispatcher = AsyncDispatcher.Instanse;
            _sessIndex = 0;
            _isSelfControl = false;

            _onConnected = delegate(SocketError e) { };
            _onClosed = delegate(SocketError e) { };
        }

        /// <summary>
        /// Runs as the last step of _socket_OnClosed. It unsubscribes from and drops the socket, so
        /// the next ConnectAsync builds a new socket and subscribes both handlers again. It also
        /// sets the dispatcher to null, so sends after a close have no dispatcher.
        /// </summary>
        protected virtual void Clear()
        {
            _destHost = null;
            _state.Set(STATE.Initial);
            _socket.OnClosed -= _socket_OnClosed;
            _socket = null;
            _socketSyncHelper = null;
            _asyncDispatcher = null;
        }
        #endregion

        #region PUBLIC API
        /// <summary>
        /// Close only asks the socket to close; the state reset and cleanup happen later in
        /// _socket_OnClosed. If no socket exists yet, nothing happens.
        /// </summary>
        public void Close()
        {
            if (null != _socket)
                _socket.Close();
        }

        public uint SDK_VERSION
        {
            get { return 0x400001; }
        }

        public bool IsSelfControl
        {
            get { return _isSelfControl; }
        }

        /// <summary>
        /// Ready is true only at AuthPassed; being connected alone is not enough.
        /// </summary>
        public bool Ready
        {
            get { return _state.Current == STATE.AuthPassed; }
        }

        /// <summary>
        /// A previous of -1 forces the new state and always returns true. Any other value is a
        /// compare-and-swap that returns false if the current state is not that value.
        /// </summary>
        private bool SetState(int current, int previous)
        {
            if (previous == -1)
            { _state.Set(current); return true; }
            else
                return _state.Set(current, previous);
        }
        #endregion

        #region Connection Operations
        public void ConnectAsync(string destHost, ushort destPort)
        {
            if (null == destHost || 0 == destHost.Length)
                destHost = "127.0.0.1";
            else if (destHost.Length < 6)
                throw new ArgumentOutOfRangeException("destHost", "at least 6 letters");

            if (0 == destPort)
                destPort = CONSTS.V2V_TCP_INT_PORT;
            else if (destPort < 4502 || destPort > 4532)
                throw new ArgumentOutOfRangeException("destPort", "must belong to [4502, 4532]");

            Debug.Assert(_state.Current < STATE.Connected);
            // The compare-and-swap from Initial to Connecting means a second call while a connect
            // is in progress, or after one has succeeded, throws instead of starting another
            // connect.
            if (false == SetState(STATE.Connecting, STATE.Initial))
                throw new InvalidOperationException("Closed the connection first");

            // The socket is built only once per engine and reused on later connects.
            if (null == _socket)
            {
                // The socket is given the fixed header length, so it reads a header first and then
                // asks GetDataLen how much body follows.
                _socket = new PayloadTcpSocketAsnyc(this, PayloadHeader.LENGTH);
                _socketSyncHelper = new SocketSyncHelper(_socket);

                _socket.OnConnected += _socket_OnConnected;
                _socket.OnClosed += _socket_OnClosed;
            }

            // The connect outcome arrives later through _socket_OnConnected, not through this
            // return value.
            bool bret = _socket.ConnectAsync(destHost, destPort);
            Debug.Assert(bret);

            _destHost = destHost;
            _destPort = destPort;
        }

        /// <summary>
        /// The state is reset before anything else, so Ready is already false when pending entries
        /// are completed. OnClosed goes through BeginInvoke, so its handlers run on the main thread
        /// and may run after Clear has dropped the socket.
        /// </summary>
        private void _socket_OnClosed(SocketError e)
        {
            SetState(STATE.Initial, -1);
            _asyncDispatcher.CompleteAll(this);

            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate { _onClosed(e); }));

            Clear();
        }

        /// <summary>
        /// Success moves the state to Connected; a failure goes back to Initial, which the
        /// compare-and-swap in ConnectAsync needs before it allows another attempt.
        /// </summary>
        private void _socket_OnConnected(SocketError e)
        {
            if (SocketError.Success == e)
                SetState(STATE.Connected, -1);
            else
                SetState(STATE.Initial, -1);

            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate { _onConnected(e); }));
            // The handler unsubscribes itself, so a socket delivers only one connect result to
            // this engine.
            _socket.OnConnected -= _socket_OnConnected;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Needs a state of at least Connected. With mySyrirenIp at 0 any success (ret 0) gives
        /// AuthPassed. Otherwise it needs a loopback reply or our IP in the returned list.
        /// </summary>
        protected uint AuthConnectionSync(bool Special, string mySyrirenId, uint mySyrirenIp)
        {
            // The call must come after OnConnected reports success; while the state is Initial or
            // Connecting it throws.
            if (_state.Current < STATE.Connected)
                throw new InvalidOperationException("Connection must be established before authing try!");

            uint ret;

            byte[] outbuffer;


            {
                Debug.Assert(!(mySyrirenIp == 0));

                // The request carries the Special flag and then the id. Because its type is 0x1001
                // and not above it, the auth guard in send lets it through before authentication.
                // ret receives the peer's status and outbuffer the reply payload.
                send(0x1001, delegate(System.IO.BinaryWriter bw)
                {
                    PackParser.pack(bw, Special);
                    PackParser.pack(bw, mySyrirenId);
                }, out ret, out outbuffer);

                if (ret == 0)
                {
                    if (mySyrirenIp != 0)
                    {  //加入高速通道，SDK 与 VXService是1对1的关系，为了对方高速通道连同SDK请求，需要对端在2s内连接local本机回来
                        uint destIpRecv;
                        List<UInt32> selfIpListRecv = null;
                        // The reply payload holds the destination IP the peer saw and a list of
                        // its own IPs.
                        Message.parse(outbuffer, out destIpRecv, out selfIpListRecv);
                        //loop back is enough
                        if (destIpRecv == 0x7F000001) //127.0.0.1
                            _isSelfControl = true;
                        else if (mySyrirenIp != 0 && selfIpListRecv != null && selfIpListRecv.IndexOf(mySyrirenIp) != -1)
                            _isSelfControl = true;
                        // If neither check matches, the state stays Connected even though ret is
                        // 0. Callers must check Ready as well as the return value. Example:
                        // mySyrirenIp 0x0A000005 with a returned list holding 0x0A000005 gives
                        // AuthPassed.
                        if (_isSelfControl)
                            SetState(STATE.AuthPassed, -1);
                    }
                    else
                    {
                        SetState(STATE.AuthPassed, -1);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// The guard throws only when all three conditions hold: the type is above 0x1001,
        /// _isSelfControl is true, and the state is below AuthPassed. A type 0x1002 packet sent
        /// before auth with _isSelfControl false is not blocked.
        /// </summary>
        protected void sendAsync(ushort payloadType, AsyncArgs e, PayloadPacker packer)
        {
            if (payloadType > 0x1001
                && _isSelfControl
                && _state.Current < STATE.AuthPassed)
                throw new InvalidOperationException("Connection must be authed!");

            LogHelper.Log(string.Format("V2V: {0:X} send sync packet type 0x{1:X}", GetHashCode(), payloadType), LogType.DLL);

            // The entry is registered before the send is queued, so it is already in the
            // dispatcher when the reply or a close arrives. The pack delegate runs later and reads
            // e.Index and _sessIndex at that moment.
            if (null != e) _asyncDispatcher.Add(this, e);

            _socket.SendAsync(delegate
            {
                return Message.pack(payloadType, e.Index, _sessIndex, packer);
            });
        }

        /// <summary>
        /// The helper passes in the index it will match the reply against. The call then waits
        /// until Process hands it a packet with that index through setReply.
        /// </summary>
        protected void send(ushort payloadType, PayloadPacker packer, out uint ret)
        {
            if (payloadType > 0x1001
                && _isSelfControl
                && _state.Current < STATE.AuthPassed)
                throw new InvalidOperationException("Connection must be authed!");

            LogHelper.Log(string.Format("V2V: {0:X} send sync packet type 0x{1:X}", GetHashCode(), payloadType), LogType.DLL);

            _socketSyncHelper.Send(delegate(ushort sIndex)
            {
                return Message.pack(payloadType, sIndex, _sessIndex, packer);
            }, out ret);
        }

        /// <summary>
        /// This overload also returns the reply payload; AuthConnectionSync uses it to read the IP
        /// fields.
        /// </summary>
        protected void send(ushort payloadType, PayloadPacker packer, out uint ret, out byte[] outpayload)
        {
            if (payloadType > 0x1001
                && _isSelfControl
                && _state.Current < STATE.AuthPassed)
                throw new InvalidOperationException("Connection must be authed!");

            LogHelper.Log(string.Format("V2V: {0:X} send sync packet type 0x{1:X}", GetHashCode(), payloadType), LogType.DLL);

            _socketSyncHelper.Send(delegate(ushort sIndex)
            {
                return Message.pack(payloadType, sIndex, _sessIndex, packer);
            }, out ret, out outpayload);
        }

        /// <summary>
        /// This is the hook for packet types outside 0x2000 up to but not including 0xB000. The
        /// offset given points just past the header. Process ignores the bool result.
        /// </summary>
        protected virtual bool OnCallbackProcess(PayloadHeader header, byte[] payloadBuffer, int offset)
        {
            return true;
        }
        #endregion
        #region IPayloadSocketCallback members
        /// <summary>
        /// The socket calls this with a raw header. A negative length gives 0 and any type below
        /// 0x2000 gives -1. Otherwise the header's length is returned; for example, type 0x2005
        /// with length 120 gives 120.
        /// </summary>
        public int GetDataLen(byte[] header, int offset)
        {
            PayloadHeader packetHeader;
            Message.parse(header, offset, out packetHeader);
            if (packetHeader.dataLength < 0)
                return 0;

            if (packetHeader.type < 0x2000)
                return -1;

            return packetHeader.dataLength;
        }
        public void Process(byte[] packet, int offset)
        {
            PayloadHeader packetHeader;
            Message.parse(packet, offset, out packetHeader);
            if (packetHeader.dataLength < 0)
                return;

            if (packetHeader.type >= 0x2000
                && packetHeader.type < 0xB000)
            { //同步接口响应
                // Each 0x2000 reply replaces _sessIndex, and every packet packed after that point
                // uses the new value.
                if (packetHeader.type == 0x2000) //响应鉴权保存sessIndex
                {
                    _sessIndex = packetHeader.sessIndex;
                }
                // A uiIndex of 0 marks a reply that has no waiting caller, so it is only logged.
                if (packetHeader.uiIndex == 0)
                {
                    LogHelper.Log(string.Format("V2V: {0:X} recv sync type 0x{1:X}, no need to wakeup caller",
                        GetHashCode(), packetHeader.type), LogType.DLL);
                    //说明这个sender主要使用的是回应。
                }
                else
                {
                    // These four reply types are passed to setNPacketsReply instead of setReply.
                    // Both calls get the offset just past the header, and a false result is only
                    // logged as a warning.
                    if (packetHeader.type == 0x201C
                        || packetHeader.type == 0x203B
                        || packetHeader.type == 0x2041
                        || packetHeader.type == 0x2007)//返回列表
                    {
                        if (!_socketSyncHelper.setNPacketsReply(packetHeader, packet, offset + PayloadHeader.LENGTH))
                            LogHelper.Log(string.Format("V2V: {0:X} recv sync type 0x{1:X}, wakeup caller failed", GetHashCode(), packetHeader.type), LogType.WARN);
                        else
                            LogHelper.Log(string.Format("V2V: {0:X} recv sync type 0x{1:X}, wakeup caller Success", GetHashCode(), packetHeader.type), LogType.INFO);
                    }
                    else
                    {
                        if (!_socketSyncHelper.setReply(packetHeader, packet, offset + PayloadHeader.LENGTH))
                            LogHelper.Log(string.Format("V2V: {0:X} recv sync type 0x{1:X}, wakeup caller failed", GetHashCode(), packetHeader.type), LogType.WARN);
                        else
                            LogHelper.Log(string.Format("V2V: {0:X} recv sync type 0x{1:X}, wakeup caller Success", GetHashCode(), packetHeader.type), LogType.INFO);
                    }
                }
            }
            else
            { //异步接口响应
                LogHelper.Log(string.Format("V2V: {0:X} recv async type 0x{1:X}",
                    GetHashCode(), packetHeader.type), LogType.DLL);

                // Every type below 0x2000 or at 0xB000 and above ends up here, with the offset
                // moved past the header.
                OnCallbackProcess(packetHeader, packet, offset + PayloadHeader.LENGTH);
            }
        }
        #endregion
    }
}
