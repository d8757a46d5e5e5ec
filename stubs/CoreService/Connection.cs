// Stand-in for the local core-engine service, not the real service: one client connection speaking the core
// protocol with the project's own Syriren.Net code (48-byte header, PackParser bodies, the session key), and the
// engine requests (PayloadType). The user-session requests (PacketType) are in UserRequests.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Syriren.Crypt;
using Syriren.Domain.Coree;
using Syriren.Net;
using SyrirenIp = Syriren.Net.IPAddress;

namespace CoreService
{
    public sealed partial class Connection
    {
        /// <summary>Handles a request: reads its body, writes the reply body; returns the reply's retVal, or null
        /// when the handler sent what it had to send itself (or nothing is owed).</summary>
        private delegate uint? Handler(BinaryReader body, BinaryWriter reply);

        public const uint SDK_VERSION = 0x400001, AUTH_FAILED = 0xFFFFFFF0, SDK_VERSION_ERR = 0xFFFFFFF1, ERR_NORMAL = 0xFFFFFFFF;
        private const uint ERROR_FILE_NOT_FOUND = 2, ERROR_PATH_NOT_FOUND = 3, ERROR_ACCESS_DENIED = 5, ERROR_INVALID_PARAMETER = 87;
        private const int ENUM_CHUNK = 32 * 1024;

        private readonly Server _server;
        private readonly Socket _socket;
        private readonly Dictionary<ushort, Handler> _engineRequests, _sessionRequests;
        private readonly Dictionary<uint, UserSession> _sessions = new Dictionary<uint, UserSession>();
        private byte[] _key, _nextKey;
        private uint? _random;
        private PayloadHeader _request;
        private UserSession _session;
        private uint _replyCoreIndex;

        public Connection(Server server, Socket socket)
        {
            _server = server;
            _socket = socket;
            _engineRequests = new Dictionary<ushort, Handler>
            {
                [(ushort)PayloadType.CreateSessionInstance] = CreateSessionInstance,
                [(ushort)PayloadType.AuthConnection] = AuthConnection,
                [(ushort)PayloadType.GetLocalPeerIp] = GetLocalPeerIp,
                [(ushort)PayloadType.GetBindedAccount] = GetBindedAccount,
                [(ushort)PayloadType.GetLoginedUins] = GetLoginedUins,
                [(ushort)PayloadType.IsAutoLogin] = IsAutoLogin,
                [(ushort)PayloadType.GetVersion] = GetVersion,
                [(ushort)PayloadType.GetBuildVersion] = GetBuildVersion,
                [(ushort)PayloadType.GetNetworkInfo] = GetNetworkInfo,
                [(ushort)PayloadType.GetServerCfg] = (br, bw) => 0,
                [(ushort)PayloadType.NotifyIcon] = NotifyIcon,
                [(ushort)PayloadType.Restart] = Restart,
                [(ushort)PayloadType.Uin2IdIp] = Uin2IdIp,
                [(ushort)PayloadType.Id2UinIp] = Id2UinIp,
                [(ushort)PayloadType.Ip2IdUin] = Ip2IdUin,
                [(ushort)PayloadType.ListLogFiles] = ListLogFiles,
                [(ushort)PayloadType.GetDiskSize] = GetDiskSize,
                [(ushort)PayloadType.EnumFile] = EnumFile,
                [(ushort)PayloadType.CreateFolder] = CreateFolder,
                [(ushort)PayloadType.ListAllAccounts] = ListAllAccounts,
                [(ushort)PayloadType.ClearAccount] = ClearAccount,
                [(ushort)PayloadType.BdbGet] = BdbGet,
                [(ushort)PayloadType.BdbPut] = BdbPut,
                [(ushort)PayloadType.GetLogLevel] = (br, bw) => { PackParser.pack(bw, Data.LogLevel); return 0; },
                [(ushort)PayloadType.SetLogLevel] = SetLogLevel,
                [(ushort)PayloadType.GetSettings] = (br, bw) => { Data.Settings.pack(bw); return 0; },
                [(ushort)PayloadType.SetSettings] = SetSettings,
                [(ushort)PayloadType.GetUdpPortMapping] = GetUdpPortMapping,
                [(ushort)PayloadType.SetUdpPortMapping] = SetUdpPortMapping,
                [(ushort)PayloadType.GetLogonUser] = (br, bw) => { PackParser.pack(bw, Data.LogonUser); return 0; },
                [(ushort)PayloadType.SetLogonUser] = SetLogonUser,
                [(ushort)PayloadType.IsRemoteControlEnabled] = (br, bw) => { PackParser.pack(bw, Data.RemoteControl); return 0; },
                [(ushort)PayloadType.EnableRemoteControl] = EnableRemoteControl,
                [(ushort)PayloadType.SetAuthPasswd] = SetAuthPasswd,
            };
            _sessionRequests = SessionRequests();
        }

