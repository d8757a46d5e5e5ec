/*
 * Reads and writes the binary records for built-in and custom apps with PackParser, carries their
 * parsed arrays back through per-peer argument objects, and runs the trial-group request and reply
 * exchange. It also declares the interfaces, delegates and status enums the rest of the SDK codes
 * against. The array parsers all work the same way: read a UInt32 count, check it against the
 * bytes left in the stream with CheckCount, then read each element after a per-element prefix that
 * is dropped. Register.TrialGroupAsync authenticates synchronously, then either fails the matching
 * TRIAL_GROUP operation at once or sends the request. OnAsyncPacketReceived later matches the
 * OP_TRIAL_GROUP_REP reply to its TrialGroupArgs by admin id and stores the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Threading;
using Syriren.Net;
using System.Collections.Concurrent;

namespace Syriren.Domain.Coree
{
    /// <summary>
    /// Groups the app record types and their shared count check; the classes nested here are
    /// reached as APP.INTERNAL, APP.CUSTOM and APP.PORT_MAP_ADDR_PURE.
    /// </summary>
    public sealed class APP
    {
        public const int MAX_APP_NAME_LEN = 128;
        public const int MAX_APP_INTRO_LEN = 1024;

        public const UInt16 STATUS_NOT_EXIST = 0;  /* Not installed */
        public const UInt16 STATUS_ENABLED = 1;
        public const UInt16 STATUS_DISABLED = 2;

        public const UInt16 WEBFOLDER = 1;
        public const UInt16 REMOTE_CTL = 2;
        public const UInt16 WEB_MEETING = 3;
        public const UInt16 V2V_GW = 4;
        public const UInt16 TEAM_SPEAK = 5;
        public const UInt16 REMOTE_WEBUI = 6;
        public const UInt16 V2V_P2P = 7;

        /// <summary>
        /// Guards the array parsers against allocating an array far larger than the data could
        /// fill, by rejecting a count greater than the number of bytes left; every element needs at
        /// least one byte, so a larger count cannot be genuine.
        /// </summary>
        private static void CheckCount(BinaryReader br, UInt32 count)
        {
            Stream s = br.BaseStream;
            // Only seekable streams are checked, because Length and Position are only usable
            // there; for others the count is trusted. Example: Length 100, Position 96, count 10
            // gives 10 > 4 and throws EndOfStreamException before the array is created.
            if (s.CanSeek && count > s.Length - s.Position)
                throw new EndOfStreamException();
        }

        /// <summary>
        /// One record per built-in app, holding its index, status and flags as read from the wire.
        /// </summary>
        public sealed class INTERNAL
        {
            /* Internal app's index, see APP_xxx in in_vnc.h */
            public UInt16 Index = 0;

            /* App Status */
            public UInt16 Status;

            /* Optional flags, e.g. verison#, OEM#, etc. */
            public UInt32 Flags = 0;

            /* Reserved*/
            private UInt32 reserved1 = 0;
            private UInt32 reserved2 = 0;

            public INTERNAL() { }

            /// <summary>
            /// Field order here is the wire order; reading in any other order would shift every
            /// later field, including the records that follow in an array.
            /// </summary>
            public void parser(BinaryReader br)
            {
                PackParser.parse(br, ref this.Index);
                PackParser.parse(br, ref this.Status);
                PackParser.parse(br, out this.Flags);
                PackParser.parse(br, out this.reserved1);
                PackParser.parse(br, out this.reserved2);
            }

            /// <summary>
            /// Returns an array of exactly the announced count, never null; a count of 0 yields an
            /// empty array. An oversized count from a seekable stream throws before any allocation.
            /// </summary>
            static public INTERNAL[] ParseArray(BinaryReader br)
            {
                INTERNAL[] internals = null;
                UInt32 total = 0;
                PackParser.parse(br, out total);
                CheckCount(br, total);
                internals = new INTERNAL[total];
                for (int i = 0; i < total; i++)
                {
                    UInt16 internalIndex = 0;
                    INTERNAL pInternal = new INTERNAL();
                    // Each element on the wire is preceded by a UInt16 that is read here only to
                    // advance the stream; its value is dropped, and the record's own Index is what
                    // parser fills.
                    PackParser.parse(br, ref internalIndex);
                    pInternal.parser(br);
                    internals[i] = pInternal;
                }
                return internals;
            }
        }

        /// <summary>
        /// A pair of address and port endpoints, with value equality over all four fields so two
        /// mappings can be compared or deduplicated.
        /// </summary>
        public sealed class PORT_MAP_ADDR_PURE
        {
            private UInt32 _ip1 = 0;
            private UInt16 _port1 = 0;
            private UInt32 _ip2 = 0;
            private UInt16 _port2 = 0;
            public PORT_MAP_ADDR_PURE() { }

            /// <summary>
            /// The hash covers only the first endpoint, which keeps equal objects hashing equal
            /// because Equals compares a superset of these fields. Changing Ip1 or Port1 while an
            /// object is held in a hashed collection would leave it under the old hash.
            /// </summary>
            public override Int32 GetHashCode()
            {
                return _ip1.GetHashCode() ^ _port1.GetHashCode();
            }

            public override bool Equals(Object obj)
            {
                if (obj == null) return false;
                if (GetType() != obj.GetType()) return false;
                return MyEquals((PORT_MAP_ADDR_PURE)obj);
            }

            /// <summary>
            /// The hash comparison is a quick reject before the full compare; two mappings
            /// differing only in Ip2 or Port2 share a hash and fall through to the field-by-field
            /// check.
            /// </summary>
            private bool MyEquals(PORT_MAP_ADDR_PURE obj)
            {
                if (Object.ReferenceEquals(this, obj)) return true;
                if (GetHashCode() != obj.GetHashCode()) return false;
                return _ip1 == obj._ip1 && _port1 == obj._port1 && _ip2 == obj._ip2 && _port2 == obj._port2;
            }

            /// <summary>
            /// Handles nulls before delegating, so null == null is true and null compared with a
            /// real object is false without a NullReferenceException.
            /// </summary>
            public static bool operator ==(PORT_MAP_ADDR_PURE left, PORT_MAP_ADDR_PURE right)
            {
                if (Object.ReferenceEquals(left, null)) return Object.ReferenceEquals(right, null);
                if (Object.ReferenceEquals(right, null)) return false;
                return left.MyEquals(right);
            }

            public static bool operator !=(PORT_MAP_ADDR_PURE left, PORT_MAP_ADDR_PURE right)
            {
                return !(left == right);
            }

            public UInt32 Ip1 { get { return _ip1; } set { _ip1 = value; } }
            public UInt16 Port1 { get { return _port1; } set { _port1 = value; } }
            public UInt32 Ip2 { get { return _ip2; } set { _ip2 = value; } }
            public UInt16 Port2 { get { return _port2; } set { _port2 = value; } }

            /// <summary>
            /// Rejects an endpoint whose address is all ones or whose low byte is 0 or 0xFF, and
            /// any zero port. The first address may be 0 as a whole, for example with Port1 80; the
            /// second may not, since 0 has a zero low byte. Example: Ip2 0x0A000001 passes because
            /// its low byte is 0x01.
            /// </summary>
            public bool Valid()
            {
                //1.check empty addr
                if (_ip1 == UInt32.MaxValue) return false;
                // Only a non-zero first address has its low byte checked, which is what lets 0
                // through for the first endpoint.
                if (_ip1 != 0) {
                    if ((_ip1 & 0xFF) == 0) return false;
                    if ((_ip1 & 0xFF) == 0xFF) return false;
                }
                if (_port1 == 0) return false;

                // The second endpoint has no zero exception; after both are checked, a mapping
                // whose two endpoints are identical is also refused.
                if (_ip2 == UInt32.MaxValue) return false;
                if ((_ip2 & 0xFF) == 0) return false;
                if ((_ip2 & 0xFF) == 0xFF) return false;
                if (_port2 == 0) return false;

                //2. check duplicated    
                if (_port1 == _port2 && _ip1 == _ip2) return false;
                return true;
            }

            /// <summary>
            /// Reads the four fields in the same order packer writes them, so a packed mapping
            /// parses back to an equal object.
            /// </summary>
            public void parser(BinaryReader br)
            {
                PackParser.parse(br, out _ip1);
                PackParser.parse(br, ref _port1);
                PackParser.parse(br, out _ip2);
                PackParser.parse(br, ref _port2);
            }

            /// <summary>
            /// Writes no count or prefix of its own; the enclosing CUSTOM.packer writes the count
            /// before the mappings.
            /// </summary>
            public void packer(BinaryWriter bw)
            {
                PackParser.pack(bw, _ip1);
                PackParser.pack(bw, _port1);
                PackParser.pack(bw, _ip2);
                PackParser.pack(bw, _port2);
            }
        }

        /// <summary>
        /// One custom service definition: strings, numeric fields and an optional list of port
        /// mappings, packed and parsed in one fixed field order.
        /// </summary>
        public sealed class CUSTOM
        {
            private String _name;
            private String _intro;
            private UInt32 _flags;
            private UInt32 _order;
            private UInt32 _reservedUI;
            private UInt32 _reserved;
            private String _command;
            private String _reserved2;
            private PORT_MAP_ADDR_PURE[] _portMappings;

            public CUSTOM() { _portMappings = null; }

            /// <summary>
            /// An empty or null name makes the service invalid. A null mapping list counts as
            /// valid. Otherwise every mapping must pass its own Valid, and elements must be
            /// non-null or this throws.
            /// </summary>
            public bool Valid()
            {
                if (String.IsNullOrEmpty(_name))
                    return false;
                if (_portMappings == null)
                    return true;
                for (int i = 0; i < _portMappings.Length; i++)
                {
                    if (!_portMappings[i].Valid())
                        return false;
                }
                return true;
            }

            public String Name { get { return _name; } set { _name = value; } }
            public String Intro { get { return _intro; } set { _intro = value; } }
            public UInt32 Flags { get { return _flags; } set { _flags = value; } }
            public UInt32 Order { get { return _order; } set { _order = value; } }
            public UInt32 ReservedUI { get { return _reservedUI; } set { _reservedUI = value; } }
            public UInt32 Reserved { get { return _reserved; } set { _reserved = value; } }
            public String Command { get { return _command; } set { _command = value; } }
            public String Reserved2 { get { return _reserved2; } set { _reserved2 = value; } }
            public PORT_MAP_ADDR_PURE[] PortMappings { get { return _portMappings; } set { _portMappings = value; } }

            /// <summary>
            /// After parsing, PortMappings is never null: a zero count yields an empty array. So a
            /// service packed with null mappings comes back with an empty array rather than null.
            /// </summary>
            public void parser(BinaryReader br)
            {
                PackParser.parse(br, ref _name);
                PackParser.parse(br, ref _intro);
                PackParser.parse(br, out _flags);
                PackParser.parse(br, out _order);
                PackParser.parse(br, out _reservedUI);
                PackParser.parse(br, out _reserved);
                PackParser.parse(br, ref _command);
                PackParser.parse(br, ref _reserved2);
                UInt32 nMappings = 0;
                PackParser.parse(br, out nMappings);
                // Bounds the mapping count before allocating, as in the array parsers.
                CheckCount(br, nMappings);
                _portMappings = new PORT_MAP_ADDR_PURE[nMappings];
                for (int i = 0; i < nMappings; i++)
                {
                    _portMappings[i] = new PORT_MAP_ADDR_PURE();
                    _portMappings[i].parser(br);
                }
            }

            /// <summary>
            /// The result has exactly the announced count of services. This reads a per-element
            /// prefix that packer does not write, so packer's output matches parser, not this
            /// method.
            /// </summary>
            static public CUSTOM[] ParseArray(BinaryReader br)
            {
                CUSTOM[] customs = null;
                UInt32 total = 0;
                PackParser.parse(br, out total);
                CheckCount(br, total);
                customs = new CUSTOM[total];
                for (int i = 0; i < total; i++)
                {
                    String /*skip first appname*/ temp = null;
                    CUSTOM pCustom = new CUSTOM();
                    // The leading string is consumed only to advance the stream; the service's
                    // Name is filled from the record that follows.
                    PackParser.parse(br, ref temp);
                    pCustom.parser(br);
                    customs[i] = pCustom;
                }
                return customs;
            }

            /// <summary>
            /// Writes the same field sequence parser reads, with the mapping count always present
            /// so parser can size its array.
            /// </summary>
            public void packer(BinaryWriter bw)
            {
                PackParser.pack(bw, _name);
                PackParser.pack(bw, _intro);
                PackParser.pack(bw, _flags);
                PackParser.pack(bw, _order);
                PackParser.pack(bw, _reservedUI);
                PackParser.pack(bw, _reserved);
                PackParser.pack(bw, _command);
                PackParser.pack(bw, _reserved2);
                // A null array and an empty one are both written as count 0, so the reader cannot
                // tell them apart.
                if (_portMappings != null && _portMappings.Length > 0)
                {
                    PackParser.pack(bw, (UInt32)_portMappings.Length);

                    for (int i = 0; i < _portMappings.Length; i++)
                        _portMappings[i].packer(bw);
                }
                else
                    PackParser.pack(bw, (UInt32)0);
            }
        }
    }

    /// <summary>
    /// Base for per-peer asynchronous requests; Uin names the peer the request is about.
    /// </summary>
    public class P2pDataArgs : AsyncArgs
    {
        UInt32 uin = 0;
        public P2pDataArgs() { }
        public UInt32 Uin { get { return uin; } set { uin = value; } }
    }

    /// <summary>
    /// Request for a peer's built-in app records. Internals stays null until SaveResult stores the
    /// parsed array, since its setter is private.
    /// </summary>
    public sealed class GetPeerInternalStatusArgs : P2pDataArgs
    {
        APP.INTERNAL[] internals = null;
        public GetPeerInternalStatusArgs(UInt32 uin) { Uin = uin; Internals = null; }
        public APP.INTERNAL[] Internals { get { return this.internals; } private set { this.internals = value; } }
        public void SaveResult(APP.INTERNAL[] internals) { Internals = internals; }
    }

    /// <summary>
    /// Request for a peer's custom services. CustomServices is null until SaveResult is called with
    /// the parsed array.
    /// </summary>
    public sealed class GetPeerCustomServicesArgs : P2pDataArgs
    {
        APP.CUSTOM[] customs = null;
        public GetPeerCustomServicesArgs(UInt32 uin) { Uin = uin; CustomServices = null; }
        public APP.CUSTOM[] CustomServices { get { return this.customs; } private set { this.customs = value; } }
        public void SaveResult(APP.CUSTOM[] customs) { CustomServices = customs; }
    }

    /// <summary>
    /// Request that carries only the target peer's uin; it adds no result fields of its own.
    /// </summary>
    public sealed class TunnelAdvacedInfoSync2PeerArgs : P2pDataArgs
    {
        public TunnelAdvacedInfoSync2PeerArgs(UInt32 uin) { Uin = uin; }
    }

    /// <summary>
    /// Account controller used only for the trial-group flow. The plain login-style AuthSync and
    /// RegisterAsync are replaced with methods that throw, so callers must use TrialGroupAsync.
    /// </summary>
    public class Register : LnedUser, IRegister
    {
        public Register() : base() { }

        public override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Always throws, so a Register instance cannot be authenticated through the three-argument
        /// form; TrialGroupAsync uses the four-argument overload from the base instead.
        /// </summary>
        public override UInt32 AuthSync(String id, String passwd, Boolean exclusive)
        {
            throw new NotSupportedException("Please call TrialGroupAsync() or RegisterAsync() directly!");
        }

        /// <summary>
        /// Always throws, so the IRegister registration path is unavailable on this class.
        /// </summary>
        public bool RegisterAsync(UpdownUserArgs arg)
        {
            throw new NotSupportedException("Not support public group! All accounts belong to a private group!");
        }

        public void SignupAsync()
        {
        }

        public void TrialAsync()
        {
        }

        /// <summary>
        /// Returns false either when authentication fails or when sendAsync_ reports the request
        /// was not sent. On an authentication failure the error reaches the caller through the
        /// matching async operation, not through an exception.
        /// </summary>
        public bool TrialGroupAsync(TrialGroupArgs arg)
        {
            // Authenticates with a fixed id and the caller's suffix before anything is sent; a
            // non-zero return is treated as failure.
            UInt32 ret = AuthSync("registernew", "<REGISTRATION_PASSWORD>", false, arg.Suffix);
            // The failure is delivered by completing the TRIAL_GROUP operation whose AdminId
            // equals this request's, with the authentication code as Error. This keeps failures on
            // the same completion path as server replies.
            if (ret != 0) {
                CompleteAsyncOp((UInt16)VNLP_OP.TRIAL_GROUP, (args) => {
                    return ((TrialGroupArgs)args).AdminId == arg.AdminId;
                }, (args) => {
                    args.Error = ret;
                });
                return false;
            }
            int temp = 0;
            // The payload starts with four zero values in the INTERNAL field positions, followed
            // by admin id, an empty admin password and email; the server reply is handled in
            // OnAsyncPacketReceived.
            return this.sendAsync_((UInt16)VNLP_OP.TRIAL_GROUP, arg, (bw) => {
                PackParser.pack(bw, temp); //INTERNAL::Index
                PackParser.pack(bw, temp); //INTERNAL::Status
                PackParser.pack(bw, temp); //INTERNAL::Flags
                PackParser.pack(bw, temp); //INTERNAL::reserved1
                PackParser.pack(bw, arg.AdminId);
                PackParser.pack(bw, ""); //AdminPassword
                PackParser.pack(bw, arg.Email);
            }); 
        }

        /// <summary>
        /// Returns true when this class or its base consumed the packet, and false otherwise so the
        /// caller can route it elsewhere.
        /// </summary>
        override protected bool OnAsyncPacketReceived(PayloadHeader header, byte[] payloadBuffer, int offset)
        {
            Boolean ret = true;
            UInt16 type = header.type;
            UInt32 status = UInt32.MaxValue;
            // The base gets the first chance at every packet; only packets it declines reach the
            // trial-group check below.
            if (base.OnAsyncPacketReceived(header, payloadBuffer, offset))
                return true;
            // A trial-group reply carries, in order, status, uin, admin id and admin password.
            if (type == (UInt16)VNC_OP.OP_TRIAL_GROUP_REP)
            {
                UInt32 uin = 0;
                String adminId = "";
                String adminPs = "";
                // The parsed values are captured into the locals above, then used by the
                // completion callbacks below.
                PackParser.parse(payloadBuffer, offset, header.dataLength, (br) => {
                    PackParser.parse(br, out status);
                    PackParser.parse(br, out uin);
                    PackParser.parse(br, ref adminId);
                    PackParser.parse(br, ref adminPs);
                });
                // The reply is matched to its request by the admin id the server echoes back, so
                // two concurrent trial requests with different admin ids complete independently.
                CompleteAsyncOp((UInt16)VNLP_OP.TRIAL_GROUP, (args) => {
                    TrialGroupArgs targs = args as TrialGroupArgs;
                    if (targs.AdminId == adminId)
                        return true;
                    return false;
                }, (args) => {
                    args.Error = status;
                    // Results are stored only on status 0; on any other status the args keep their
                    // defaults and only Error is set.
                    if (status == 0)
                        ((TrialGroupArgs)args).SaveResult(uin, adminPs);
                });
            }
            else
                ret = false;
            // Any packet type other than the trial-group reply returns false here.
            return ret;
        }
    }

    /// <summary>
    /// Raised with a peer's uin plus a state and action byte whenever its address changes.
    /// </summary>
    public delegate void AddressChgEventHandler(UInt32 uin, Byte state, Byte action);

    /// <summary>
    /// Login lifecycle: bind to an engine, authenticate, log in while progress and server status
    /// events report back, then quit.
    /// </summary>
    public interface IBasic
    {
        bool BindCoreEngine(ICoreEngine coreEngine);
        UInt32 AuthSync(String id, String passwd, Boolean exclusive);

        event LoginProgressEventHandler OnLoginProgress;
        event Action<LN_STATUS> OnLnServerStatus;
        UInt32 LoginAsync();

        event Action<UInt32> OnQuit;
        UInt32 QuitAsync(bool logout);
    }

    /// <summary>
    /// Table-level storage operations that return a UInt32 status code.
    /// </summary>
    public interface IBdb
    {
        UInt32 BdbCreateTable(String name);
        UInt32 BdbDropTable(String name);
        UInt32 BdbGetTableSize(String name, out Int32 bytes);
        UInt32 BdbEnumerateTable(String luaFunction, String optionalDirectory, String luaParameters, out String results);
        UInt32 BdbSelect(String name, String keyOrLua, bool useLua, Int32 cursor, Int32 resultLimit, String LuaParameters);
        UInt32 BdbUpdate(String name, String key, String value);
        UInt32 BdbDelete(String name, String key);
        UInt32 BdbBackupTable(String name, String targetDirectory);
    }

    /// <summary>
    /// Connection to the core engine. ConnectAsync reports its outcome through OnConnected, and a
    /// closed connection is reported through OnClosed.
    /// </summary>
    public interface ICoreEngine
    {
        UInt32 SDK_VERSION { get; }
        String HttpHost { get; }
        UInt32 AccessFromIp { get; }
        bool IsLocalAccess { get; }
        void ConnectAsync(String DestHost, UInt16 DestPort);
        event Action<System.Net.Sockets.SocketError> OnConnected;
        UInt32 AuthConnectionSync(String authPasswd);

        ICoreEngineOption Option { get; }
        ICoreEngineTools Tools { get; }

        event Action<System.Net.Sockets.SocketError> OnClosed;
        void Close();
    }

    /// <summary>
    /// Getters and setters for engine settings; each getter returns its value through an out
    /// parameter alongside a status code.
    /// </summary>
    public interface ICoreEngineOption
    {
        UInt32 GetLogLevel(out CoreEngine.LogLevel level);
        void SetLogLevel(CoreEngine.LogLevel level);
        UInt32 GetSettings(out LocalSettings current);
        UInt32 SetSettings(LocalSettings modified);
        UInt32 GetUdpPortMapping(out bool mapped, out UInt16 inner, out UInt16 outer);
        UInt32 SetUdpPortMapping(bool mapped, UInt16 inner, UInt16 outer);
        UInt32 GetLogonUser(out String user);
        UInt32 SetLogonUser(String domain, String user, String passwd);
        UInt32 IsRemoteControlEnabled(out bool enabled);
        UInt32 EnableRemoteControl(bool enabled, String newPs);
    }

    /// <summary>
    /// Engine utility queries, including lookups between uin, id and ip, log listing, disk and file
    /// system access, and account cleanup.
    /// </summary>
    public interface ICoreEngineTools
    {
        UInt32 GetBindedAccount(out String id, out String ps);
        UInt32 GetLoginedUins(out UInt32[] uins);
        UInt32 IsAutoLogin(String account, out bool auto);
        UInt32 GetVersion(out UInt32 version);
        UInt32 GetBuildVersion(String suffix, out String version);
        UInt32 GetNetworkInfo(out VNS_PUNCH_INFO info);
        UInt32 GetServerCfg(out VNC_SERVER_CFG info);
        void NotifyIcon(String msg);
        UInt32 Restart();
        UInt32 Uin2IdIp(UInt32 uin, out String id, out UInt32 ip);
        UInt32 Id2UinIp(String id, out UInt32 uin, out UInt32 ip);
        UInt32 Ip2IdUin(UInt32 ip, out String id, out UInt32 uin, out UInt32 gwip);

        String EventDescriptionUrl_CN { get; }
        String EventDescriptionUrl_EN { get; }
        String EventContentUrl { get; }

        UInt32 ListLogFiles(out LogFileInfo[] files);
        String LogFilePrefixUrl { get; }

        UInt32 GetDiskSize(String[] disks, out Dictionary<String, KeyValuePair<UInt64, UInt64>> sizes);
        void EnumFileSystem(EnumFileArgs arg);
        UInt32 CreateFolder(String folderFullPath);

        UInt32 ListAllAccounts(out Dictionary<String, Boolean> accounts);
        UInt32 ClearAccounts(String suffix, Boolean includeRunning);
        UInt32 ClearAccounts(string[] accounts, Boolean includeRunning);

        UInt32 BdbGet(String key, out String value);
        UInt32 BdbPut(String key, String value);
    }

    /// <summary>
    /// Friend and black list edits, subnet info changes and trust level changes, each returning
    /// whether the request was issued.
    /// </summary>
    public interface IExtLned
    {
        bool AddFriendAsync(UInt32 uin);
        bool DeleteFriendAsync(UInt32 uin);
        bool AddBlackAsync(UInt32 uin);
        bool DeleteBlackAsync(UInt32 uin);
        bool ChangeSubnetInfo(Dictionary<UInt32, String> subnetIpId,
            Dictionary<UInt32, String> subnetIpPs,
            Dictionary<UInt32, String> subnetIpAlias,
            UInt32 mode);
        bool GetSubnetInfoAsync();
        bool ChangeTrustLevelAsync(byte TrustLevel);
    }

    /// <summary>
    /// Built-in and custom app control for this node, plus asynchronous queries of a peer's apps
    /// that fill the args classes declared above.
    /// </summary>
    public interface IGlobalApp
    {
        UInt32 GetInternalStatusSync(out APP.INTERNAL[] apps);
        UInt32 GetCustomServicesSync(out APP.CUSTOM[] services);
        UInt32 AddCustomServiceSync(APP.CUSTOM service);
        UInt32 RemoveCustomServiceSync(String name);

        bool GetPeerInternalStatusAsync(GetPeerInternalStatusArgs arg);
        bool GetPeerCustomServicesAsync(GetPeerCustomServicesArgs arg);

        event Action<SyrirenPingResponseArgs> OnSyrirenPingResponse;
        void SyrirenPingAsync(UInt32 uin, UInt16 index);

        UInt32 RemoteControlStartSync();
        UInt32 RemoteControlStopSync();
        UInt32 RemoteControlGetPasswdSync(out String passwd);
        UInt32 RemoteControlSetPasswdSync(String passwd);

        UInt32 ConferenceStartSync();
        UInt32 ConferenceStopSync();
        UInt32 ConferenceGetPasswdSync(out String passwd);
        UInt32 ConferenceSetPasswdSync(String passwd);

        UInt32 TeamspeakStop();

        UInt32 WebFolderGetSync(out String rootDir);
        UInt32 WebFolderSetSync(String rootDir);
        UInt32 WebFolderStopSync();
    }

    /// <summary>
    /// Callbacks for account, info, group, peer connection and address events, in addition to the
    /// basic account callbacks.
    /// </summary>
    interface IIAccountCallbacks : IIBasicAccountCallback
    {
        void OnRSetChange(UInt32 Status, Byte SetType, Byte Op, UInt32 Uin);
        void OnChgInfo(UInt32 Status, UInt32 Uin, UInt32 Flag);
        void OnGetInfo(UInt32 Status, UInt32 Uin, UInt32 Ip, String Id, UInt32 Privilege,
                UInt32[] Subnet, Byte Flag, Byte Active, String Passwd, Byte ValidSubsize,
                ETH_MAC[] EthMacs);
        void OnIsActive(UInt32 Status, Byte AccountStatus, UInt32 Uin);
        void OnGetGroupInfo(UInt32 Status, GroupInfo Group);
        void OnGetGroupMembers(UInt32 Status, UInt32 GroupUin, UInt32 StartUin, Boolean ToEnd, Dictionary<UInt32, Byte> Uins);
        void OnPutPrivateInfo(UInt32 Status, Byte Index, Byte[] Reserved, UInt32 Reserved2);
        void OnGetPrivateInfo(UInt32 Status, Byte Index, Byte[] Reserved, UInt32 Reserved2);
        void OnChangeTrustLevel(UInt32 Status, byte TrustLevel);
        void OnConnectPeerSuccess(UInt32 RemoteUin, UInt32 Flags);
        void OnDialup(UInt32 SyrirenIp, UInt32 PeerIp, String UserName);
        void OnDialdown(UInt32 SyrirenIp, UInt32 PeerIp, String UserName);
        void GetGroupPrivateResponse(UInt32 Status, Byte Index, Byte[] Reserved, UInt32 Reserved2);
        void OnPingResponse(UInt32 RmoeteUin, UInt16 Index, UInt32 TickCount, Byte Ttl, Tunnel.BASE Address);
        void AddressChg(UInt32 RemoteUin, byte State, byte Op);
    }

    /// <summary>
    /// Callbacks that deliver results of administrative operations, each with a status code first.
    /// </summary>
    interface IIAdminCallbacks
    {
        void OnChgInfo(UInt32 Status, UInt32 Uin, UInt32 Flag);
        void OnRegister(
            String Id,
            UInt32 Status, UInt32 Uin, UInt32 GroupUin,
            UInt32 Ip, Int32 StartTime, Int32 StopTime);
        void OnRegisterGateway(
            String Id,
            UInt32 Status, UInt32 Uin, UInt32 GroupUin,
            UInt32 Ip, Byte Subsize, Byte ValidSubsize,
            Int32 StartTime, Int32 StopTime,
            UInt32[] SubnetIp);
        void OnDeleteMember(UInt32 Status, String Id);
        void OnSetPrivilege(UInt32 Status, UInt32 TargetUin, UInt32 Privilege);
        void OnGetRSet(UInt32 Status, UInt32 TargetUin, Byte Flags, Byte FilterType, UInt32[] Blacks, UInt32[] Friends);
        void OnSetRSet(UInt32 Status, UInt32 TargetUin, Byte Flags);
        void OnGetSubnetInfo(UInt32 Status, UInt32 TargetUin, Dictionary<UInt32, SubnetInfo> SubnetInfo);
        void OnSetSubnetInfo(UInt32 Status, UInt32 TargetUin);
        void OnSetAliases(UInt32 Status);
        void OnGetFirewall(UInt32 Status, UInt32 TargetUin, Boolean EnableUnicast, Boolean EnableBcOrMc, Boolean DefaultUnicast, Boolean DefaultBcOrMc, Firewall.Rule[] RulesUnicast, Firewall.Rule[] RulesBcOrMc);
        void OnSetFirewall(UInt32 Status, UInt32 TargetUin);
    }

    /// <summary>
    /// Callbacks shared by account callback sets for lost control, server status and forced logout.
    /// </summary>
    public interface IIBasicAccountCallback
    {
        void OnLostControl(String AppName, UInt32 Reason);
        void OnLnStatus(UInt32 Status);
        void OnSnStatus(UInt32 Status);
        void OnForceLogout(UInt32 Reason);
    }

    /// <summary>
    /// Callbacks for incoming and failed messages and incoming application data from a peer.
    /// </summary>
    interface IIChatCallbacks
    {
        void MessageCame(UInt32 RemoteUin, UInt32 Type, UInt32 Reserved, UInt32 TimeStamp, String Message,
            UInt32[] OtherUins, Byte From);
        void MessageFail(UInt32 RemoteUin, UInt32 Type, UInt32 Reserved, String Message,
            UInt32[] OtherUins);
        void AppdataCame(UInt32 RemoteUin, UInt32 Type,
            Byte[] Data, UInt16 Length);
    }

    /// <summary>
    /// Callbacks reporting registration and trial-group outcomes.
    /// </summary>
    interface IIRegisterCallbacks
    {
        void OnRegister(
            String Id,
            UInt32 Status, UInt32 Uin, UInt32 GroupUin,
            UInt32 Ip, Int32 StartTime, Int32 StopTime);
        void OnTrialGroup(
            UInt32 Status, UInt32 GroupUin,
            String AdminId,
            String AdminPs);
    }

    /// <summary>
    /// User and group information queries, and changes to the logged-in user's own password, email
    /// and intro.
    /// </summary>
    public interface ILned
    {
        bool BindDatabase(IUserDatabase userDatabase);
        UInt32 GetOnlinesSync(out UInt32[] uins);
        void GetOnlinesAsync(GetOnlinesAsyncArgs arg);
        UInt32 GetPeerInfoSync(UInt32 uin, out UserInfo info);
        bool GetInfoAsync(GetUserInfoArgs arg);
        bool GetGroupInfoAsync(GetGroupInfoArgs arg);
        bool GetGroupMembersAsync(GetGroupMembersArgs arg);
        event Action<UInt32> OnGroupAliases;
        UInt32 GetGroupMemberAliasHelperSync(UInt32 uin, out Dictionary<UInt32, String> aliases);
        bool ChangePasswdAsync(String newPasswd);
        bool ChangeEmainAsync(String newEmail);
        bool ChangeIntroAsync(String newIntro);
    }

    /// <summary>
    /// Actions run on the local machine, such as opening paths, launching commands and connecting
    /// to a peer ip.
    /// </summary>
    public interface ILocalApp
    {
        UInt32 OpenDirectory(String path);
        UInt32 SelectFileInExplorer(String path);
        UInt32 RunApp(String commandline, bool waitExitCode, bool noWindows, bool lowPrivilege, Int32 sessionId, String workstation, String desktop, out UInt32 exitCode);
        UInt32 RunApp(String commandline);
        UInt32 RunAppInBack(String commandline);
        UInt32 PingSync(UInt32 ip);
        UInt32 NetworkNeighborSync(UInt32 ip);
        UInt32 RemoteDesktopSync(UInt32 ip);
        UInt32 RemoteControlConnectSync(UInt32 ip);
        UInt32 ConferenceJoinSync(UInt32 ip);
        UInt32 TeamspeakStart();
        UInt32 TeamspeakJoinSync(UInt32 ip, String myNickName);
    }

    /// <summary>
    /// Peer address and tunnel monitoring; OnAddressChged fires for changes allowed through the
    /// filter set with SetAddressChangeFilterSync.
    /// </summary>
    public interface INetworkMonitor
    {
        void InitAsync(GetOnlinesAsyncArgs arg);
        UInt32 SetAddressChangeFilterSync(UInt32 myUin, Dictionary<UInt32, Byte> filter);
        UInt32 GetAddressSync(UInt32 uin, out Address address);
        UInt32 GetPunchSync(UInt32 uinPeer, out VNS_PUNCH_INFO punch);
        UInt32 GetTunnelsSync(UInt32 uinPeer, out Tunnel[] tunnels);
        event AddressChgEventHandler OnAddressChged;
    }

    /// <summary>
    /// Full controller for a private-group account, combining the login, info, list and session
    /// interfaces with access to global and local app control.
    /// </summary>
    public interface IPrivateAccountController : IAccountController, IBasic, ILned, IExtLned, ISned
    {
        event Action<SN_STATUS> OnSnServerStatus;
        void Clear();

        IGlobalApp GloabalApps { get; }
        ILocalApp LocalApps { get; }
    }

    /// <summary>
    /// Registration entry points; Register implements both, but only TrialGroupAsync completes
    /// without throwing.
    /// </summary>
    public interface IRegister
    {
        bool RegisterAsync(UpdownUserArgs arg);
        bool TrialGroupAsync(TrialGroupArgs arg);
    }

    /// <summary>
    /// A session exposes the packet callback that incoming payloads are handed to, plus its index
    /// and id.
    /// </summary>
    interface ISession
    {
        OnAsyncPacketReceived Callbacks { get; }
        UInt32 Index { get; }
        String Id { get; }
    }

    /// <summary>
    /// Auto-login, anonymous gateway duplicate handling, peer online and info change events, and
    /// per-peer tunnel tuning values.
    /// </summary>
    public interface ISned
    {
        UInt32 GetAutoLoginSync(out Boolean auto);
        UInt32 SetAutoLoginSync(Boolean auto);
        UInt32 GetAnonymousGwDupInfoSync(out UInt32 uin, out String id);
        UInt32 LogoutAnonymousGwDupSync();

        event Action<UInt32, Boolean> OnPeerOnlineChged;
        event Action<UInt32, UInt32> OnPeerInfoChged;
        UInt32 TunnelAdvancedInfoSetSync(UInt32 peerUin, UInt16 mss, Int16 penalty, Byte qos);
        UInt32 TunnelAdvacedInfoGetSync(UInt32 peerUin, out UInt16 mss, out Int16 penalty, out Byte qos);
        bool TunnelAdvacedInfoSync2PeerAsync(TunnelAdvacedInfoSync2PeerArgs arg);
    }

    public interface IStorage
    {
        void dbput();
        void dbget();
    }

    /// <summary>
    /// Receives group, member and user info updates as they arrive. Member lists come in pages,
    /// with finished telling whether the last page has arrived.
    /// </summary>
    public interface IUserDatabase
    {
        void OnUpdateGroupInfo(UInt32 status, UInt32 uin, GroupInfo info);
        void OnGetGroupMembers(UInt32 status, UInt32 groupUin, Dictionary<UInt32, Byte> uins, UInt32 startUin, Boolean finished);
        void OnGetUserInfo(UInt32 uin, UserInfo info);
    }

    /// <summary>
    /// Server status codes for the LN connection. The 0x8000-range values and the high-bit values
    /// are raw UInt32 codes, several of them equal to SN_STATUS codes, so one raw number can be
    /// read as either enum.
    /// </summary>
    public enum LN_STATUS : uint
    {
        VNC_SYS_FAULT = 0xE0000001,
        VNC_CONNECT_SUCCESS = 0x8000,
        VNC_CONNECT_LOST = 0x8001,
        VNC_AUTH_SUCCESS = 0x8002,
        VNC_LOGIN_SUCCESS = 0x8003,
        __VNC_ONLINE_SUCCESS = 0x8004,
        __VNC_PRIVATE_CHANGE_DELETED = 0x8005,
        VNC_GET_SUBNET_IP = 0x8006,
        VNC_GET_RSET = 0x8007,
        __VNC_FTYPE_CHANGED_DELETED = 0x8008,
        VNC_GET_TRUST = 0x8009,
        VNC_DETECT_UDP_FW = 0x800a,
        VNC_DETECT_SUCCESS = 0x800b,
        VNC_CONNECT_FAIL = 0xE0000002,
        VNC_LOGIN_FAIL = 0xE0000004,
        VNC_DETECT_BLOCKED = 0xE0000007,
        VNC_LOST_MAIN_IP = 0xE0000008,
        VNS_INVALID_VER = 0xF0001002,
        VNS_PASSWD_MISMATCH = 0xF0001003,
        VNS_LOGIN_USER_NOT_EXIST = 0xF0001004,
        VNS_MAC_MISMATCH = 0xF0002009,
        VNS_USER_EXPIRED = 0xF000F001,
    };

    /// <summary>
    /// Reports login progress for an account id together with a return code.
    /// </summary>
    public delegate void LoginProgressEventHandler(String id, UInt32 progress, UInt32 retCode);
    /// <summary>
    /// Reasons passed to OnQuit; these values do not overlap any LN_STATUS value.
    /// </summary>
    public enum ON_QUIT_REASON : uint
    {
        VNC_LOST_PREEMPTIVE = 0xD0000001,
        VNC_LOST_DELETE = 0xD0000002,
        VNC_LOST_EXCLUSIVE = 0xD0000003,
        VNS_RELOGIN = 0xF000F002,
    };
    /// <summary>
    /// Packet handler shape used by ISession; returning true means the packet was consumed.
    /// </summary>
    delegate bool OnAsyncPacketReceived(PayloadHeader Header, Byte[] PayloadBuffer, int Offset);
    /// <summary>
    /// Server status codes for the SN connection; VNC_SYS_FAULT, VNC_CONNECT_LOST, VNC_CONNECT_FAIL
    /// and the online and login codes share their numbers with LN_STATUS entries.
    /// </summary>
    public enum SN_STATUS : uint
    {
        VNC_SYS_FAULT = 0xE0000001,
        VNC_CONNECT_LOST = 0x8001,
        VNC_CONNECT_FAIL = 0xE0000002,
        VNC_ONLINE_SUCCESS = 0x8004,
        VNC_NET_RANGE_DUPLICATE = 0xE0000003,
        __VNC_LOGIN_FAIL = 0xE0000004,
        __VNC_DAIL_UP_FAIL = 0xE0000005,
        VNC_ANONYMOUS_GW_DUP = 0xE0000006,
    };
}
