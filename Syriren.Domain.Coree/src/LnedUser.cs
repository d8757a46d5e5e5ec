/*
 * Represents one user session over a core engine connection: it authenticates with a blocking
 * packet, then sends requests either synchronously (waiting for a return code and optional
 * payload) or asynchronously, and decodes packets the server pushes. BindCoreEngine must succeed
 * before AuthSync, and every send overload refuses to run unless the state reads Authed.
 * Asynchronous requests park their IAsyncArgs in the dispatcher, keyed by payload type or by the
 * args' index. The receive handler removes the matching args, stores results, and posts
 * completions and events to the main-thread dispatcher. A closed connection resets state,
 * completes pending args and clears references.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using Syriren.Log;
using Syriren.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace Syriren.Domain.Coree
{
    /// <summary>
    /// Implements the user, extended, and table-database interfaces. Features the server side does
    /// not back here throw NotSupportedException instead of sending anything.
    /// </summary>
    public class LnedUser : IBasic, ILned, IExtLned, IBdb
    {
        /// <summary>
        /// Holds the authentication phase as a plain int so that it can be changed atomically with
        /// Interlocked, which only takes int and other primitive refs, not enum fields.
        /// </summary>
        internal sealed class STATE
        {
            // State is definited as uint32. _Cannot_ be enum!
            public static readonly int Initial   = 0;
            /// <summary>
            /// The gaps between values carry no logic here; only equality with these constants is
            /// ever tested.
            /// </summary>
            public static readonly int Authing   = 40;
            public static readonly int Authed    = 50;

            /// <summary>
            /// Volatile so that the Authed check in every send overload sees a value written by
            /// another thread, such as the connection-closed handler, without taking a lock.
            /// </summary>
            private volatile int _current;

            public STATE()
            {
                _current = Initial;
            }

            public int Current
            {
                get { return _current; }
            }
            /// <summary>
            /// Unconditional write, used when the caller does not care what the previous phase was.
            /// </summary>
            public void Set(int current)
            {
                _current = current;
            }

            /// <summary>
            /// Moves to current only if the value is still previous; the result is true only
            /// when this call found previous and made the move.
            /// </summary>
            public bool Set(int current, int previous)
            {
                // CompareExchange returns the value found before the swap, so equality with
                // previous means this call made the move. For example, with two concurrent logins
                // both asking Initial to Authing, only the first sees 0 returned and wins.
                return Interlocked.CompareExchange(ref _current,
                    current, previous) == previous;
            }
        }

        /// <summary>
        /// Payload type for the single-peer info query, sent by GetPeerInfoSync.
        /// </summary>
        private const ushort PT_PEER_INFO = 39;

        /// <summary>
        /// Replaced with null by Clear, so any access after the connection closes fails.
        /// </summary>
        private volatile STATE _state;
        private IAsyncDispatcher _asyncDispatcher;
        private CoreEngine _coreEngine;
        private Session _session;
        protected IUserDatabase _userDatabase;

        /// <summary>
        /// Leaves the user unbound: no engine and no database until BindCoreEngine and BindDatabase
        /// are called. The session object exists from the start so that BindCoreEngine can attach
        /// its packet callback to it.
        /// </summary>
        public LnedUser()
        {
            _state = new STATE();
            _coreEngine = null;
            _session = new Session();
            _asyncDispatcher = AsyncDispatcher.Instanse;

            _userDatabase = null;

            // Each event starts with an empty handler, so raising it never needs a subscriber to
            // exist.
            OnLoginProgress = (id, progress, retCode) => { };
            OnQuit = reason => { };
            OnGroupAliases = reason => { };
            OnLnServerStatus = status => { };
        }

        /// <summary>
        /// Detaches from the engine's close event before dropping the reference. Without this, the
        /// engine would keep this object alive and call it again. The method assumes an engine is
        /// bound, since it dereferences _coreEngine first.
        /// </summary>
        public virtual void Clear()
        {
            _coreEngine.OnClosed -= new Action<SocketError>(
                _coreEngine_OnConnectionClosed);
            _coreEngine = null;

            _state = null;
            _session = null;
            _asyncDispatcher = null;

            _userDatabase = null;
        }

        /// <summary>
        /// Passing -1 as previous means set unconditionally and always report success. Any other
        /// value makes this a compare-and-set that fails when another thread already moved the
        /// state.
        /// </summary>
        protected bool SetState(int current, int previous)
        {
            if (previous == -1)
            {
                _state.Set(current);
                return true;
            }
            return _state.Set(current, previous);
        }

        /// <summary>
        /// Reads the id stored by AuthSync through Session.SetSession.
        /// </summary>
        public string UserId
        {
            get
            {
                return _session.Id;
            }
        }

        protected bool IsLocalAccess
        {
            get
            {
                return _coreEngine.IsLocalAccess;
            }
        }

        // Core Engine Call
        private void sendAuth(string id, PayloadPacker packer,
            out uint ret, out uint sessIndex)
        {
            // Defaults are written first so that both out values are assigned even on the path
            // where the engine is missing.
            ret = UInt32.MaxValue;
            sessIndex = 0;
            if (_coreEngine == null)
                throw new InvalidOperationException(
                    "User must be binded to a valid Core Engine!");

            LogHelper.Log(string.Format(
                "USER: Send auth packet for {0}.", id),
                LogType.USER);
            // Sends with the session's current index, then receives the index the server assigns;
            // AuthSync stores the returned index on success.
            _coreEngine.sendAuth(PacketType.PT_LIGIN, _session.Index,
                packer, out ret, out sessIndex);
        }

        /// <summary>
        /// Fire-and-wait send with no result. It throws InvalidOperationException before
        /// authentication, so every caller below is usable only after AuthSync returned 0.
        /// </summary>
        protected void send(ushort payloadType, PayloadPacker packer)
        {
            if (_coreEngine == null || _state.Current != STATE.Authed)
                throw new InvalidOperationException("User must be authed!");

            LogHelper.Log(string.Format(
                "USER: {0} send sync packet type 0x{1:X}",
                UserId, payloadType),
                LogType.USER);
            _coreEngine.send(payloadType, _session.Index, packer);
        }

        /// <summary>
        /// Same guard as the overload above, but also passes back the server's return code, where 0
        /// means success for callers such as LoginAsync and ChgInfoAsync.
        /// </summary>
        protected void send(ushort payloadType, PayloadPacker packer, out uint ret)
        {
            ret = UInt32.MaxValue;
            if (_coreEngine == null || _state.Current != STATE.Authed)
                throw new InvalidOperationException("User must be authed!");

            LogHelper.Log(string.Format(
                "USER: {0} send sync packet type 0x{1:X}",
                UserId, payloadType),
                LogType.USER);
            _coreEngine.send(payloadType, _session.Index, packer, out ret);
        }

        /// <summary>
        /// Returns both the return code and the raw reply payload. Callers parse the payload only
        /// when the code is success, since it stays null otherwise.
        /// </summary>
        protected void send(ushort payloadType, PayloadPacker packer, 
            out uint ret, out byte[] payload)
        {
            ret = UInt32.MaxValue;
            payload = null;
            if (_coreEngine == null || _state.Current != STATE.Authed)
                throw new InvalidOperationException("User must be authed!");

            LogHelper.Log(string.Format(
                "USER: {0} send sync packet type 0x{1:X}",
                UserId, payloadType),
                LogType.USER);
            _coreEngine.send(payloadType, _session.Index, 
                packer, out ret, out payload);
        }

        /// <summary>
        /// Registers the args under the payload type and sends async index 0. The reply is
        /// therefore found later by type plus a matcher predicate, as in CompleteAsyncOp(type,
        /// matcher, saveResult). It is used by the user, group info and group member queries.
        /// </summary>
        protected bool sendAsync_(ushort payloadType, 
            IAsyncArgs e, PayloadPacker packer)
        {
            if (_coreEngine == null || _state.Current != STATE.Authed)
                throw new InvalidOperationException("User must be authed!");

            LogHelper.Log(string.Format(
                    "USER: {0} send async packet type 0x{1:X}",
                    UserId, payloadType),
                    LogType.USER);
            if (e != null)
                _asyncDispatcher.Add(this, payloadType, e);
            return _coreEngine.sendAsync(payloadType, _session.Index, 0, packer);
        }

        /// <summary>
        /// Registers the args by their own index and sends that index in the header. The server
        /// echoes it back, and the PT_URGENT branch completes the request by index. Without args,
        /// index 0 is sent and nothing is registered.
        /// </summary>
        protected bool sendAsync(ushort payloadType,
            IAsyncArgs e, PayloadPacker packer)
        {
            if (_coreEngine == null || _state.Current != STATE.Authed)
                throw new InvalidOperationException("User must be authed!");

            LogHelper.Log(string.Format(
                    "USER: {0} send async packet type 0x{1:X}",
                    UserId, payloadType),
                    LogType.USER);
            if (e != null)
                _asyncDispatcher.Add(this, e);
            return _coreEngine.sendAsync(payloadType,
                _session.Index, e != null ? e.Index : (ushort)0, packer);
        }

        /// <summary>
        /// Completes every pending args of this type that the matcher accepts. saveResult runs on
        /// the calling receive thread before OnCompleted is posted, so results are already stored
        /// when completion handlers run on the main thread. An empty match posts nothing.
        /// </summary>
        protected void CompleteAsyncOp(ushort type,
            Predicate<IAsyncArgs> matcher, Action<IAsyncArgs> saveResult)
        {
            IList<IAsyncArgs> args = _asyncDispatcher.Remove(type, matcher);
            if (args.Count == 0)
                return;

            if (saveResult != null)
                foreach (IAsyncArgs arg in args)
                    saveResult.Invoke(arg);

            // The list is captured by the posted delegate, so the same args objects reach
            // OnCompleted even though they were already removed from the dispatcher.
            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate()
                {
                    foreach (IAsyncArgs arg in args)
                        arg.OnCompleted(this);
                }));
        }

        /// <summary>
        /// Index-keyed counterpart of the method above, used for requests sent through sendAsync.
        /// The header's async index identifies the args, so no matcher is needed.
        /// </summary>
        protected void CompleteAsyncOp(ushort uiAsyncIndex, Action<IAsyncArgs> saveResult)
        {
            IList<IAsyncArgs> args = _asyncDispatcher.Remove(uiAsyncIndex);
            if (args.Count == 0)
                return;

            if (saveResult != null)
                foreach (IAsyncArgs arg in args)
                    saveResult.Invoke(arg);

            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate()
            {
                foreach (IAsyncArgs arg in args)
                    arg.OnCompleted(this);
            }));
        }

        /// <summary>
        /// Returns false for null or for an engine that is not a CoreEngine, and throws when the
        /// engine is not ready, leaving nothing bound. The session callback is set before the close
        /// subscription, so packets routed through the session reach OnAsyncPacketReceived once
        /// bound.
        /// </summary>
        public bool BindCoreEngine(ICoreEngine connection)
        {
            if (connection == null)
                return false;

            _coreEngine = connection as CoreEngine;
            if (_coreEngine == null)
                return false;

            if (!_coreEngine.Ready)
            {
                _coreEngine = null;
                throw new InvalidOperationException("Please make _connection");
            }
            _session.SetCallback(OnAsyncPacketReceived);

            _coreEngine.OnClosed += new Action<SocketError>(
                _coreEngine_OnConnectionClosed);
            return true;
        }

        /// <summary>
        /// Order matters here. The state is forced to Initial, then pending args are completed
        /// while _asyncDispatcher still exists, and only then does Clear null the dispatcher and
        /// the other fields.
        /// </summary>
        void _coreEngine_OnConnectionClosed(SocketError ret)
        {
            SetState(STATE.Initial, -1);
            _asyncDispatcher.CompleteAll(this);

            Clear();
        }
        
        /// <summary>
        /// Public login with an empty suffix field.
        /// </summary>
        public virtual uint AuthSync(string id, string passwd, bool exclusive)
        {
            return AuthSync(id, passwd, exclusive, "");
        }


        /// <summary>
        /// The password is checked before the state changes. The compare-and-set from Initial to
        /// Authing rejects a second login while one is running or after success. Any nonzero return
        /// moves the state back to Initial so that login can be retried.
        /// </summary>
        protected uint AuthSync(string id, string passwd, bool exclusive, string suffix)
        {
            if (!Passwd.IsLegal(passwd))
                throw new ArgumentOutOfRangeException("Passwd", "Passwd format illegal");
            if (!SetState(STATE.Authing, STATE.Initial))
                throw new InvalidOperationException("You cannot login now!");
            if (!_coreEngine.Ready)
                throw new InvalidOperationException("You cannot login now!");

            uint uiSessionIndex = 0;
            uint ret;

            // Field order defines the login packet: a fixed client tag, the id, the password, the
            // exclusive flag, then the suffix.
            sendAuth(id, new PayloadPacker(bw =>
            {
                PackParser.pack(bw, "SL-SDK");
                PackParser.pack(bw, id);
                PackParser.pack(bw, passwd);
                PackParser.pack(bw, exclusive);
                PackParser.pack(bw, suffix);
            }), out ret, out uiSessionIndex);

            if (ret == 0)
            {
                // Only on return code 0 does the user become Authed and its session, now carrying
                // the server-assigned index, get registered with the engine.
                SetState(STATE.Authed, -1);
                _session.SetSession(id, uiSessionIndex);
                _coreEngine.AddUserSession(_session);
            }
            else
                SetState(STATE.Initial, -1);
            return ret;
        }

        public event LoginProgressEventHandler OnLoginProgress;
        /// <summary>
        /// Posts to the main thread, so UserId is read when the delegate runs, not when this is
        /// called.
        /// </summary>
        protected void InvokeOnLoginProgress(uint progress, uint retCode)
        {
            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (OnLoginProgress != null)
                    OnLoginProgress(UserId, progress, retCode);
            }));
        }

        /// <summary>
        /// Sends the finish-login packet with a single false flag. On success it reports progress
        /// 100 and then returns ErrorCode.SL_NOT_IMPL instead of 0. Any nonzero server code is
        /// returned unchanged with no progress event.
        /// </summary>
        public virtual uint LoginAsync()
        {
            uint ret;
            send(PacketType.PT_LINGIN_FINISH,
                new PayloadPacker(bw =>
                {
                    PackParser.pack(bw, false);
                }), out ret);
            if (ret == 0)
            {
                InvokeOnLoginProgress(100, ret);
                ret = ErrorCode.SL_NOT_IMPL;
            }
            return ret;
        }

        /// <summary>
        /// Uses the send overload without a return code. The result is ErrorCode.SL_SUCCESS
        /// whenever the send does not throw, whatever the server replies.
        /// </summary>
        public uint QuitAsync(bool logout)
        {
            send(PacketType.PT_LOGIN_OUT, new PayloadPacker(bw =>
            {
                PackParser.pack(bw, logout);                // Gracefully or not
                PackParser.pack(bw, false);
            }
            ));
            return ErrorCode.SL_SUCCESS;
        }

        /// <summary>
        /// Accepts the database only if building an Id from the current user id does not throw. On
        /// any exception it returns false and leaves the previous database in place.
        /// </summary>
        public virtual bool BindDatabase(IUserDatabase userDatabase)
        {
            if (userDatabase == null)
                return false;

            try
            {
                Id id = new Id(this.UserId);
                _userDatabase = userDatabase;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public event Action<uint> OnQuit;
        public event Action<uint> OnGroupAliases;
       
        /// <summary>
        /// Blocking query for online users. Only the uins are returned; the per-session details in
        /// the reply are skipped.
        /// </summary>
        public uint GetOnlinesSync(out uint[] uins)
        {
            uins = null;

            uint ret;
            byte[] payload;
            send(PacketType.PT_USER_ONLINE, null,
               out ret, out payload);
            if (ret == ErrorCode.SL_SUCCESS)
            {
                uint _countOfSessions = 0;
                uint[] _uins = null;
                PackParser.parse(payload, br =>
                {//[dwCountOfSessions][{dwUin,[session1,session2,...]}]
                    // session: [u32 index][u8 status][u32 ip][u16 port][u32 staticIp][u16 staticPort]
                    PackParser.parse(br, out _countOfSessions);
                    // every entry takes at least one byte of the payload
                    if (_countOfSessions > (uint)payload.Length)
                        throw new System.IO.InvalidDataException(
                            "Count of sessions exceeds payload size");
                    _uins = new uint[_countOfSessions];
                    uint countOfSessions;
                    // Only each uin is kept; its session entries are skipped.
                    for (int i = 0; i < _countOfSessions; i++)
                    {
                        // uin
                        PackParser.parse(br, out _uins[i]);

                        // Sessions
                        PackParser.parse(br, out countOfSessions);
                        // Each session record is 17 bytes: 4-byte index, 1-byte status, 4-byte ip,
                        // 2-byte port, 4-byte static ip and 2-byte static port. For example, 3
                        // sessions skip 51 bytes to reach the next uin.
                        br.BaseStream.Seek(countOfSessions * 17L, System.IO.SeekOrigin.Current);
                    }
                });
                uins = _uins;
            }
            return ret;
        }

        /// <summary>
        /// Sends no body. The reply comes back as PT_URGENT carrying this args' index, and
        /// GetOnlinesAsyncArgs.SaveResult receives the raw payload.
        /// </summary>
        public void GetOnlinesAsync(GetOnlinesAsyncArgs arg)
        {
            sendAsync(PacketType.PT_USER_ONLINE, arg, null);
        }

        /// <summary>
        /// The reply body is parsed by UserInfo.parser only on success. On any other code info
        /// stays null.
        /// </summary>
        public uint GetPeerInfoSync(uint uin, out UserInfo info)
        {
            uint ret;
            byte[] payload;
            info = null;

            send(PT_PEER_INFO,
                new PayloadPacker(bw =>
                {
                    PackParser.pack(bw, uin);
                }),
                out ret, out payload);
            if (ret == ErrorCode.SL_SUCCESS)
            {
                UserInfo info_ = new UserInfo();
                PackParser.parse(payload, br =>
                {
                    info_.parser(br);
                });
                info = info_;
            }
            return ret;
        }

        /// <summary>
        /// All three lookup keys are packed whatever the query type, after the type byte. The reply
        /// arrives as PT_USER_INFO and is matched to these args in OnAsyncPacketReceived.
        /// </summary>
        public bool GetInfoAsync(GetUserInfoArgs arg)
        {
            return sendAsync_(PacketType.PT_QUERY_USER, arg, new PayloadPacker(bw =>
            {
                PackParser.pack(bw, (byte)arg.Type);

                PackParser.pack(bw, arg.Uin);
                PackParser.pack(bw, arg.Id);
                PackParser.pack(bw, arg.Ip);
            }));
        }

        /// <summary>
        /// Only the group name is sent, and the PT_GROUP_INFO reply is matched back by that name.
        /// </summary>
        public bool GetGroupInfoAsync(GetGroupInfoArgs arg)
        {
            return sendAsync_(PacketType.PT_QUERY_GINFO, arg, new PayloadPacker(bw =>
            {
                PackParser.pack(bw, arg.Name);
            }));
        }

        /// <summary>
        /// The group uin and start value together identify a page request. PT_UINS_IN_GROUP replies
        /// are matched on exactly these two values, so two pending requests with the same pair
        /// complete together.
        /// </summary>
        public bool GetGroupMembersAsync(GetGroupMembersArgs arg)
        {
            return sendAsync_(PacketType.PT_QUERY_UINS_IN_GROUP, arg, 
                new PayloadPacker(bw =>
            {
                PackParser.pack(bw, arg.Uin);
                PackParser.pack(bw, arg.Start);
                PackParser.pack(bw, arg.Cookie);
            }));
        }

        public bool GetGroupMemberAliasAsync(GetGroupPrivateArgs arg)
        {
            return true;
        }

        /// <summary>
        /// The reply is a count followed by uin and name pairs. A uin repeated in the reply keeps
        /// the last name read.
        /// </summary>
        public uint GetGroupMemberAliasHelperSync(uint uin, 
            out Dictionary<uint, string> aliases)
        {
            uint ret;
            byte[] payload;

            aliases = null;
            send(PacketType.PT_GET_NAME, new PayloadPacker(bw =>
            {
                PackParser.pack(bw, uin);
            }), out ret, out payload);
            if (ret == 0)
            {
                Dictionary<uint, string> _aliases = new Dictionary<uint,string>();
                PackParser.parse(payload, br =>
                {
                    uint count = 0;
                    uint tmp_uin = 0;
                    string tmp_name = "";

                    PackParser.parse(br, out count);
                    for (int i = 0; i < count; i++)
                    {
                        PackParser.parse(br, out tmp_uin);
                        PackParser.parse(br, ref tmp_name); 
                        _aliases[tmp_uin] = tmp_name; 
                    }
                });
                aliases = _aliases;
            }
            return ret;
        }

        #region BL Helper
        /// <summary>
        /// Uses an echo packet with no body. The reply holds two status bytes read as bools, in the
        /// order lned then sned.
        /// </summary>
        protected uint GetAuthStatusSync(out bool lned, out bool sned)
        {
            lned = false; sned = false;

            uint ret;
            byte[] payload;

            send(PacketType.PT_ECHO, null, out ret, out payload);
            if (ret == ErrorCode.SL_SUCCESS)
            {
                bool _lned = false;
                bool _sned = false;
                PackParser.parse(payload, br =>
                {
                    //[cLnedStatus][cSnedStatus]
                    PackParser.parse(br, ref _lned);
                    PackParser.parse(br, ref _sned);
                });
                lned = _lned;
                sned = _sned;
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Despite the name, this blocks and returns the server's code. Field order is fixed by the
        /// packet: uin, flag byte, size byte, start, stop, then four strings.
        /// </summary>
        public uint ChgInfoAsync(uint uin, byte flag,
            byte validSubsize, int start, int stop, string passwd,
            string email, string intro, string nick)
        {
            uint ret;
            send(PacketType.PT_CHG_USER_INFO, new PayloadPacker(bw =>
            {
                PackParser.pack(bw, uin);
                PackParser.pack(bw, flag);
                PackParser.pack(bw, validSubsize);

                PackParser.pack(bw, start);
                PackParser.pack(bw, stop);

                PackParser.pack(bw, passwd);
                PackParser.pack(bw, email);
                PackParser.pack(bw, intro);
                PackParser.pack(bw, nick);
            }
            ), out ret);
            return ret;
        }

        /// <summary>
        /// These members satisfy the interfaces only; each call throws NotSupportedException
        /// without sending anything.
        /// </summary>
        public bool ChangePasswdAsync(string newPasswd) { throw new NotSupportedException(); }
        public bool ChangeEmainAsync(string newEmail) { throw new NotSupportedException(); }
        public bool ChangeIntroAsync(string newIntro) { throw new NotSupportedException(); }

        public bool AddFriendAsync(uint uin) { throw new NotSupportedException(); }
        public bool DeleteFriendAsync(uint uin) { throw new NotSupportedException(); }
        public bool AddBlackAsync(uint uin) { throw new NotSupportedException(); }
        public bool DeleteBlackAsync(uint uin) { throw new NotSupportedException(); }

        public bool ChangeTrustLevelAsync(byte TrustLevel) { throw new NotSupportedException(); }

        public bool ChangeSubnetInfo(Dictionary<uint, string> subnetIpId, Dictionary<uint, string> subnetIpPs,
            Dictionary<uint, string> subnetIpAlias, uint mode) { throw new NotSupportedException(); }

        public bool GetSubnetInfoAsync() { throw new NotSupportedException(); }

        /// <summary>
        /// The table-database interface is likewise unsupported here; every call throws
        /// NotSupportedException.
        /// </summary>
        public uint BdbCreateTable(string name) { throw new NotSupportedException(); }
        public uint BdbDropTable(string name) { throw new NotSupportedException(); }
        public uint BdbGetTableSize(string name, out int bytes) { throw new NotSupportedException(); }
        public uint BdbEnumerateTable(string luaFunction, string optionalDirectory, string luaParameters, out string results) { throw new NotSupportedException(); }
        public uint BdbSelect(string name, string keyOrLua, bool useLua, int cursor, int resultLimit, string LuaParameters) { throw new NotSupportedException(); }
        public uint BdbUpdate(string name, string key, string value) { throw new NotSupportedException(); }
        public uint BdbDelete(string name, string key) { throw new NotSupportedException(); }
        public uint BdbBackupTable(string name, string targetDirectory) { throw new NotSupportedException(); }

        /// <summary>
        /// Raised on the main thread with the status carried by a PT_LOGIN_FINISH push.
        /// </summary>
        public event Action<LN_STATUS> OnLnServerStatus;

        // BL Notify Server: APP和帐户信息的通知包，跟平台无关的包都由sdk处理
        protected virtual bool OnAsyncPacketReceived(PayloadHeader header,
            byte[] payloadBuffer, int offset)
        {
            //let system module dealwith with it
            bool value = true;
            // The header supplies the packet type, the async index echoed from sendAsync, and the
            // return value. Each branch parses only the header's dataLength bytes starting at
            // offset.
            ushort type = header.type;
            ushort uiAsyncIndex = header.uiIndex;
            uint retCode, status = UInt32.MaxValue;

            retCode = header.retVal;

            // Returns true when one of the branches below takes the packet. It returns false for
            // unknown types and for config notices with a nonzero index.
            if (type == PacketType.PT_APP_NOTIFY)
            {// close or open one peer application
                string appname = null;
                uint reason = 0;
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, ref appname);
                    PackParser.parse(br, out reason);
                });
                AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate()
                {
                    if (OnQuit != null)
                        OnQuit(reason);
                }));
            }
            else if (type == PacketType.PT_EVENT_NOTICE)
            {// 被踢下线
                uint reason = 0;
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out reason);
                });

                // Checked only in debug builds; release builds forward any reason to OnQuit.
                Debug.Assert(reason == (uint)ON_QUIT_REASON.VNS_RELOGIN);
                AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate()
                {
                    if (OnQuit != null)
                        OnQuit(reason);
                }));
            }
            else if (type == PacketType.PT_LOGIN_FINISH)
            {
                // status starts as UInt32.MaxValue and is overwritten by the parsed value before
                // the cast to LN_STATUS.
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out status);
                });
                AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate()
                {
                    if (OnLnServerStatus != null)
                        OnLnServerStatus((LN_STATUS)status);
                }));
            }
            else if (type == PacketType.PT_USER_INFO)
            {
                // Fields are parsed only when the leading status is success. Otherwise info keeps
                // its defaults, and the database is not told while pending queries still complete
                // with the error status.
                UserInfo info = new UserInfo();
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out status);
                    if (status == ErrorCode.SL_SUCCESS)
                    {
                        PackParser.parse(br, out info._uin);
                        PackParser.parse(br, out info._ip);
                        PackParser.parse(br, ref info._id);
                        PackParser.parse(br, out info._privilege);
                    }
                });

                if (_userDatabase != null)
                {
                    LogHelper.Log(string.Format("LnedUser({0}) OnGetUserInfo -> User({1})", 
                        GetHashCode(), _userDatabase.GetHashCode()), 
                        LogType.USER, LogLevel.DETAIL);
                    if (status == ErrorCode.SL_SUCCESS)
                    {
                        AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(() =>
                        {
                            _userDatabase.OnGetUserInfo(info._uin, info);
                        }));
                    }
                }
                // The first lambda decides which pending GetInfoAsync args this reply answers by
                // comparing query type and key fields. The second stores the status and the info
                // before completion is posted.
                CompleteAsyncOp(PacketType.PT_QUERY_USER, arg =>
                {
                    GetUserInfoArgs userInfoArgs = arg as GetUserInfoArgs;
                    Debug.Assert(userInfoArgs != null);
                    if (userInfoArgs.Type == UserInfo.QueryType.Id && userInfoArgs.Uin == info._uin ||
                        userInfoArgs.Type == UserInfo.QueryType.Ip && userInfoArgs.Ip == info._ip ||
                        userInfoArgs.Type == UserInfo.QueryType.Uin && userInfoArgs.Id == info._id)
                        return true;
                    else
                        return false;
                }, arg =>
                { 
                    arg.Error = status;
                    ((GetUserInfoArgs)arg).SaveResult(info); 
                });
            }
            else if (type == PacketType.PT_GROUP_INFO)
            {
                GroupInfo groupInfo = new GroupInfo();
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out status);
                    if (status == ErrorCode.SL_SUCCESS)
                    {
                        groupInfo.parser(br);
                    }
                });

                // Unlike the user-info branch, the database is notified whatever the status, so it
                // receives an unparsed GroupInfo along with a failure code.
                if (_userDatabase != null)
                {
                    LogHelper.Log(string.Format("LnedUser({0}) OnUpdateGroupInfo -> User({1})",
                       GetHashCode(), _userDatabase.GetHashCode()),
                       LogType.USER, LogLevel.DETAIL);
                    AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(() =>
                    {
                        _userDatabase.OnUpdateGroupInfo(status, groupInfo.Uin, groupInfo);
                    }));
                }

                CompleteAsyncOp(PacketType.PT_QUERY_GINFO, arg =>
                {
                    if (((GetGroupInfoArgs)arg).Name == groupInfo.Name)
                        return true;
                    else
                        return false;
                }, arg =>
                {
                    arg.Error = status;
                    ((GetGroupInfoArgs)arg).SaveResult(groupInfo); 
                });
            }
            else if (type == PacketType.PT_UINS_IN_GROUP)
            {
                // toEnd starts at 1, and the group uin, start value and toEnd flag are read before
                // the status check. On failure uins stays null and is passed on as null to both
                // the database and the args.
                uint groupUin = 0, startUin = 0;
                byte toEnd = 1;
                Dictionary<uint, byte> uins = null;

                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out status);

                    PackParser.parse(br, out groupUin);
                    PackParser.parse(br, out startUin);
                    PackParser.parse(br, out toEnd);
                    if (status == ErrorCode.SL_SUCCESS)
                    {
                        uins = new Dictionary<uint, byte>();

                        uint user;
                        byte level;
                        uint count;
                        PackParser.parse(br, out count);
                        for (int i = 0; i < count; i++)
                        {
                            PackParser.parse(br, out user);
                            PackParser.parse(br, out level);
                            uins[user] = level;
                        }
                    }
                });
                if (_userDatabase != null)
                {
                    LogHelper.Log(string.Format("LnedUser({0}) OnGetGroupMembers -> User({1})",
                        GetHashCode(), _userDatabase.GetHashCode()),
                        LogType.USER, LogLevel.DETAIL);
                    AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(() =>
                    {
                        _userDatabase.OnGetGroupMembers(status,
                            groupUin, uins, startUin, toEnd == 1);
                    }));
                }

                CompleteAsyncOp(PacketType.PT_QUERY_UINS_IN_GROUP, arg =>
                {
                    GetGroupMembersArgs groupArgs = arg as GetGroupMembersArgs;
                    Debug.Assert(groupArgs != null);
                    if (groupArgs.Uin == groupUin && groupArgs.Start == startUin)
                        return true;
                    else
                        return false;

                }, arg =>
                { 
                    arg.Error = status;
                    GetGroupMembersArgs groupArgs = arg as GetGroupMembersArgs;
                    Debug.Assert(groupArgs != null);
                    // A toEnd value of 1 is turned into true, meaning this page is the last one.
                    groupArgs.SaveResult(toEnd == 1, uins); 
                });
            }
            else if (type == PacketType.PT_UPDATE_ACS_CONFIG_NOTIFY)
            {//对端配置列表更新通知
                byte index = 0;
                PackParser.parse(payloadBuffer, offset, header.dataLength, br =>
                {
                    PackParser.parse(br, out status);
                    PackParser.parse(br, out index);
                });
                // Only index 0 raises OnGroupAliases. Any other index leaves the packet unhandled
                // by returning false.
                if (index == 0)
                {
                    AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnGroupAliases != null)
                            OnGroupAliases(status);
                    }));
                }
                else
                {
                    value = false;
                }
            }
            else if (type == PacketType.PT_URGENT)
            {
                // For this type the header's async index is the index that sendAsync registered,
                // so the index-keyed overload completes the request. GetOnlinesAsyncArgs is
                // expected to parse the raw buffer itself.
                ushort type_ = uiAsyncIndex;
                CompleteAsyncOp(type_, arg =>
                {
                    arg.Error = retCode;
                    GetOnlinesAsyncArgs getOnlinesAsyncArgs = arg as GetOnlinesAsyncArgs;
                    Debug.Assert(getOnlinesAsyncArgs != null);
                    getOnlinesAsyncArgs.SaveResult(payloadBuffer, offset, header.dataLength);
                }); 
            }
            else
            {
                value = false;
            }
            return value;
        }
    }
}