        private Store Store { get { return _server.Store; } }
        private ServiceData Data { get { return _server.Store.Data; } }

        private uint ClientIp { get { return SyrirenIp.fromString(((IPEndPoint)_socket.RemoteEndPoint).Address.MapToIPv4().ToString()); } }

        internal void Run()
        {
            try
            {
                byte[] header = new byte[PayloadHeader.LENGTH];
                while (ReadAll(header, 0, header.Length))
                {
                    PayloadHeader h;
                    Message.parse(header, 0, out h);
                    byte[] packet = new byte[PayloadHeader.LENGTH + h.dataLength];
                    Buffer.BlockCopy(header, 0, packet, 0, header.Length);
                    if (!ReadAll(packet, PayloadHeader.LENGTH, h.dataLength)) break;
                    if (!Message.decryptPayload(h, packet, 0, _key)) continue;
                    lock (_server.Lock) Dispatch(h, packet);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            finally { Close(); }
        }

        private bool ReadAll(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = _socket.Receive(buffer, offset, count, SocketFlags.None);
                if (n <= 0) return false;
                offset += n;
                count -= n;
            }
            return true;
        }

        public void Close()
        {
            try { _socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            _socket.Close();
            lock (_server.Lock)
            {
                foreach (UserSession session in _sessions.Values) _server.CloseSession(session);
                _sessions.Clear();
            }
            _server.Closed(this);
        }

        private void Dispatch(PayloadHeader h, byte[] packet)
        {
            _request = h;
            _replyCoreIndex = h.coreIndex;
            _session = null;
            Handler handler;
            uint? ret;
            MemoryStream reply = new MemoryStream();
            if (_engineRequests.TryGetValue(h.type, out handler))
            {
                if (h.type > (ushort)PayloadType.AuthConnection && _key == null) handler = (br, bw) => AUTH_FAILED;
            }
            else if (_sessionRequests.TryGetValue(h.type, out handler))
            {
                if (_key == null) handler = (br, bw) => AUTH_FAILED;
                else if (h.type != PacketType.PT_LIGIN && !_sessions.TryGetValue(h.coreIndex, out _session)) handler = (br, bw) => ERR_NORMAL;
            }
            else handler = (br, bw) => ErrorCode.SL_NOT_IMPL;

            try
            {
                uint? result = null;
                using (BinaryWriter bw = new BinaryWriter(reply, Encoding.UTF8, true))
                    PackParser.parse(packet, PayloadHeader.LENGTH, h.dataLength, br => result = handler(br, bw));
                ret = result;
            }
            catch (Exception e)
            {
                _server.Log(string.Format("request 0x{0:X} failed: {1}", h.type, e.Message));
                ret = e is EndOfStreamException ? ERROR_INVALID_PARAMETER : ERR_NORMAL;
                reply.SetLength(0);
            }
            if (ret != null && h.uiIndex != 0) Reply(ret.Value, reply.ToArray());
            if (_nextKey != null) { _key = _nextKey; _nextKey = null; }
        }

        /// <summary>The reply to the current request: type 0x5000 + request, its uiIndex.</summary>
        private void Reply(uint ret, byte[] body)
        {
            Send((ushort)(0x5000 + _request.type), _request.uiIndex, ret, _replyCoreIndex, body);
        }

        private void Send(ushort type, ushort uiIndex, uint ret, uint coreIndex, byte[] body)
        {
            PayloadHeader header = new PayloadHeader { type = type, uiIndex = uiIndex, retVal = ret, coreIndex = coreIndex, sessIndex = (ushort)coreIndex };
            byte[] packet = Message.pack(header, body, _key);
            try { lock (_socket) _socket.Send(packet); }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        // ---- handshake ----

        private uint? CreateSessionInstance(BinaryReader br, BinaryWriter bw)
        {
            UInt64 reserved = 0;
            uint sdk;
            PackParser.parse(br, ref reserved);
            PackParser.parse(br, out sdk);
            _key = null;   // a new handshake: the client drops its key, so this reply and the next go plain
            _random = null;
            if (sdk != SDK_VERSION) return SDK_VERSION_ERR;
            _random = BitConverter.ToUInt32(RandomNumberGenerator.GetBytes(4), 0);
            PackParser.pack(bw, _random.Value);
            return 0;
        }

        /// <summary>Body: SHA1(password, random). Replied plain; the key SHA1(random, password)[0..15] applies after.</summary>
        private uint? AuthConnection(BinaryReader br, BinaryWriter bw)
        {
            byte[] hash = br.ReadBytes(20);
            if (_random == null) return AUTH_FAILED;
            byte[] password = Encoding.UTF8.GetBytes(Data.ControlPassword);
            byte[] random = BitConverter.GetBytes(_random.Value);
            if (!hash.SequenceEqual(Hash.SHA1HashBuffer(password, random)))
            {
                _server.Event(100003, SyrirenIp.toString(ClientIp));
                return AUTH_FAILED;
            }
            _nextKey = Hash.SHA1HashBuffer(random, password).Take(16).ToArray();
            _server.Event(100002, SyrirenIp.toString(ClientIp));
            return 0;
        }

        private uint? GetLocalPeerIp(BinaryReader br, BinaryWriter bw)
        {
            PackParser.pack(bw, SyrirenIp.fromString(((IPEndPoint)_socket.LocalEndPoint).Address.MapToIPv4().ToString()));
            PackParser.pack(bw, ClientIp);
            return 0;
        }

        // ---- service and accounts of this machine ----

        private uint? GetBindedAccount(BinaryReader br, BinaryWriter bw)
        {
            Account account = Store.FindId(Data.BoundAccount);
            PackParser.pack(bw, account == null ? "" : account.Id);
            PackParser.pack(bw, account == null ? "" : account.Password);
            return 0;
        }

        private uint? GetLoginedUins(BinaryReader br, BinaryWriter bw)
        {
            List<uint> uins = _server.Sessions.Select(s => s.Uin).Distinct().ToList();
            PackParser.pack(bw, (uint)uins.Count);
            foreach (uint uin in uins)
            {
                Account account = Store.FindUin(uin);
                PackParser.pack(bw, uin);
                PackParser.pack(bw, (byte)(account != null && account.AutoLogin ? 1 : 0));
            }
            return 0;
        }

        private uint? IsAutoLogin(BinaryReader br, BinaryWriter bw)
        {
            string id = null;
            PackParser.parse(br, ref id);
            Account account = Store.FindId(id);
            if (account == null) return (uint)LN_STATUS.VNS_LOGIN_USER_NOT_EXIST;
            PackParser.pack(bw, account.AutoLogin);
            return 0;
        }

        private uint? GetVersion(BinaryReader br, BinaryWriter bw)
        {
            PackParser.pack(bw, SDK_VERSION);
            return 0;
        }

        private uint? GetBuildVersion(BinaryReader br, BinaryWriter bw)
        {
            string suffix = null;
            PackParser.parse(br, ref suffix);
            PackParser.pack(bw, "4.0.1-standin" + (string.IsNullOrEmpty(suffix) ? "" : "-" + suffix));
            return 0;
        }

        /// <summary>VNS_PUNCH_INFO: this machine seen as an open (not NATed) host using its UDP range and mapping.</summary>
        private uint? GetNetworkInfo(BinaryReader br, BinaryWriter bw)
        {
            uint ip = SyrirenIp.fromString(((IPEndPoint)_socket.LocalEndPoint).Address.MapToIPv4().ToString());
            ushort udp = Data.UdpMapped ? Data.UdpOuter : Data.Settings._udpAllowBegin;
            PackParser.pack(bw, ip); PackParser.pack(bw, udp);
            PackParser.pack(bw, ip); PackParser.pack(bw, Data.UdpMapped ? Data.UdpInner : udp);
            PackParser.pack(bw, false);                 // upnp
            PackParser.pack(bw, Data.UdpMapped);        // port_mapping
            PackParser.pack(bw, (byte)1);               // nat_type: open
            foreach (bool flag in new[] { false, false, false, true, true, true }) PackParser.pack(bw, flag); // biz_trans, dstip_related, ip_pool, same_port, static_ip, check_sum
            PackParser.pack(bw, (byte)0);               // delta_type
            PackParser.pack(bw, 0u); PackParser.pack(bw, 0u); // delta_value, plusx_value
            PackParser.pack(bw, (byte)64);              // ttl
            foreach (int port in new[] { _server.TcpPort, _server.HttpPort, Data.V2vPort, 0 }) PackParser.pack(bw, (ushort)port);
            return 0;
        }

        private uint? NotifyIcon(BinaryReader br, BinaryWriter bw)
        {
            string text = null;
            PackParser.parse(br, ref text);
            _server.Log("tray notice: " + text);
            return null;
        }

        /// <summary>Reloads coreservice.json, as a restarted service would; sessions stay.</summary>
        private uint? Restart(BinaryReader br, BinaryWriter bw)
        {
            Store.Load();
            _server.Event(100007);
            return 0;
        }

        private uint? Uin2IdIp(BinaryReader br, BinaryWriter bw)
        {
            uint uin;
            PackParser.parse(br, out uin);
            Account account = Store.FindUin(uin);
            if (account == null) return (uint)LN_STATUS.VNS_LOGIN_USER_NOT_EXIST;
            PackParser.pack(bw, account.Id);
            PackParser.pack(bw, account.IpValue);
            return 0;
        }

        private uint? Id2UinIp(BinaryReader br, BinaryWriter bw)
        {
            string id = null;
            PackParser.parse(br, ref id);
            Account account = Store.FindId(id);
            if (account == null) return (uint)LN_STATUS.VNS_LOGIN_USER_NOT_EXIST;
            PackParser.pack(bw, account.Uin);
            PackParser.pack(bw, account.IpValue);
            return 0;
        }

        /// <summary>[u32 gateway ip][u32 uin][str id]; every member is its own gateway here.</summary>
        private uint? Ip2IdUin(BinaryReader br, BinaryWriter bw)
        {
            uint ip;
            PackParser.parse(br, out ip);
            Account account = Store.FindIp(ip);
            if (account == null) return (uint)LN_STATUS.VNS_LOGIN_USER_NOT_EXIST;
            PackParser.pack(bw, account.IpValue);
            PackParser.pack(bw, account.Uin);
            PackParser.pack(bw, account.Id);
            return 0;
        }

        private uint? ListAllAccounts(BinaryReader br, BinaryWriter bw)
        {
            PackParser.pack(bw, (uint)Data.LocalAccounts.Count);
            foreach (string id in Data.LocalAccounts)
            {
                Account account = Store.FindId(id);
                PackParser.pack(bw, id);
                PackParser.pack(bw, account != null && account.AutoLogin);
                PackParser.pack(bw, false);   // sharing
            }
            return 0;
        }

        /// <summary>[str[] accounts][str[] suffixes][bool includeRunning]: forgets accounts signed in here.</summary>
        private uint? ClearAccount(BinaryReader br, BinaryWriter bw)
        {
            string[] ids = null, suffixes = null;
            bool includeRunning = false;
            PackParser.parse(br, ref ids);
            PackParser.parse(br, ref suffixes);
            PackParser.parse(br, ref includeRunning);
            Data.LocalAccounts.RemoveAll(id =>
                (ids.Contains(id, StringComparer.OrdinalIgnoreCase) || suffixes.Any(s => id.EndsWith(s, StringComparison.OrdinalIgnoreCase))) &&
                (includeRunning || !_server.Sessions.Any(s => string.Equals(s.Id, id, StringComparison.OrdinalIgnoreCase))));
            Store.Save();
            return 0;
        }

        private uint? BdbGet(BinaryReader br, BinaryWriter bw)
        {
            string key = null, value;
            PackParser.parse(br, ref key);
            if (!Data.Bdb.TryGetValue(key, out value)) return ERROR_FILE_NOT_FOUND;
            PackParser.pack(bw, value);
            return 0;
        }

        private uint? BdbPut(BinaryReader br, BinaryWriter bw)
        {
            string key = null, value = null;
            PackParser.parse(br, ref key);
            PackParser.parse(br, ref value);
            Data.Bdb[key] = value;
            Store.Save();
            return 0;
        }

        // ---- options ----

        private uint? SetLogLevel(BinaryReader br, BinaryWriter bw)
        {
            uint level;
            PackParser.parse(br, out level);
            if (level == 0 || level == 1 || level == 2 || level == 4) Changed("log level " + level, () => Data.LogLevel = level);
            else _server.Log("log level " + level + " refused (0, 1, 2 or 4)");
            return null;
        }

        private uint? SetSettings(BinaryReader br, BinaryWriter bw)
        {
            LocalSettings settings = new LocalSettings();
            settings.parse(br);
            if (settings._udpAllowBegin > settings._udpAllowEnd || settings._dstUpdAllowBegin > settings._dstUdpAllowEnd ||
                settings._encryptType > LocalSettings.EncryptionType.Aes256)
                return ERROR_INVALID_PARAMETER;
            Changed("core settings", () => Data.Settings = settings);
            return 0;
        }

        private uint? GetUdpPortMapping(BinaryReader br, BinaryWriter bw)
        {
            PackParser.pack(bw, Data.UdpMapped);
            PackParser.pack(bw, Data.UdpInner);
            PackParser.pack(bw, Data.UdpOuter);
            return 0;
        }

        private uint? SetUdpPortMapping(BinaryReader br, BinaryWriter bw)
        {
            bool mapped = false;
            ushort inner = 0, outer = 0;
            PackParser.parse(br, ref mapped);
            PackParser.parse(br, ref inner);
            PackParser.parse(br, ref outer);
            Changed("UDP port mapping", () => { Data.UdpMapped = mapped; Data.UdpInner = inner; Data.UdpOuter = outer; });
            return 0;
        }

        /// <summary>[str domain][str user][str password]: the service runs as "domain\user" (or "user"); the
        /// password is not checked nor kept. An empty user means LocalSystem.</summary>
        private uint? SetLogonUser(BinaryReader br, BinaryWriter bw)
        {
            string domain = null, user = null, password = null;
            PackParser.parse(br, ref domain);
            PackParser.parse(br, ref user);
            PackParser.parse(br, ref password);
            string logon = string.IsNullOrEmpty(user) ? "LocalSystem" : string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
            Changed("logon user " + logon, () => Data.LogonUser = logon);
            return 0;
        }

        private uint? EnableRemoteControl(BinaryReader br, BinaryWriter bw)
        {
            bool enabled = false;
            PackParser.parse(br, ref enabled);
            // switched off, the control password is the default again (the client sends none then)
            Changed("remote control " + (enabled ? "on" : "off"), () =>
            {
                Data.RemoteControl = enabled;
                if (!enabled) Data.ControlPassword = ServiceData.DefaultControlPassword;
            });
            return null;
        }

        private uint? SetAuthPasswd(BinaryReader br, BinaryWriter bw)
        {
            string password = null;
            PackParser.parse(br, ref password);
            if (!Passwd.IsLegal(password)) return ERROR_INVALID_PARAMETER;
            Changed("control password", () => Data.ControlPassword = password);
            return 0;
        }

        private void Changed(string what, Action change)
        {
            change();
            Store.Save();
            _server.Event(100006, what);
        }

        // ---- files of the simulated drives ----

        private uint? ListLogFiles(BinaryReader br, BinaryWriter bw)
        {
            FileInfo[] files = new DirectoryInfo(Store.PathOf("log")).GetFiles().OrderBy(f => f.Name).ToArray();
            PackParser.pack(bw, (uint)files.Length);
            foreach (FileInfo file in files)
            {
                PackParser.pack(bw, file.Name);
                PackParser.pack(bw, (uint)Math.Min(file.Length, uint.MaxValue));
                PackParser.pack(bw, file.LastWriteTimeUtc.ToFileTimeUtc());
            }
            return 0;
        }

        /// <summary>[i32 n][n x str disk] -> [u32 n] n x ([str disk][u64 total][u64 free]) for the mapped ones.</summary>
        private uint? GetDiskSize(BinaryReader br, BinaryWriter bw)
        {
            int count;
            PackParser.parse(br, out count);
            List<KeyValuePair<string, DriveInfo>> disks = new List<KeyValuePair<string, DriveInfo>>();
            for (int i = 0; i < count; i++)
            {
                string disk = null;
                PackParser.parse(br, ref disk);
                string folder = Store.DriveFolder(disk);
                if (folder != null) disks.Add(new KeyValuePair<string, DriveInfo>(disk, new DriveInfo(folder)));
            }
            PackParser.pack(bw, (uint)disks.Count);
            foreach (KeyValuePair<string, DriveInfo> disk in disks)
            {
                PackParser.pack(bw, disk.Key);
                PackParser.pack(bw, (UInt64)disk.Value.TotalSize);
                ulong free;
                if (!Store.Data.DriveFree.TryGetValue(disk.Key.TrimEnd('\\'), out free) || free > (UInt64)disk.Value.AvailableFreeSpace) free = (UInt64)disk.Value.AvailableFreeSpace;
                PackParser.pack(bw, free);
            }
            return 0;
        }

        private uint? CreateFolder(BinaryReader br, BinaryWriter bw)
        {
            string path = null;
            PackParser.parse(br, ref path);
            string folder = Store.Resolve(path);
            if (folder == null) return ERROR_PATH_NOT_FOUND;
            try { Directory.CreateDirectory(folder); }
            catch (Exception) { return ERROR_ACCESS_DENIED; }
            return 0;
        }

        /// <summary>
        /// [str match]: "" lists the drives, "&lt;path&gt;\*" a folder. Answered with 0x5064 packets carrying the
        /// request's uiIndex: the first body is [i32 4 + N][data...], the next ones the rest of the N data bytes,
        /// data = [u32 count] count x ([str name][u32 attr][i64 FILETIME][u64 size]). A folder that cannot be
        /// read gives an empty list (the client completes only on retVal 0).
        /// </summary>
        private uint? EnumFile(BinaryReader br, BinaryWriter bw)
        {
            string match = null;
            PackParser.parse(br, ref match);
            List<Tuple<string, uint, DateTime, ulong>> entries = new List<Tuple<string, uint, DateTime, ulong>>();
            if (string.IsNullOrEmpty(match))
            {
                foreach (string drive in Data.Drives.Keys.OrderBy(d => d))
                    entries.Add(Tuple.Create(drive.Substring(0, 2).ToUpperInvariant(), 0x10u | (3u << 16), Directory.GetLastWriteTimeUtc(Store.DriveFolder(drive)), 0ul));
            }
            else
            {
                string folder = Store.Resolve(match.EndsWith("*") ? match.Substring(0, match.Length - 1) : match);
                try
                {
                    if (folder != null && Directory.Exists(folder))
                        foreach (FileSystemInfo info in new DirectoryInfo(folder).EnumerateFileSystemInfos())
                        {
                            bool isFolder = info is DirectoryInfo;
                            uint attr = (isFolder ? 0x10u : 0x20u) | (uint)(info.Attributes & (FileAttributes.Hidden | FileAttributes.ReadOnly));
                            entries.Add(Tuple.Create(info.Name, attr, info.LastWriteTimeUtc, isFolder ? 0ul : (ulong)((FileInfo)info).Length));
                        }
                }
                catch (IOException) { entries.Clear(); }
                catch (UnauthorizedAccessException) { entries.Clear(); }
            }

            byte[] data = PackParser.pack(w =>
            {
                PackParser.pack(w, (uint)entries.Count);
                foreach (Tuple<string, uint, DateTime, ulong> e in entries)
                {
                    PackParser.pack(w, e.Item1);
                    PackParser.pack(w, e.Item2);
                    PackParser.pack(w, e.Item3.ToFileTimeUtc());
                    PackParser.pack(w, e.Item4);
                }
            });
            int sent = Math.Min(data.Length, ENUM_CHUNK - 4);
            Send(0x5064, _request.uiIndex, 0, 0, PackParser.pack(w => { PackParser.pack(w, 4 + data.Length); PackParser.pack(w, data, 0, sent); }));
            for (; sent < data.Length; sent += ENUM_CHUNK)
            {
                int offset = sent, length = Math.Min(ENUM_CHUNK, data.Length - sent);
                Send(0x5064, _request.uiIndex, 0, 0, PackParser.pack(w => PackParser.pack(w, data, offset, length)));
            }
            return null;
        }
    }
}
