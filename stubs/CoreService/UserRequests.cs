// Stand-in for the local core-engine service, not the real service: the user-session requests (PacketType) that
// the real service relays to the login server, answered here from the accounts and groups of coreservice.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syriren;
using Syriren.Domain.Coree;
using Syriren.Net;
using SyrirenIp = Syriren.Net.IPAddress;

namespace CoreService
{
    public sealed partial class Connection
    {
        private const ushort PT_PEER_INFO = 39;   // LnedUser's own constant
        private const int MEMBERS_PAGE = 100;
        private const uint NOT_EXIST = (uint)LN_STATUS.VNS_LOGIN_USER_NOT_EXIST, FAULT = (uint)LN_STATUS.VNC_SYS_FAULT;

        private Dictionary<ushort, Handler> SessionRequests()
        {
            return new Dictionary<ushort, Handler>
            {
                [PacketType.PT_LIGIN] = Login,
                [PacketType.PT_LINGIN_FINISH] = LoginFinish,
                [PacketType.PT_LOGIN_OUT] = Logout,
                [PacketType.PT_USER_ONLINE] = Onlines,
                [PacketType.PT_QUERY_USER] = QueryUser,
                [PacketType.PT_QUERY_GINFO] = QueryGroupInfo,
                [PacketType.PT_QUERY_UINS_IN_GROUP] = QueryMembers,
                [PacketType.PT_GET_NAME] = GetNames,
                [PacketType.PT_ECHO] = (br, bw) => { PackParser.pack(bw, true); PackParser.pack(bw, false); return 0; },
                [PacketType.PT_CHG_USER_INFO] = ChangeUserInfo,
                [PT_PEER_INFO] = PeerInfo,
            };
        }

        private static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        /// <summary>The account of the current request's session.</summary>
        private Account Me { get { return Store.FindUin(_session.Uin); } }

        /// <summary>A notice of the current session: type outside the reply range, coreIndex = session.</summary>
        private void Push(ushort type, ushort uiIndex, PayloadPacker body)
        {
            Send(type, uiIndex, 0, _session.Index, PackParser.pack(body));
        }

        /// <summary>["SL-SDK"][str id][str pw][bool exclusive][str suffix] -> the new session index in coreIndex.</summary>
        private uint? Login(BinaryReader br, BinaryWriter bw)
        {
            string tag = null, id = null, password = null, suffix = null;
            bool exclusive = false;
            PackParser.parse(br, ref tag);
            PackParser.parse(br, ref id);
            PackParser.parse(br, ref password);
            PackParser.parse(br, ref exclusive);
            PackParser.parse(br, ref suffix);
            if (tag != "SL-SDK") return (uint)LN_STATUS.VNS_INVALID_VER;
            if (!string.IsNullOrEmpty(suffix)) return (uint)LN_STATUS.VNC_LOGIN_FAIL;   // no trial-group sign-up here
            Account account = Store.FindId(id);
            if (account == null) return NOT_EXIST;
            if (account.Password != password) return (uint)LN_STATUS.VNS_PASSWD_MISMATCH;
            if (account.StopTime != 0 && account.StopTime < Now) return (uint)LN_STATUS.VNS_USER_EXPIRED;

            if (exclusive)
                foreach (UserSession other in _server.Sessions.Where(s => s.Uin == account.Uin).ToList())
                    other.Connection.Kick(other, (uint)ON_QUIT_REASON.VNS_RELOGIN);
            UserSession session = _server.OpenSession(account, this);
            _sessions[session.Index] = session;
            _replyCoreIndex = session.Index;
            account.LastTime = Now;
            if (!Data.LocalAccounts.Contains(account.Id)) Data.LocalAccounts.Add(account.Id);
            Store.Save();
            _server.Event(100004, account.Id, SyrirenIp.toString(ClientIp));
            return 0;
        }

        /// <summary>Ends a session from elsewhere (an exclusive login of the same account) with PT_EVENT_NOTICE.</summary>
        internal void Kick(UserSession session, uint reason)
        {
            _sessions.Remove(session.Index);
            _server.CloseSession(session);
            Send(PacketType.PT_EVENT_NOTICE, 0, 0, session.Index, PackParser.pack(w => PackParser.pack(w, reason)));
        }

        /// <summary>Replies, then sends what the login server sends a new session: its status, the group, the
        /// members and their user info (the user's own first).</summary>
        private uint? LoginFinish(BinaryReader br, BinaryWriter bw)
        {
            if (_request.uiIndex != 0) Reply(0, new byte[0]);
            Account me = Me;
            Push(PacketType.PT_LOGIN_FINISH, 0, w => PackParser.pack(w, (uint)LN_STATUS.VNC_LOGIN_SUCCESS));
            PushGroupInfo(Store.FindGroup(me.Group));
            PushMembers(me.Group, 0);
            foreach (Account member in new[] { me }.Concat(Store.Members(me.Group).Where(m => m.Uin != me.Uin))) PushUserInfo(member);
            Push(PacketType.PT_LOGIN_FINISH, 0, w => PackParser.pack(w, (uint)SN_STATUS.VNC_ONLINE_SUCCESS));
            return null;
        }

