using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Syriren.Net
{
    public interface ISocketSyncHelper
    {
        void Send(Func<ushort, byte[]> packer, out uint ret);
        void Send(Func<ushort, byte[]> packer, out uint ret, out byte[] payload);
        void Send(Func<ushort, byte[]> packer, out uint ret, out uint sessionIndex);
        bool setReply(ISyncHeader header, byte[] packet, int bodyOffset);
        bool setNPacketsReply(ISyncHeader header, byte[] packet, int bodyOffset);
    }

    /// <summary>
    /// Sends a request stamped with a fresh uiIndex (1..0x7FFF, apart from the async dispatcher's indexes) and
    /// blocks the caller until the reply with that uiIndex arrives, the connection closes, or the time-out passes;
    /// the last two give ret 0xFFFFFFFF. A list reply may come as several packets: each but the last carries the
    /// count of packets still to come in sdkIndex, and the bodies are joined.
    /// </summary>
    public class SocketSyncHelper : ISocketSyncHelper
    {
        public const uint FAILED = 0xFFFFFFFF;
        public static int TimeoutMilliseconds = 30000;

        private sealed class Waiter
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public uint Ret = FAILED, SessionIndex;
            public MemoryStream Payload = new MemoryStream();
        }

        private readonly Dictionary<ushort, Waiter> _waiters = new Dictionary<ushort, Waiter>();
        private readonly ISocketAsync _socket;
        private ushort _lastIndex;

        public SocketSyncHelper(ISocketAsync socket)
        {
            _socket = socket;
            socket.OnClosed += e =>
            {
                lock (_waiters)
                {
                    foreach (Waiter waiter in _waiters.Values) waiter.Done.Set();
                    _waiters.Clear();
                }
            };
        }

        public void Send(Func<ushort, byte[]> packer, out uint ret)
        {
            byte[] payload;
            Send(packer, out ret, out payload);
        }

        public void Send(Func<ushort, byte[]> packer, out uint ret, out byte[] payload)
        {
            Waiter waiter = Wait(packer);
            ret = waiter.Ret;
            payload = waiter.Payload.ToArray();
        }

        public void Send(Func<ushort, byte[]> packer, out uint ret, out uint sessionIndex)
        {
            Waiter waiter = Wait(packer);
            ret = waiter.Ret;
            sessionIndex = waiter.SessionIndex;
        }

        private Waiter Wait(Func<ushort, byte[]> packer)
        {
            Waiter waiter = new Waiter();
            ushort index;
            lock (_waiters)
            {
                do { _lastIndex = (ushort)(_lastIndex % 0x7FFF + 1); } while (_waiters.ContainsKey(_lastIndex));
                index = _lastIndex;
                _waiters[index] = waiter;
            }
            if (!_socket.SendAsync(() => packer(index)) || !waiter.Done.WaitOne(TimeoutMilliseconds))
            {
                lock (_waiters) _waiters.Remove(index);
                waiter.Ret = FAILED;
            }
            return waiter;
        }

        public bool setReply(ISyncHeader header, byte[] packet, int bodyOffset)
        {
            return Reply(header, packet, bodyOffset, true);
        }

        public bool setNPacketsReply(ISyncHeader header, byte[] packet, int bodyOffset)
        {
            PayloadHeader payloadHeader = header as PayloadHeader;
            return Reply(header, packet, bodyOffset, payloadHeader == null || payloadHeader.sdkIndex == 0);
        }

        private bool Reply(ISyncHeader header, byte[] packet, int bodyOffset, bool last)
        {
            Waiter waiter;
            ushort index = (ushort)header.getUiIndex();
            lock (_waiters)
            {
                if (!_waiters.TryGetValue(index, out waiter)) return false;
                if (last) _waiters.Remove(index);
            }
            waiter.Payload.Write(packet, bodyOffset, header.getDataLength());
            if (last)
            {
                waiter.Ret = header.getRetValue();
                PayloadHeader payloadHeader = header as PayloadHeader;
                waiter.SessionIndex = payloadHeader != null && payloadHeader.coreIndex != 0 ? payloadHeader.coreIndex : header.getSessIndex();
                waiter.Done.Set();
            }
            return true;
        }
    }
}
