using System;
using System.Collections.Generic;
using Syriren.Net;

namespace Syriren.Domain.Coree
{
    /// <summary>
    /// The signed-in account that the sign-in creates: LnedUser's account calls, plus the stages of the sign-in that
    /// the member list waits for (progress 20 when the login server accepts the session, 30 when the group's member
    /// list is complete, 100 when every member's user info has come) and the peer notices of ISned.
    /// </summary>
    public class AccountController : LnedUser, IPrivateAccountController
    {
        /// <summary>Members whose user info the sign-in still waits for; null until the member list is complete.</summary>
        private HashSet<uint> _pendingInfos;
        private readonly List<uint> _listed = new List<uint>();

        public AccountController()
        {
            OnPeerOnlineChged = (uin, online) => { };
            OnPeerInfoChged = (uin, flag) => { };
            OnSnServerStatus = status => { };
        }

        public event Action<SN_STATUS> OnSnServerStatus;
        public event Action<uint, bool> OnPeerOnlineChged;
        public event Action<uint, uint> OnPeerInfoChged;

        /// <summary>No class of the program offers the service's global applications yet.</summary>
        public IGlobalApp GloabalApps { get { return null; } }
        /// <summary>This machine's applications, which the hosting page starts.</summary>
        public ILocalApp LocalApps { get { return new LocalApp(); } }

        /// <summary>Asks the login server for the session's data; the progress follows as the data comes in.</summary>
        public override uint LoginAsync()
        {
            lock (_listed)
            {
                _pendingInfos = null;
                _listed.Clear();
            }
            uint ret;
            send(PacketType.PT_LINGIN_FINISH, new PayloadPacker(bw =>
            {
                PackParser.pack(bw, false);
            }), out ret);
            return ret;
        }

        protected override bool OnAsyncPacketReceived(PayloadHeader header, byte[] payloadBuffer, int offset)
        {
            if (header.type == PacketType.PT_PEER_ONLINE_CHGED)
            {
                uint uin = 0;
                bool online = false;
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out uin);
                    PackParser.parse(br, ref online);
                });
                AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(() => OnPeerOnlineChged(uin, online)));
                return true;
            }

            // The base hands the data to the user database first, so each stage is posted after the data it reports.
            bool value = base.OnAsyncPacketReceived(header, payloadBuffer, offset);
            uint status = 0;
            if (header.type == PacketType.PT_LOGIN_FINISH)
            {
                PackParser.parse(payloadBuffer, offset, header.dataLength, br => PackParser.parse(br, out status));
                if (status == (uint)LN_STATUS.VNC_LOGIN_SUCCESS)
                    InvokeOnLoginProgress(20, 0);
                else if (status == (uint)SN_STATUS.VNC_ONLINE_SUCCESS)
                    AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(() => OnSnServerStatus(SN_STATUS.VNC_ONLINE_SUCCESS)));
            }
            else if (header.type == PacketType.PT_UINS_IN_GROUP)
            {
                byte toEnd = 0;
                List<uint> uins = new List<uint>();
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    uint group, start, count, uin;
                    byte level;
                    PackParser.parse(br, out status);
                    PackParser.parse(br, out group);
                    PackParser.parse(br, out start);
                    PackParser.parse(br, out toEnd);
                    if (status != ErrorCode.SL_SUCCESS) return;
                    PackParser.parse(br, out count);
                    for (int i = 0; i < count; i++)
                    {
                        PackParser.parse(br, out uin);
                        PackParser.parse(br, out level);
                        uins.Add(uin);
                    }
                });
                bool complete = false;
                lock (_listed)
                {
                    _listed.AddRange(uins);
                    if (status == ErrorCode.SL_SUCCESS && toEnd == 1 && _pendingInfos == null)
                    {
                        _pendingInfos = new HashSet<uint>(_listed);
                        complete = true;
                    }
                }
                if (complete) InvokeOnLoginProgress(30, 0);
            }
            else if (header.type == PacketType.PT_USER_INFO)
            {
                uint uin = 0;
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out status);
                    if (status == ErrorCode.SL_SUCCESS) PackParser.parse(br, out uin);
                });
                bool done = false;
                lock (_listed)
                {
                    if (_pendingInfos != null && _pendingInfos.Remove(uin) && _pendingInfos.Count == 0) done = true;
                }
                if (done) InvokeOnLoginProgress(100, 0);
            }
            return value;
        }

        public uint GetAutoLoginSync(out bool auto) { throw new NotSupportedException(); }
        public uint SetAutoLoginSync(bool auto) { throw new NotSupportedException(); }
        public uint GetAnonymousGwDupInfoSync(out uint uin, out string id) { throw new NotSupportedException(); }
        public uint LogoutAnonymousGwDupSync() { throw new NotSupportedException(); }
        public uint TunnelAdvancedInfoSetSync(uint peerUin, ushort mss, short penalty, byte qos) { throw new NotSupportedException(); }
        public uint TunnelAdvacedInfoGetSync(uint peerUin, out ushort mss, out short penalty, out byte qos) { throw new NotSupportedException(); }
        public bool TunnelAdvacedInfoSync2PeerAsync(TunnelAdvacedInfoSync2PeerArgs arg) { throw new NotSupportedException(); }
    }
}