        private uint? Logout(BinaryReader br, BinaryWriter bw)
        {
            _sessions.Remove(_session.Index);
            _server.CloseSession(_session);
            return null;
        }

        /// <summary>[u32 n] n x ([u32 uin][u32 count] count x session [u32 index][u8 status 1][u32 ip][u16 port 0][u32 0][u16 0]);
        /// asked asynchronously (uiIndex from 0x8000) it comes back as PT_URGENT with that uiIndex.</summary>
        private uint? Onlines(BinaryReader br, BinaryWriter bw)
        {
            List<Account> online = Store.Members(Me.Group).Where(_server.IsOnline).ToList();
            PayloadPacker list = w =>
            {
                PackParser.pack(w, (uint)online.Count);
                foreach (Account a in online)
                {
                    UserSession[] sessions = _server.Sessions.Where(x => x.Uin == a.Uin).ToArray();
                    PackParser.pack(w, a.Uin);
                    PackParser.pack(w, (uint)sessions.Length);
                    foreach (UserSession x in sessions)
                    {
                        PackParser.pack(w, x.Index); PackParser.pack(w, (byte)1); PackParser.pack(w, a.IpValue);
                        PackParser.pack(w, (ushort)0); PackParser.pack(w, 0u); PackParser.pack(w, (ushort)0);
                    }
                }
            };
            if (_request.uiIndex < 0x8000) { list(bw); return 0; }
            Push(PacketType.PT_URGENT, _request.uiIndex, list);
            return null;
        }

        /// <summary>[u8 type][u32 uin][str id][u32 ip] -> PT_USER_INFO. LnedUser completes a QueryType.Id request
        /// whose Uin equals the answer's and a QueryType.Uin request whose Id does, so the member is looked up by
        /// that field first, then by the one the type names.</summary>
        private uint? QueryUser(BinaryReader br, BinaryWriter bw)
        {
            byte type;
            uint uin, ip;
            string id = null;
            PackParser.parse(br, out type);
            PackParser.parse(br, out uin);
            PackParser.parse(br, ref id);
            PackParser.parse(br, out ip);
            Account found;
            switch ((UserInfo.QueryType)type)
            {
                case UserInfo.QueryType.Id: found = Store.FindUin(uin) ?? Store.FindId(id); break;
                case UserInfo.QueryType.Uin: found = Store.FindId(id) ?? Store.FindUin(uin); break;
                default: found = Store.FindIp(ip); break;
            }
            PushUserInfo(found != null && found.Group == Me.Group ? found : null);
            return null;
        }

        private uint? QueryGroupInfo(BinaryReader br, BinaryWriter bw)
        {
            string name = null;
            PackParser.parse(br, ref name);
            Group group = Store.FindGroup(Me.Group);
            PushGroupInfo(group != null && group.Name == name ? group : null);
            return null;
        }

        /// <summary>[u32 group][u32 start uin][u32 cookie] -> PT_UINS_IN_GROUP.</summary>
        private uint? QueryMembers(BinaryReader br, BinaryWriter bw)
        {
            uint group, start, cookie;
            PackParser.parse(br, out group);
            PackParser.parse(br, out start);
            PackParser.parse(br, out cookie);
            PushMembers(group, start);
            return null;
        }

        /// <summary>[u32 status][GroupInfo: u32 uin, str name, u32 privilege, u32 max, u32 current, i32 start,
        /// i32 stop, str admin email, str admin intro, str admin id].</summary>
        private void PushGroupInfo(Group group)
        {
            Push(PacketType.PT_GROUP_INFO, 0, w =>
            {
                PackParser.pack(w, group == null ? FAULT : 0u);
                if (group == null) return;
                Account admin = Store.FindId(group.AdminId);
                PackParser.pack(w, group.Uin);
                PackParser.pack(w, group.Name);
                PackParser.pack(w, group.Privilege);
                PackParser.pack(w, group.MaxUsers);
                PackParser.pack(w, (uint)Store.Members(group.Uin).Count);
                PackParser.pack(w, group.StartTime);
                PackParser.pack(w, group.StopTime);
                PackParser.pack(w, admin == null ? "" : admin.Email);
                PackParser.pack(w, admin == null ? "" : admin.Intro);
                PackParser.pack(w, group.AdminId);
            });
        }

