/*
 * Runs a client for a remote core service over TCP: it connects, authenticates with a
 * password-derived key, and then exposes many request/reply commands along with one asynchronous
 * file enumeration. ConnectAsync moves the shared STATE from Initial to Connecting and creates the
 * socket and its sync helper. The socket callbacks move the state to Connected or back to Initial,
 * and AuthConnectionSync finishes the handshake and moves it to AuthPassed. Each public command
 * packs its arguments through a PayloadPacker delegate and passes through a private send overload
 * that checks the state, then reads the reply status and payload back with PackParser. Incoming
 * packets reach GetDataLen and Process, which decrypt them with the session key and either wake a
 * blocked caller or route them to OnCallbackProcess. When the socket closes, Clear resets
 * everything so that the next ConnectAsync starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using System.IO;

using Syriren.Log;
using Syriren.Crypt;
using Syriren.Net;
using System.Diagnostics;

namespace Syriren.Domain.Coree
{
    public class CoreEngine : ICoreEngineTools, ICoreEngineOption, ICoreEngine, IPayloadSocketCallback
    {
        /// <summary>
        /// Holds the connection phase as an int. The values are ordered so that checks such as
        /// "below Connected" or "below AuthPassed" work by plain comparison.
        /// </summary>
        internal sealed class STATE
        {
            public static readonly int Initial = 0;
            public static readonly int Connecting = 10;
            public static readonly int Connected = 20;
            public static readonly int AuthPassed = 30;

            public static readonly int Creating = 40;
            public static readonly int Created = 50;
            public static readonly int Deleting = 60;

            public static readonly int Closing = 100;

             /// <summary>
             /// Volatile because socket callbacks and caller threads both read and write it.
             /// </summary>
             private volatile int _current;

            public STATE()
            {
                _current = Initial;
            }

            public int Current { get { return _current; } }

            /// <summary>
            /// Unconditional store, used when a socket event settles the state regardless of what
            /// it was before.
            /// </summary>
            public void Set(int current)
            {
                _current = current;
            }

            /// <summary>
            /// Atomic transition that succeeds only when the current value equals previous. For
            /// example, Set(Connecting, Initial) fails while a connection is already underway,
            /// which is how ConnectAsync rejects a second call.
            /// </summary>
            public bool Set(int current, int previous)
            {
                return System.Threading.Interlocked.CompareExchange(ref _current, current, previous) == previous;
            }
        };

        /// <summary>
        /// Keeps the two digests from the handshake. Key stays null until SetKey runs, so every
        /// packet packed before authentication succeeds is packed with a null key.
        /// </summary>
        internal sealed class AuthSession
        {
            private byte[] _hmacAuthpasswd;
            private byte[] _sessionKey;

            public AuthSession()
            {
                _sessionKey = null;
            }

            public void Clear()
            {
                _sessionKey = null;
            }

            /// <summary>
            /// The password must be non-null and at most 31 characters, or
            /// ArgumentOutOfRangeException is thrown. The key is dropped first so a failed
            /// handshake leaves no stale key behind. The server's random value becomes 4 bytes in
            /// BitConverter's byte order.
            /// </summary>
            public byte[] Init(string authPasswd, UInt32 serverRandom)
            {
                if (null == authPasswd || authPasswd.Length > 31) throw new ArgumentOutOfRangeException();

                _sessionKey = null;

                byte[] rand = BitConverter.GetBytes(serverRandom);

                UTF8Encoding utf8Encoding = new UTF8Encoding();
                byte[] passBuffer = utf8Encoding.GetBytes(authPasswd);

                // Both digests come from Hash.SHA1HashBuffer over the same two buffers in swapped
                // argument order. The first is returned and sent to the server; the second is kept
                // to derive the session key.
                byte[] hmacRand = Hash.SHA1HashBuffer(passBuffer, rand);
                this._hmacAuthpasswd = Hash.SHA1HashBuffer(rand, passBuffer);

                return hmacRand;
            }

            /// <summary>
            /// Needs a prior Init, because it copies the first 16 bytes of the digest Init stored.
            /// Called only after the server accepts the handshake.
            /// </summary>
            public void SetKey()
            {
                _sessionKey = new byte[16];
                Buffer.BlockCopy(_hmacAuthpasswd, 0, _sessionKey, 0, 16);
            }

            public byte[] Key { get { return _sessionKey; } }
        };

        /// <summary>
        /// Upper bound on folderFullPath length that CreateFolder checks before sending anything.
        /// </summary>
        public const int MAX_DIRECTORY_LEN = 254;

        /// <summary>
        /// Per-user sessions keyed by ISession.Index. OnCallbackProcess looks up packets whose
        /// header carries a non-zero coreIndex here.
        /// </summary>
        private Dictionary<uint, ISession> _userSessions = null;

        /// <summary>
        /// The constructor initialises both to empty delegates, so they can be invoked without a
        /// null check while that initial no-op stays attached.
        /// </summary>
        private Action<SocketError> _onClosed;
        private Action<SocketError> _onConnected;

        /// <summary>
        /// Defaults are set in the constructor, and both are replaced after a successful handshake
        /// if GetLocalPeerIp succeeds.
        /// </summary>
        private uint _accessFromIp;
        private bool _isLocalAccess;

        /// <summary>
        /// Created lazily by ConnectAsync and set back to null by Clear, so each connection gets
        /// its own socket and helper.
        /// </summary>
        private ISocketAsync _socket = null;
        private ISocketSyncHelper _socketSyncHelper = null;

        /// <summary>
        /// Remembered by ConnectAsync for HttpHost. Clear sets it to null, and string concatenation
        /// then leaves the host part of HttpHost empty.
        /// </summary>
        private string _destHost = "127.0.0.1";
        private UInt16 _destPort = 0;
        private volatile STATE _state = new STATE();
        private AuthSession _authSession = new AuthSession();

        /// <summary>
        /// Returns the reply status. Only when it is 0 are two strings parsed, in order, as id and
        /// password; otherwise both outputs stay "".
        /// </summary>
        public uint GetBindedAccount(out string id, out string ps)
        {
            uint ret;
            byte[] payload;

            string _id = "";
            string _ps = "";

            send((UInt16)PayloadType.GetBindedAccount, null, out ret, out payload);
            if (ret == 0)
            {
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        PackParser.parse(br, ref _id);
                        PackParser.parse(br, ref _ps);
                    }
                );
            }

            id = _id;
            ps = _ps;

            return ret;
        }


        /// <summary>
        /// The reply is a count followed by that many (uin, auto-login byte) pairs. The byte is
        /// read only to advance the reader to the next uin. On failure uins is null; with a count
        /// of 0 it is an empty array.
        /// </summary>
        public uint GetLoginedUins(out uint[] uins)
        {
            uins = null;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetLoginedUins, null, out ret, out payload);

            if (ret == 0)
            {
                uint[] _uins = null;
               PackParser.parse(payload,
                   delegate(System.IO.BinaryReader br)
                   {
                      uint count;
                      PackParser.parse(br, out count);
                      _uins = new uint[count];
                      if (count > 0)
                      {
                         byte autoLogin;
                         for (int i = 0; i < count; ++i)
                         {
                            PackParser.parse(br, out _uins[i]);
                            PackParser.parse(br, out autoLogin);
                         }
                      }
                   }
                );
                uins = _uins;
            }

            return ret;
        }

        /// <summary>
        /// Sends the account name and, on status 0, reads a single bool. auto stays false on any
        /// failure.
        /// </summary>
        public uint IsAutoLogin(string account, out bool auto)
        {
            uint ret;
            byte[] payload;

            auto = false;

            send((UInt16)PayloadType.IsAutoLogin,
                delegate(System.IO.BinaryWriter bw)
                 {
                     PackParser.pack(bw, account);
                 },
                 out ret, out payload);
            if (ret == 0)
            {
                PackParser.parse(payload, ref auto);
            }

            return ret;
        }

        /// <summary>
        /// Status-only on failure: version stays 0 unless the reply status is 0 and a UInt32 is
        /// parsed.
        /// </summary>
        public uint GetVersion(out UInt32 version)
        {
            uint ret;
            byte[] payload;
            version = 0;
            send((UInt16)PayloadType.GetVersion, null, out ret, out payload);
            if (ret == 0)
            {
                PackParser.parse(payload, ref version);
            }
            else
            {
                version = 0;
            }
            return ret;
        }

	    /// <summary>
	    /// Sends the suffix string and reads one string back. version is null on failure.
	    /// </summary>
	    public uint GetBuildVersion(string suffix, out string version)
        {
            uint ret;
            byte[] payload;
            version = null;

            send((UInt16)PayloadType.GetBuildVersion,
                delegate(System.IO.BinaryWriter bw)
                 {
                     PackParser.pack(bw, suffix);
                 },
                 out ret, out payload);
            if (ret == 0)
            {
                PackParser.parse(payload, ref version);
            }
            else
            {
                version = null;
            }
	        return ret;
        }

        /// <summary>
        /// The reply body is handed wholesale to VNS_PUNCH_INFO.parse. info is assigned only after
        /// parsing succeeds, so it stays null on a non-zero status.
        /// </summary>
        public uint GetNetworkInfo(out VNS_PUNCH_INFO info)
        {
            info = null;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetNetworkInfo, null, out ret, out payload);
            if (ret == 0)
            {
                VNS_PUNCH_INFO _info = new VNS_PUNCH_INFO();
                PackParser.parse(payload, new PayloadParser(_info.parse));
                info = _info;
            }
            return ret;
        }

        /// <summary>
        /// Same pattern as GetNetworkInfo, with VNC_SERVER_CFG parsing the reply body.
        /// </summary>
        public uint GetServerCfg(out VNC_SERVER_CFG info)
        {
            info = null;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetServerCfg, null, out ret, out payload);
            if (ret == 0)
            {
                VNC_SERVER_CFG _info = new VNC_SERVER_CFG();
                PackParser.parse(payload, new PayloadParser(_info.parse));
                info = _info;
            }
            return ret;
        }

        /// <summary>
        /// Uses the fire-and-forget send, so nothing waits for a reply and no status reaches the
        /// caller.
        /// </summary>
        public void NotifyIcon(string msg)
        {
            send((UInt16)PayloadType.NotifyIcon,
                delegate(System.IO.BinaryWriter bw)
                {
                    PackParser.pack(bw, msg);
                });
        }

        /// <summary>
        /// Uses the status-only overload; any reply payload is not read.
        /// </summary>
        public uint Restart()
        {
            uint ret;
            send((UInt16)PayloadType.Restart, null, out ret);
            return ret;
        }

        /// <summary>
        /// The reply holds the id string first and then the IP. Both outputs are reset to "" and 0
        /// before the status check, so callers see those values on failure.
        /// </summary>
        public uint Uin2IdIp(UInt32 uin, out string id, out UInt32 ip)
        {
            uint ret;
            byte[] payload;
            UInt32 _ip;
            string _id;
            send((UInt16)PayloadType.Uin2IdIp,
              delegate(System.IO.BinaryWriter bw)
              {
                  PackParser.pack(bw, uin);
              },
              out ret, out payload);
            id = ""; ip = 0;

            if (ret == 0)
            {
                _id = "";
                _ip = 0;
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        PackParser.parse(br, ref _id);
                        PackParser.parse(br, out _ip);
                    }
                );

                id = _id;
                ip = _ip;
            }

            return ret;
        }
        /// <summary>
        /// The reply order is uin then IP, matching the output order.
        /// </summary>
        public uint Id2UinIp(string id, out UInt32 uin, out UInt32 ip)
        {
            uint ret;
            byte[] payload;
            UInt32 _uin;
            UInt32 _ip;
            send((UInt16)PayloadType.Id2UinIp,
              delegate(System.IO.BinaryWriter bw)
              {
                  PackParser.pack(bw, id);
              },
              out ret, out payload);

            uin = 0; ip = 0;
            if (ret == 0)
            {
                _uin = 0;
                _ip = 0;
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        PackParser.parse(br, out _uin);
                        PackParser.parse(br, out _ip);
                    }
                );
                uin = _uin;
                ip = _ip;
            }
            return ret;
        }

        /// <summary>
        /// The reply order is gateway IP, uin, id, which differs from the output parameter order.
        /// The parse order must follow the reply, not the signature.
        /// </summary>
        public uint Ip2IdUin(UInt32 ip, out string id, out UInt32 uin, out UInt32 gwip)
        {
            uint ret;
            byte[] payload;
            UInt32 _uin;
            UInt32 _gwip;
            string _id;
            send((UInt16)PayloadType.Ip2IdUin,
              delegate(System.IO.BinaryWriter bw)
              {
                  PackParser.pack(bw, ip);
              },
              out ret, out payload);

            id = "";
            uin = 0;
            gwip = 0;
            if (ret == 0)
            {
                _uin = 0;
                _gwip = 0;
                _id = "";
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        PackParser.parse(br, out _gwip);
                        PackParser.parse(br, out _uin);
                        PackParser.parse(br, ref _id);
                    }
                );
                id = _id;
                gwip = _gwip;
                uin = _uin;
            }
            return ret;
        }

        /// <summary>
        /// Each URL is built from HttpHost, so it points at whichever host was last connected.
        /// </summary>
        public string EventDescriptionUrl_CN
        {
            get { return HttpHost + "eventdes/eventdes_cn.txt"; }
        }

        public string EventDescriptionUrl_EN
        {
            get { return HttpHost + "eventdes/eventdes_en.txt"; }
        }

        public string EventContentUrl
        {
            get { return HttpHost + "eventlog/syriren4c.log"; }
        }

        public string LogFilePrefixUrl
        {
            get { return HttpHost + "log/"; }
        }

        /// <summary>
        /// The reply is a count followed by records that each LogFileInfo parses itself from the
        /// shared reader. files is null on failure.
        /// </summary>
        public uint ListLogFiles(out LogFileInfo[] files)
        {
            files = null;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.ListLogFiles, null, out ret, out payload);

            if (ret == 0)
            {
                LogFileInfo[] _files = null;
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        uint count = 0;
                        PackParser.parse(br, out count);
                        _files = new LogFileInfo[count];
                        for (int i = 0; i < count; ++i)
                        {
                            LogFileInfo info = new LogFileInfo();
                            info.parse(br);
                            _files[i] = info;
                        }
                    }
                );
                files = _files;
            }

            return ret;
        }

        /// <summary>
        /// disks must be non-null, since the packer reads disks.Length while send builds the
        /// request. The request is an int count plus names; the reply is a uint count followed by
        /// (name, total, free) triples. Each entry maps to KeyValuePair(Key = total, Value = free),
        /// and a repeated name keeps its last triple.
        /// </summary>
        public uint GetDiskSize(string[] disks, out Dictionary<string, KeyValuePair<UInt64, UInt64>> sizes)
        {
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetDiskSize,
                delegate(System.IO.BinaryWriter bw)
                {
                    PackParser.pack(bw, disks.Length);
			        for(int i=0;i<disks.Length;i++) PackParser.pack(bw, disks[i]);
                    
                },
               out ret, out payload);
            sizes = null;

            if (ret == 0)
            {
                Dictionary<string, KeyValuePair<UInt64, UInt64>> _sizes = null;
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        uint count = 0;
                        PackParser.parse(br, out count);
                        _sizes = new Dictionary<string, KeyValuePair<UInt64, UInt64>>();
                        string disk = null;
                        UInt64 total = 0, free=0;
                        for (int i = 0; i < count; ++i)
                        {
                            PackParser.parse(br, ref disk);
                            PackParser.parse(br, ref total);
                            PackParser.parse(br, ref free);
                            _sizes[disk] = new KeyValuePair<UInt64, UInt64>(total, free);
                        }
                    }
                );

                sizes = _sizes;
            }

            return ret;
        }

        /// <summary>
        /// Registers arg with AsyncDispatcher before sending, so that the reply handler, which
        /// looks requests up by the header's async index, can find it even if the reply arrives at
        /// once. arg.Index travels as that async index. Results arrive later through
        /// OnCallbackProcess, and arg.OnCompleted runs on the main-thread dispatcher. The bool
        /// returned by sendAsync is not checked here.
        /// </summary>
        public void EnumFileSystem(EnumFileArgs arg)
        {
            if (null == arg) throw new NullReferenceException("arg can't be null");

            AsyncDispatcher.Instanse.Add(this, arg);

            sendAsync((UInt16)PayloadType.EnumFile, 0, arg.Index,
                        delegate(System.IO.BinaryWriter bw)
                        {
                            PackParser.pack(bw, arg.Match);
                        }
                     );
        }

        /// <summary>
        /// Returns 87 without contacting the server when the path is null or longer than
        /// MAX_DIRECTORY_LEN (254). For example, a 255-character path never reaches send.
        /// </summary>
        public uint CreateFolder(string folderFullPath)
        {
            uint ret;

            if(null == folderFullPath || folderFullPath.Length > MAX_DIRECTORY_LEN) 
                return 87;

            send((UInt16)PayloadType.CreateFolder,
                delegate(System.IO.BinaryWriter bw)
                {
                    PackParser.pack(bw, folderFullPath);
                },
                out ret
            );

            return ret;
        }

        /// <summary>
        /// Each reply entry is (id, autoLogin, sharing). sharing is read only to keep the reader
        /// aligned with the next entry. A repeated id keeps its last autoLogin, and a count of 0
        /// yields an empty dictionary rather than null.
        /// </summary>
        public uint ListAllAccounts(out Dictionary<string, bool> autoLogins)
        {
            autoLogins = null;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.ListAllAccounts, null, out ret, out payload);

            if (ret == 0)
            {
                Dictionary<string, bool> _auto = new Dictionary<string, bool>();
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        uint count = 0;
                        PackParser.parse(br, out count);
                        for (int i = 0; i < count; i++)
                        {
                            string id = null;
                            PackParser.parse(br, ref id);

                            bool autoLogin = false;
                            PackParser.parse(br, ref autoLogin);
                            _auto[id] = autoLogin;

                            bool sharing = false;
                            PackParser.parse(br, ref sharing);
                        }
                    }
                );
                autoLogins = _auto;
            }
            return ret;
        }

        /// <summary>
        /// Shares the request layout with the array overload: account list, suffix list, flag. Here
        /// the account list is empty and the suffix list holds just the given suffix.
        /// </summary>
        public uint ClearAccounts(string suffix, bool includeRunning)
        {
            uint ret;

            string[] accounts = new string[0];
	        string[] suffixes = new string[]{suffix};

            send((UInt16)PayloadType.ClearAccount,
            delegate(System.IO.BinaryWriter bw)
            {
                PackParser.pack(bw, accounts);
                PackParser.pack(bw, suffixes);
                PackParser.pack(bw, includeRunning);
            },
            out ret);

            return ret;
        }

        /// <summary>
        /// Same layout as the suffix overload, but with the given accounts and an empty suffix
        /// list.
        /// </summary>
        public uint ClearAccounts(string[] accounts,  bool includeRunning)
        {
	        uint ret;

	        string[] suffixes = new string[0];

            send((UInt16)PayloadType.ClearAccount,
            delegate(System.IO.BinaryWriter bw)
            {
                PackParser.pack(bw, accounts);
                PackParser.pack(bw, suffixes);
                PackParser.pack(bw, includeRunning);
            },
            out ret);

            return ret;
        }

        /// <summary>
        /// The key must be 1 to 4095 characters, or IndexOutOfRangeException is thrown before any
        /// packet is sent. result is null unless the status is 0.
        /// </summary>
        public uint BdbGet(string key, out string result)
        {
            uint ret;
            byte[] payload;
            result = null;

            if (string.IsNullOrEmpty(key) || key.Length > 4095)
                throw new IndexOutOfRangeException("BDB: illegal key for query!");

            send((UInt16)PayloadType.BdbGet,
                delegate(System.IO.BinaryWriter bw)
                {
                    PackParser.pack(bw, key);
                },
                out ret, out payload);

            if (ret == 0)
            {
                PackParser.parse(payload, ref result);
            }
            return ret;
        }

        /// <summary>
        /// Validates before sending: the key must be 1 to 4095 characters, and the value must be
        /// non-null and at most 65535 characters (it may be empty).
        /// </summary>
        public uint BdbPut(string key, string value)
        {
            uint ret;

            if (string.IsNullOrEmpty(key) || key.Length > 4095 || null == value || value.Length > 65535)
                throw new IndexOutOfRangeException("BDB key or value");

            send((UInt16)PayloadType.BdbPut,
                delegate(System.IO.BinaryWriter bw)
                {
                    PackParser.pack(bw, key);
                    PackParser.pack(bw, value);
                },
                out ret);

            return ret;
	    }

        public enum LogLevel
        {
	        None = 0x00,
	        Critical = 0x01,
	        Important = 0x02,
	        Information = 0x04
        };

        /// <summary>
        /// Debug builds assert that the raw value lies in 0..4 before it is cast to LogLevel;
        /// release builds cast whatever arrives. level stays None on failure.
        /// </summary>
        public uint GetLogLevel(out LogLevel level)
        {
            level = LogLevel.None;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetLogLevel, null, out ret, out payload);

            if (ret == 0)
            {
                uint _level = 0;
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        PackParser.parse(br, out _level);
                    }
                );

                System.Diagnostics.Debug.Assert(_level >= 0 && _level <= 4);

                level = (LogLevel)_level;
            }

            return ret;
        }

        /// <summary>
        /// Fire-and-forget like NotifyIcon: the level is packed as a uint, and no status comes
        /// back.
        /// </summary>
        public void SetLogLevel(LogLevel level)
        {
            send((UInt16)PayloadType.SetLogLevel,
                delegate(System.IO.BinaryWriter bw)
                {
                    PackParser.pack(bw, (uint)level);
                });
        }

        /// <summary>
        /// LocalSettings parses the whole reply body itself. current is assigned only on status 0.
        /// </summary>
        public uint GetSettings(out LocalSettings current)
        {
            current = null;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetSettings, null, out ret, out payload);

            if (ret == 0)
            {
                LocalSettings ls = new LocalSettings();
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        ls.parse(br);
                    }
                );

                current = ls;
            }

            return ret;
        }

        /// <summary>
        /// Returns 87 without sending when modified is null; otherwise LocalSettings packs its own
        /// fields.
        /// </summary>
        public uint SetSettings(LocalSettings modified)
        {
            uint ret;

            if (null == modified) 
                return 87;

            send((UInt16)PayloadType.SetSettings,
            delegate(System.IO.BinaryWriter bw)
            {
                modified.pack(bw);
            },
            out ret
            );

            return ret;
        }

        /// <summary>
        /// The reply order is mapped flag, inner port, outer port. All three outputs stay false/0
        /// on failure.
        /// </summary>
        public uint GetUdpPortMapping(out bool mapped, out UInt16 inner, out UInt16 outer)
        {
            mapped = false; inner = 0; outer = 0;

            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetUdpPortMapping, null, out ret, out payload);

            if (ret == 0)
            {
                bool _mapped = false;
                UInt16 _inner = 0, _outer = 0;

                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        PackParser.parse(br, ref _mapped);
                        PackParser.parse(br, ref _inner);
                        PackParser.parse(br, ref _outer);
                    }
                );

                mapped = _mapped;
                inner = _inner;
                outer = _outer;
            }

            return ret;
        }

        /// <summary>
        /// Packs the three values in the same order GetUdpPortMapping reads them.
        /// </summary>
        public uint SetUdpPortMapping(bool mapped, UInt16 inner, UInt16 outer)
        {
            uint ret;

            send((UInt16)PayloadType.SetUdpPortMapping,
            delegate(System.IO.BinaryWriter bw)
            {
                PackParser.pack(bw, mapped);
                PackParser.pack(bw, inner);
                PackParser.pack(bw, outer);
            },
            out ret);

            return ret;
        }

        /// <summary>
        /// user starts as "" and is overwritten only when the status is 0.
        /// </summary>
        public uint GetLogonUser(out string user)
        {
            user = "";

            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetLogonUser, null, out ret, out payload);

            if (ret == 0)
            {
                PackParser.parse(payload, ref user);
            }

            return ret;
        }

        /// <summary>
        /// Packs domain, user and password in that order, and returns only the reply status.
        /// </summary>
        public uint SetLogonUser(string domain, string user, string passwd)
        {
            uint ret;

            send((UInt16)PayloadType.SetLogonUser,
            delegate(System.IO.BinaryWriter bw)
            {
                PackParser.pack(bw, domain);
                PackParser.pack(bw, user);
                PackParser.pack(bw, passwd);
            },
            out ret);

            return ret;
        }

        /// <summary>
        /// enabled stays false unless the status is 0 and a bool is parsed.
        /// </summary>
        public uint IsRemoteControlEnabled(out bool enabled)
        {
            enabled = false;
            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.IsRemoteControlEnabled, null, out ret, out payload);
            if (ret == 0)
            {
                PackParser.parse(payload, ref enabled);
            }

            return ret;
        }

        /// <summary>
        /// The enable flag goes out fire-and-forget, so its outcome is never seen here. When
        /// enabling, the returned status is SetAuthPasswd's, including 87 for a bad password; when
        /// disabling, 0 is returned and newPs is ignored.
        /// </summary>
        public uint EnableRemoteControl(bool enabled, string newPs)
        {
            uint ret;

            send((UInt16)PayloadType.EnableRemoteControl,
            delegate(System.IO.BinaryWriter bw)
            {
                PackParser.pack(bw, enabled);
            });

	        ret = 0;
	        if (enabled)
	        {
		        ret = SetAuthPasswd(newPs);
	        }

	        return ret;

        }

        /// <summary>
        /// Uses the same 31-character limit that AuthSession.Init enforces, so any password stored
        /// here is one the handshake will accept. Returns 87 without sending on null or overlong
        /// input.
        /// </summary>
        private uint SetAuthPasswd(string newPs)
        {
	        uint ret;

            if (null == newPs || newPs.Length > 31)
                return 87;

	        send((UInt16)PayloadType.SetAuthPasswd,
		        delegate(System.IO.BinaryWriter bw)
                {
			        PackParser.pack(bw, newPs);
                },
		        out ret
            );

	        return ret;
        }

        private uint EnableLocalAnonymous(bool enabled)
        {
	        return 0;
        }

        /// <summary>
        /// Starts in the local-access state and attaches no-op handlers so the events can always be
        /// raised.
        /// </summary>
        public CoreEngine()
            : base()
        {
            _userSessions = new Dictionary<uint, ISession>();
            _accessFromIp = 0x7F000001;
            _isLocalAccess = true;

            _onConnected = delegate(SocketError e) { };
            _onClosed = delegate(SocketError e) { };
        }

        /// <summary>
        /// Called from _socket_OnClosed. It returns the state to Initial and drops the socket and
        /// helper, so the next ConnectAsync builds new ones. The AuthSession is replaced, leaving
        /// Key null until the next handshake, and all user sessions are discarded.
        /// </summary>
        protected virtual void Clear()
        {
            _destHost = null;
            _state.Set(STATE.Initial);
            _socket = null;
            _socketSyncHelper = null;

            if (null != _authSession)
            {
                _authSession.Clear();
                _authSession = new AuthSession();
            }

            _userSessions = new Dictionary<uint, ISession>();
        }

        /// <summary>
        /// Only asks the socket to close; state reset happens when the socket reports the close via
        /// _socket_OnClosed. Does nothing if no socket exists.
        /// </summary>
        public void Close()
        {
            if (null != _socket)
            {
                _socket.Close();
            }
        }

        /// <summary>
        /// True only in AuthPassed; the Connected state alone is not enough.
        /// </summary>
        public Boolean Ready
        {
            get { return _state.Current == STATE.AuthPassed; }
        }
        /// <summary>
        /// A session with an Index already present replaces the earlier entry.
        /// </summary>
        internal void AddUserSession(ISession userSession)
        {
            _userSessions[userSession.Index] = userSession;
        }

        

        /// <summary>
        /// Synchronized accessors lock on the instance, so concurrent subscriptions cannot lose a
        /// handler while the combined delegate is rebuilt.
        /// </summary>
        public event Action<SocketError> OnClosed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onClosed += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onClosed -= value; }
        }

        public event Action<SocketError> OnConnected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _onConnected += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _onConnected -= value; }
        }

        /// <summary>
        /// Sent in the first handshake request from AuthConnectionSync.
        /// </summary>
        public UInt32 SDK_VERSION { get { return 0x400001; } }
        private enum SdkError : uint
        {
            SYRIREN_SDK_AUTH_FAILED = 0xFFFFFFF0u,
            SYRIREN_SDK_VERSION_ERR = 0xFFFFFFF1u,
            SYRIREN_FUNC_OBSOLETE = 0xFFFFFFF2u,
            SYRIREN_ERR_NORMAL = 0xFFFFFFFFu,
        }

        /// <summary>
        /// Always uses the fixed port 19293, whatever port the core connection used.
        /// </summary>
        public string HttpHost
        {
            get { return "http://" + _destHost + ":19293/"; }
        }

        /// <summary>
        /// A previous value of -1 means "set unconditionally"; any other value makes the change a
        /// compare-and-set that fails unless the state still equals previous.
        /// </summary>
        private Boolean SetState(int current, int previous)
        {
            if (-1 == previous)
            {
                _state.Set(current);
                return true;
            }
            else
                return _state.Set(current, previous);
        }
        /// <summary>
        /// A null or empty host falls back to the loopback default, and a non-empty host shorter
        /// than 6 characters throws, so "a.b" is rejected. Port 0 becomes 4525; any other port must
        /// lie within 4502..4532, so 4501 throws. The Initial-to-Connecting compare-and-set ensures
        /// only one connect runs at a time.
        /// </summary>
        public void ConnectAsync(String destHost, UInt16 destPort)
        {
            if (null == destHost || destHost.Length == 0)
            {
                destHost = "127.0.0.1";
            }
            else if (destHost.Length < 6)
                throw new ArgumentOutOfRangeException("destHost", "at least 6 letters");

            if (0 == destPort)
            {
                destPort = 4525;
            }
            else if (destPort < 4502 || destPort > 4532)
                throw new ArgumentOutOfRangeException("destPort", "must belong to [4502, 4532]");

            // Debug-only check; the compare-and-set below is what enforces the rule in every
            // build.
            System.Diagnostics.Debug.Assert(_state.Current < STATE.Connected);
            if (!SetState(STATE.Connecting, STATE.Initial))
                throw new InvalidOperationException("Closed the connection first");

            // After Clear the socket is null, so a fresh socket is built for each connection. Its
            // handlers are attached here and each one detaches itself after firing once.
            if (null == _socket)
            {
                _socket = new PayloadTcpSocketAsnyc(this, PayloadHeader.LENGTH);
                _socketSyncHelper = new SocketSyncHelper(_socket);
                _socket.OnConnected += _socket_OnConnected;
                _socket.OnClosed += _socket_OnClosed;
            }

            

            // The result is checked only by a debug assertion. Host and port are stored after the
            // call, so HttpHost reflects the new host only once ConnectAsync returns.
            Boolean ret = _socket.ConnectAsync(destHost, destPort);
            System.Diagnostics.Debug.Assert(ret);

            _destHost = destHost;
            _destPort = destPort;
        }

        /// <summary>
        /// Marks the state Initial immediately, queues the user's OnClosed handlers on the
        /// main-thread dispatcher, and then detaches and clears. The detach must happen before
        /// Clear drops the socket reference.
        /// </summary>
        void _socket_OnClosed(SocketError e)
        {
            SetState(STATE.Initial, -1);
            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(
               delegate()
               {
                   _onClosed(e);
               }
               );
            _socket.OnClosed -= _socket_OnClosed;
            Clear();
        }

        /// <summary>
        /// On failure the state returns to Initial so ConnectAsync can be called again. The user
        /// callback is queued on the main-thread dispatcher rather than run on the socket's thread.
        /// </summary>
        void _socket_OnConnected(SocketError e)
        {
            if (SocketError.Success == e) SetState(STATE.Connected, -1);
            else SetState(STATE.Initial, -1);
            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(
                delegate()
                {
                    _onConnected(e);
                }
                );
            _socket.OnConnected -= _socket_OnConnected;
        }

        /// <summary>
        /// Two round trips. CreateSessionInstance sends a zero UInt64 and SDK_VERSION and gets back
        /// a random UInt32. AuthConnection then sends the digest computed from that random value.
        /// Both request types must not exceed PayloadType.AuthConnection in value, or send would
        /// refuse them before AuthPassed. A non-zero status from the first step is returned
        /// unchanged.
        /// </summary>
        public uint AuthConnectionSync(String authPasswd)
        {
           uint ret;
            byte[] payload;
            uint randValue;

            if (_state.Current < STATE.Connected) throw new InvalidOperationException("Connection must be established before authing try!");

            send((UInt16)(PayloadType.CreateSessionInstance),
            delegate(System.IO.BinaryWriter bw)
            {
                PackParser.pack(bw, Convert.ToUInt64(0));
                PackParser.pack(bw, SDK_VERSION);
            },
            out ret, out payload);

            if (ret != 0)
            {
                return ret;
            }

            randValue = 0;
            PackParser.parse(payload, ref randValue);

            byte[] hmacRandom = _authSession.Init(authPasswd, randValue);

            send((UInt16)(PayloadType.AuthConnection),
            delegate(System.IO.BinaryWriter bw)
            {
                // Packs the digest with an explicit offset and length taken from the array itself.
                PackParser.pack(bw, hmacRandom, 0, hmacRandom.Length);
            }, out ret);

            // The state is raised to AuthPassed before GetLocalPeerIp runs, because that request
            // type requires an authenticated connection. SetKey makes all later packets use the
            // derived key.
            if (0 == ret)
            {
                SetState(STATE.AuthPassed, -1);
                _authSession.SetKey();

                uint peerIp; 
                uint myIp;

                // If this lookup fails, the earlier values of _accessFromIp and _isLocalAccess
                // remain.
                uint getRet = GetLocalPeerIp(out peerIp, out myIp);
                if (0 == getRet)
                {
                    _accessFromIp = myIp;
                    // Access counts as remote only when both addresses are non-zero, own IP
                    // differs from the constructor's default, and the two differ. For example, own
                    // 0x0A000005 with peer 0x0A000009 is remote, while equal values are local.
                    if ((0 != myIp && 0 != peerIp) && (myIp != 0x7F000001) && (myIp != peerIp))  
                        _isLocalAccess = false;
                    else
                        _isLocalAccess = true;
                }
            }

            return ret;
        }

        public uint AccessFromIp { get { return _accessFromIp; } }
        public bool IsLocalAccess { get { return _isLocalAccess; } }

        public ICoreEngineOption Option { get { return this; } }
        public ICoreEngineTools Tools { get { return this; } }

        
        /// <summary>
        /// The reply order is server IP then own IP. Both outputs stay 0 on failure.
        /// </summary>
        private uint GetLocalPeerIp(out uint srvIp, out uint myIp)
        {
            srvIp = 0;
            myIp = 0;

            uint ret;
            byte[] payload;
            send((UInt16)PayloadType.GetLocalPeerIp, null, out ret, out payload);
            if (ret == 0)
            {
                UInt32 _srvIp = 0, _myIp = 0;
                PackParser.parse(payload,
                    delegate(System.IO.BinaryReader br)
                    {
                        PackParser.parse(br, out _srvIp);
                        PackParser.parse(br, out _myIp);
                    }
                );
                srvIp = _srvIp;
                myIp = _myIp;
            }

            return ret;
        }

        /// <summary>
        /// Finds the pending request for the async index, and insertData adds this packet's bytes,
        /// returning true only once the result is complete. Then every request registered under
        /// that index is removed, saveResult fills each one on the receiving thread, and their
        /// OnCompleted calls run together on the main-thread dispatcher.
        /// </summary>
        protected void CompleteNPacketsAsyncOp(UInt16 uiAsyncIndex, Func<IAsyncArgs, bool> insertData, Action<IAsyncArgs> saveResult)
        {
            IAsyncArgs _arg = AsyncDispatcher.Instanse.Find(uiAsyncIndex);
            if (insertData(_arg))
            {
                List<IAsyncArgs> args = AsyncDispatcher.Instanse.Remove(uiAsyncIndex);
                foreach (IAsyncArgs arg in args)
                {
                    saveResult(arg);
                }

                AsyncDispatcher.MainThreadDispatcher.BeginInvoke(
                delegate()
                {
                    foreach (IAsyncArgs arg in args)
                    {
                        arg.OnCompleted(this);
                    }
                }
                );
            }
        }

        /// <summary>
        /// A coreIndex of 0 means engine-level traffic, handled here by type. Any other value is
        /// forwarded to the matching user session. The method returns true on every path.
        /// </summary>
        private Boolean OnCallbackProcess(PayloadHeader header, byte[] payloadBuffer, int offset)
        {
            if (0 == header.coreIndex)
            {
                bool ret = true;

                Func<IAsyncArgs, bool> insertData = null;

                ushort type = header.type;
                uint status = header.retVal;
                ushort uiAsyncIndex = header.uiIndex;

                switch (type)
                {
                    // The only engine-level type handled here, so every other type with coreIndex
                    // 0 is ignored.
                    case 0x5064:
                        {
                            // Reassembles one result that may span several packets. The first
                            // packet begins with an Int32 total that counts its own 4 bytes. For
                            // example, a total of 1004 with a 504-byte first packet allocates 1000
                            // bytes and copies 500; a later 500-byte packet brings the offset to
                            // 1000, which completes the result. A non-zero status never completes
                            // it.
                            insertData =
                            delegate(IAsyncArgs arg)
                            {
                                if (0 == status)
                                {
                                    if (null == arg.AsyncBuffer)
                                    {
                                        PayloadParser parser = delegate(System.IO.BinaryReader br)
                                        {
                                            int packSize = br.ReadInt32();
                                            // Malformed first packets leave AsyncBuffer null, and
                                            // the null check just below then reports the result as
                                            // incomplete.
                                            if (packSize < 4 || header.dataLength < 4 || header.dataLength > packSize)
                                                return;
                                            arg.AsyncBuffer = new byte[packSize - 4];
                                            arg.AsyncBufferOffset = br.Read(arg.AsyncBuffer, 0, header.dataLength - 4);
                                        };
                                        PackParser.parse(payloadBuffer, offset, header.dataLength, parser);
                                        if (null == arg.AsyncBuffer)
                                            return false;
                                    }
                                    else
                                    {
                                        // Refuses any packet that would write past the allocated
                                        // buffer; such a packet is dropped, and the result stays
                                        // incomplete.
                                        if (header.dataLength < 0 || header.dataLength > arg.AsyncBuffer.Length - arg.AsyncBufferOffset)
                                            return false;
                                        System.Buffer.BlockCopy(payloadBuffer, offset, arg.AsyncBuffer, arg.AsyncBufferOffset, header.dataLength);
                                        arg.AsyncBufferOffset += header.dataLength;
                                    }

                                    return arg.AsyncBufferOffset == arg.AsyncBuffer.Length;
                                }

                                return false;
                            };

                            // The completed buffer holds a count followed by (path,
                            // ENUM_FOLDER_ATTR) pairs. A repeated path keeps its last attributes.
                            CompleteNPacketsAsyncOp(uiAsyncIndex, insertData,
                            (IAsyncArgs arg) =>
                            {
                                    EnumFileArgs currArg = (EnumFileArgs)arg;

                                    currArg.Files = new Dictionary<string, ENUM_FOLDER_ATTR>();

                                    PackParser.parse(arg.AsyncBuffer, 0, arg.AsyncBuffer.Length,
                                    delegate(System.IO.BinaryReader br)
                                    {
                                        uint count = 0;
                                        PackParser.parse(br, out count);
                                        for (int i = 0; i < count; ++i)
                                        {
                                            string key = null;
                                            PackParser.parse(br, ref key);

                                            ENUM_FOLDER_ATTR value = new ENUM_FOLDER_ATTR();
                                            value.Parse(br);

                                            currArg.Files[key] = value;
                                        }
                                    }
                                    );
                            }
                    );
                        }
                        break;
                }

                return ret;
            }
            else
            {
                ISession session = null;

                // The indexer throws for an unknown coreIndex; the catch turns that into null, so
                // packets for sessions that no longer exist are silently dropped.
                try
                {
                    session = _userSessions[header.coreIndex];
                }
                catch 
                {
                    session = null; 
                }

                if (null != session)
                {
                    session.Callbacks(header, payloadBuffer, offset);
                }
            }

            return true;
        }

        #region COMMAND METHODS

        /// <summary>
        /// Reads a header and reports how many payload bytes follow it. The length check comes
        /// first, so a header with a negative length and type 0 yields 0, not -1.
        /// </summary>
        public int GetDataLen(Byte[] header, int offset)
        {
            PayloadHeader payloadHeader;
            Message.parse(header, offset, out payloadHeader);
            if (payloadHeader.dataLength < 0) return 0;
            if (payloadHeader.type < 1) return -1;
            return payloadHeader.dataLength;
        }

        /// <summary>
        /// Payloads are decrypted with the current session key, which is null before
        /// authentication, and packets that fail are logged and dropped. Types in [0x5000, 0xA000)
        /// are replies: an async index of 0 means no waiting caller, so the reply is only logged.
        /// Otherwise setReply wakes the blocked sender, and replies nobody waits for, such as the
        /// multi-packet enumeration, fall through to OnCallbackProcess. Types outside that range go
        /// there directly. The payload starts PayloadHeader.LENGTH bytes after the header offset.
        /// </summary>
        public void Process(Byte[] packet, int offset)
        {
            PayloadHeader payloadHeader;
            Message.parse(packet, offset, out payloadHeader);

            if (false == Message.decryptPayload(payloadHeader, packet, offset, _authSession.Key))
            {
                LogHelper.Log(string.Format("COREE: {0:X} recv sync type 0x{1:X}, decrypt failed.",
                                        GetHashCode(),
                                        payloadHeader.type), LogType.ERROR);
            }
            else if (payloadHeader.type >= 0x5000 &&
                payloadHeader.type < 0xA000)
            {
                if (0 == payloadHeader.uiIndex)
                {
                    LogHelper.Log(string.Format("COREE: {0:X} recv sync type 0x{1:X}, no need to wakeup caller",
                                        GetHashCode(),
                                        payloadHeader.type), LogType.INFORM);
                }
                else
                {
                    if (false == _socketSyncHelper.setReply(payloadHeader, packet, offset + PayloadHeader.LENGTH))
                    {
                        // This type is expected to miss every sync waiter, so its fall-through is
                        // not logged as an error.
                        if (payloadHeader.type != 0x5064)
                            LogHelper.Log(string.Format("COREE: {0:X} recv sync type 0x{1:X}, wakeup caller failed, try Async complete...",
                                    GetHashCode(),
                                    payloadHeader.type), LogType.ERROR);

                        OnCallbackProcess(payloadHeader, packet, offset + PayloadHeader.LENGTH);
                    }
                    else
                    {
                        LogHelper.Log(string.Format("COREE: {0:X} recv sync type 0x{1:X}, wakeup caller Success",
                                    GetHashCode(),
                                    payloadHeader.type), LogType.SUCCESS);
                    }
                }
            }
            else
            {
                LogHelper.Log(string.Format("COREE: {0:X} recv async type 0x{1:X}",
                                GetHashCode(),
                                payloadHeader.type), LogType.INFORM);

                OnCallbackProcess(payloadHeader, packet, offset + PayloadHeader.LENGTH);
            }
        }

        /// <summary>
        /// Like the sync send, but the helper also returns a session index from the reply. No state
        /// check is made here.
        /// </summary>
        protected internal void sendAuth(UInt16 payloadType, UInt32 sessIndex, PayloadPacker packer, out UInt32 ret, out UInt32 sessionIndex)
        {
            _socketSyncHelper.Send(
                ei => Message.pack(payloadType, ei, sessIndex, _authSession.Key, packer),
                out ret, out sessionIndex);
        }

        /// <summary>
        /// Any type numerically above AuthConnection is refused until AuthPassed. Engine requests
        /// always go out with session index 0.
        /// </summary>
        private void send(UInt16 payloadType, PayloadPacker packer, out UInt32 ret)
        {
            if (payloadType > (UInt16)PayloadType.AuthConnection && _state.Current < STATE.AuthPassed)
                throw new InvalidOperationException("Connection must be authed!");

            LogHelper.Log(string.Format("COREE: {0:X} send sync packet type 0x{1:X}",
                                        GetHashCode(),
                                        payloadType), LogType.INFORM);
            send(payloadType, 0, packer, out ret);
        }

        /// <summary>
        /// No state check is made here; the helper supplies the exchange index ei used to match the
        /// reply, and returns its status through ret.
        /// </summary>
        protected internal void send(UInt16 payloadType, UInt32 sessIndex, PayloadPacker packer, out UInt32 ret)
        {
            _socketSyncHelper.Send(ei => Message.pack(payloadType, ei, sessIndex, _authSession.Key, packer),
                out ret);
        }

        /// <summary>
        /// Same guard and logging as the status-only overload, but it also returns the reply
        /// payload.
        /// </summary>
        private void send(UInt16 payloadType, PayloadPacker packer, out UInt32 ret, out byte[] payload)
        {
            if (payloadType > (UInt16)PayloadType.AuthConnection && _state.Current < STATE.AuthPassed)
                throw new InvalidOperationException("Connection must be authed!");

            LogHelper.Log(string.Format("COREE: {0:X} send sync packet type 0x{1:X}",
                                        GetHashCode(),
                                        payloadType), LogType.INFORM);
            send(payloadType, 0, packer, out ret, out payload);
        }

        protected internal void send(UInt16 payloadType, UInt32 sessIndex, PayloadPacker packer, out UInt32 ret, out byte[] payload)
        {
            _socketSyncHelper.Send(ei => Message.pack(payloadType, ei, sessIndex, _authSession.Key, packer),
                out ret, out payload);
        }

        /// <summary>
        /// Fire-and-forget: same state guard, but nothing waits for a reply.
        /// </summary>
        private void send(UInt16 payloadType, PayloadPacker packer)
        {
            if (payloadType > (UInt16)PayloadType.AuthConnection && _state.Current < STATE.AuthPassed)
                throw new InvalidOperationException("Connection must be authed!");

            LogHelper.Log(string.Format("COREE: {0:X} send async packet type 0x{1:X}",
                                        GetHashCode(),
                                        payloadType), LogType.INFORM);
            send(payloadType, 0, packer);
        }

        protected internal void send(UInt16 payloadType, UInt32 sessIndex, PayloadPacker packer)
        {
            // Packs the async index as 0, so any reply to this packet is only logged by Process.
            _socket.SendAsync(() => Message.pack(payloadType, 0, sessIndex, _authSession.Key, packer));
        }

        /// <summary>
        /// Carries uiAsyncIndex so the reply can be routed through OnCallbackProcess to the request
        /// registered under that index. Returns whatever the socket's SendAsync reports.
        /// </summary>
        protected internal Boolean sendAsync(UInt16 payloadType, UInt32 sessIndex, UInt16 uiAsyncIndex, PayloadPacker packer)
        {
            return _socket.SendAsync(() => Message.pack(payloadType, uiAsyncIndex, sessIndex, _authSession.Key, packer));
        }
        #endregion

    };
};