        /// <summary>[u32 status][u32 group][u32 start][u8 toEnd][u32 n] n x ([u32 uin][u8 level]), members from
        /// the start uin on, a page at a time; only the session's own group.</summary>
        private void PushMembers(uint group, uint start)
        {
            bool known = group == Me.Group && Store.FindGroup(group) != null;
            List<Account> members = known ? Store.Members(group).Where(a => a.Uin >= start).ToList() : new List<Account>();
            Push(PacketType.PT_UINS_IN_GROUP, 0, w =>
            {
                PackParser.pack(w, known ? 0u : FAULT);
                PackParser.pack(w, group);
                PackParser.pack(w, start);
                PackParser.pack(w, (byte)(members.Count <= MEMBERS_PAGE ? 1 : 0));
                if (!known) return;
                List<Account> page = members.Take(MEMBERS_PAGE).ToList();
                PackParser.pack(w, (uint)page.Count);
                foreach (Account a in page) { PackParser.pack(w, a.Uin); PackParser.pack(w, a.Level); }
            });
        }

        /// <summary>[u32 status][u32 uin][u32 ip][str id][u32 privilege].</summary>
        private void PushUserInfo(Account account)
        {
            Push(PacketType.PT_USER_INFO, 0, w =>
            {
                PackParser.pack(w, account == null ? NOT_EXIST : 0u);
                if (account == null) return;
                PackParser.pack(w, account.Uin);
                PackParser.pack(w, account.IpValue);
                PackParser.pack(w, account.Id);
                PackParser.pack(w, account.Privilege);
            });
        }

        /// <summary>[u32 uin] -> the UserInfo layout (UserInfo.parser) of a member of the session's group.</summary>
        private uint? PeerInfo(BinaryReader br, BinaryWriter bw)
        {
            uint uin;
            PackParser.parse(br, out uin);
            Account a = Store.FindUin(uin);
            if (a == null || a.Group != Me.Group) return NOT_EXIST;
            PackParser.pack(bw, a.Uin);
            PackParser.pack(bw, a.IpValue);
            PackParser.pack(bw, a.Id);
            PackParser.pack(bw, a.Privilege);
            PackParser.pack(bw, (byte)0);               // type
            PackParser.pack(bw, a.Group);
            PackParser.pack(bw, a.Level);               // trust level
            PackParser.pack(bw, (byte)0);               // subsize
            PackParser.pack(bw, (byte)0);               // valid subsize
            PackParser.pack(bw, a.StartTime);
            PackParser.pack(bw, a.StopTime);
            PackParser.pack(bw, a.LastTime);
            PackParser.pack(bw, (byte)(_server.IsOnline(a) ? 1 : 0));
            PackParser.pack(bw, a.Email);
            PackParser.pack(bw, a.Intro);
            PackParser.pack(bw, a.Nick);
            return 0;
        }

        /// <summary>[u32 group] -> [u32 n] n x ([u32 uin][str alias]).</summary>
        private uint? GetNames(BinaryReader br, BinaryWriter bw)
        {
            uint group;
            PackParser.parse(br, out group);
            if (group != Me.Group) return FAULT;
            List<Account> members = Store.Members(group);
            PackParser.pack(bw, (uint)members.Count);
            foreach (Account a in members) { PackParser.pack(bw, a.Uin); PackParser.pack(bw, a.Alias); }
            return 0;
        }

        /// <summary>[u32 uin][u8 flag][u8 valid subsize][i32 start][i32 stop][str pw][str email][str intro][str nick]:
        /// a member changes itself, the group's creator anyone of the group; empty or 0 fields stay.</summary>
        private uint? ChangeUserInfo(BinaryReader br, BinaryWriter bw)
        {
            uint uin;
            byte flag, validSubsize;
            int start, stop;
            string password = null, email = null, intro = null, nick = null;
            PackParser.parse(br, out uin);
            PackParser.parse(br, out flag);
            PackParser.parse(br, out validSubsize);
            PackParser.parse(br, out start);
            PackParser.parse(br, out stop);
            PackParser.parse(br, ref password);
            PackParser.parse(br, ref email);
            PackParser.parse(br, ref intro);
            PackParser.parse(br, ref nick);
            Account me = Me, target = Store.FindUin(uin);
            if (target == null || target.Group != me.Group) return NOT_EXIST;
            if (target != me && (me.Privilege & UserHelper.Privilege.CREATOR) == 0) return ERROR_ACCESS_DENIED;
            if (start != 0) target.StartTime = start;
            if (stop != 0) target.StopTime = stop;
            if (!string.IsNullOrEmpty(password)) target.Password = password;
            if (!string.IsNullOrEmpty(email)) target.Email = email;
            if (!string.IsNullOrEmpty(intro)) target.Intro = intro;
            if (!string.IsNullOrEmpty(nick)) target.Nick = nick;
            Store.Save();
            return 0;
        }
    }
}
