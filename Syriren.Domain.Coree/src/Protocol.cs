/*
 * Defines the core engine's request and packet codes, its result constants and the records that
 * cross the wire with it. Each record with a parse or pack method reads or writes its fields
 * through PackParser in one fixed order. The AsyncArgs subclasses carry a request's inputs in
 * public fields and take its answer through SaveResult. Session holds the callback and the id and
 * index of one user session, set by separate calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syriren.Net;

namespace Syriren.Domain.Coree
{
    /// <summary>
    /// Requests of the core engine itself. The service answers a request with type 0x5000 + request, the
    /// EnumFile listing (0x64) coming back as 0x5064 packets.
    /// </summary>
    public enum PayloadType : ushort
    {
        /// <summary>
        /// Each later member takes the next value: AuthConnection is 2 and SetAuthPasswd 33.
        /// Inserting a member here renumbers every request after it. For example, GetVersion is 7,
        /// so its reply arrives as 0x5007.
        /// </summary>
        CreateSessionInstance = 1,
        AuthConnection,
        GetLocalPeerIp,
        GetBindedAccount,
        GetLoginedUins,
        IsAutoLogin,
        GetVersion,
        GetBuildVersion,
        GetNetworkInfo,
        GetServerCfg,
        NotifyIcon,
        Restart,
        Uin2IdIp,
        Id2UinIp,
        Ip2IdUin,
        ListLogFiles,
        GetDiskSize,
        CreateFolder,
        ListAllAccounts,
        ClearAccount,
        BdbGet,
        BdbPut,
        GetLogLevel,
        SetLogLevel,
        GetSettings,
        SetSettings,
        GetUdpPortMapping,
        SetUdpPortMapping,
        GetLogonUser,
        SetLogonUser,
        IsRemoteControlEnabled,
        EnableRemoteControl,
        SetAuthPasswd,
        EnumFile = 0x64,
    }

    /// <summary>
    /// Packets of a user session (the header's coreIndex names the session). Requests are answered with type
    /// 0x5000 + request; what the login server pushes uses types from 0xA000 up, outside the reply range.
    /// </summary>
    public sealed class PacketType
    {
        /// <summary>
        /// The 0x01xx values are requests, answered as 0x51xx; PT_QUERY_USER 0x0105 comes back as
        /// 0x5105. PT_LINGIN_FINISH here and PT_LOGIN_FINISH below are different codes, one a
        /// request and one a push.
        /// </summary>
        public const ushort PT_LIGIN = 0x0101;
        public const ushort PT_LINGIN_FINISH = 0x0102;
        public const ushort PT_LOGIN_OUT = 0x0103;
        public const ushort PT_USER_ONLINE = 0x0104;
        public const ushort PT_QUERY_USER = 0x0105;
        public const ushort PT_QUERY_GINFO = 0x0106;
        public const ushort PT_QUERY_UINS_IN_GROUP = 0x0107;
        public const ushort PT_GET_NAME = 0x0108;
        public const ushort PT_ECHO = 0x0109;
        public const ushort PT_CHG_USER_INFO = 0x010A;

        /// <summary>
        /// These start at 0xA000, above every 0x5000-based reply built from the requests here, so a
        /// push is never read as a reply.
        /// </summary>
        public const ushort PT_LOGIN_FINISH = 0xA001;
        public const ushort PT_USER_INFO = 0xA002;
        public const ushort PT_GROUP_INFO = 0xA003;
        public const ushort PT_UINS_IN_GROUP = 0xA004;
        public const ushort PT_APP_NOTIFY = 0xA005;
        public const ushort PT_EVENT_NOTICE = 0xA006;
        public const ushort PT_UPDATE_ACS_CONFIG_NOTIFY = 0xA007;
        public const ushort PT_URGENT = 0xA008;
        /// <summary>A member of the group went on- or offline: [u32 uin][bool online].</summary>
        public const ushort PT_PEER_ONLINE_CHGED = 0xA009;
    }

    public enum VNLP_OP : ushort
    {
        /// <summary>
        /// A trial-group request is a session packet; TrialGroupArgs carries its inputs and
        /// results.
        /// </summary>
        TRIAL_GROUP = 0x0110,
    }

    public enum VNC_OP : ushort
    {
        /// <summary>
        /// This value lies in the 0xA0xx range that PacketType uses for pushed packets.
        /// </summary>
        OP_TRIAL_GROUP_REP = 0xA010,
    }

    public sealed class ErrorCode
    {
        public const uint SL_SUCCESS = 0;
        /// <summary>
        /// This differs from LocalApp.ERROR_FAILED (0xFFFFFFFF), so the two results can be told
        /// apart.
        /// </summary>
        public const uint SL_NOT_IMPL = 0xFFFFFFFE;
    }

    public sealed class RC
    {
        public const uint OK = 0;
    }

    public sealed class CORE_RET_VAL
    {
        public const uint SUCCESS = 0;
    }

    public static class Passwd
    {
        /// <summary>
        /// Null and empty are refused, as is anything longer than 31 characters. A 31-character
        /// password passes and a 32-character one does not.
        /// </summary>
        public static bool IsLegal(string passwd)
        {
            return !string.IsNullOrEmpty(passwd) && passwd.Length <= 31;
        }
    }

    /// <summary>An account id; a null or empty one is refused.</summary>
    public class Id
    {
        private readonly string _id;

        /// <summary>
        /// The check runs before the field is set, so an Id object never holds an empty value;
        /// ToString returns the text unchanged.
        /// </summary>
        public Id(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException("Illegal id", "id");
            _id = id;
        }

        public override string ToString() { return _id; }
    }

    /// <summary>
    /// Until SetSession is called, Id is null and Index is 0. The callback is set on its own
    /// through SetCallback, and either call can come first.
    /// </summary>
    internal class Session : ISession
    {
        private OnAsyncPacketReceived _callbacks;

        public void SetCallback(OnAsyncPacketReceived callbacks) { _callbacks = callbacks; }

        public void SetSession(string id, uint index)
        {
            Id = id;
            Index = index;
        }

        public OnAsyncPacketReceived Callbacks { get { return _callbacks; } }
        public uint Index { get; private set; }
        public string Id { get; private set; }
    }

    public class LocalSettings
    {
        public enum EncryptionType : byte { None = 0, Aes128, Aes256 }

        public EncryptionType _encryptType;
        public bool _gatewayEnabled;
        public bool _onlyUseTcp;
        public ushort _udpAllowBegin;
        public ushort _udpAllowEnd;
        public ushort _dstUpdAllowBegin;
        public ushort _dstUdpAllowEnd;

        /// <summary>
        /// Fields are read in the same order that pack writes them. Moving a field in one method
        /// without the other shifts every later field. The encryption byte is cast without a range
        /// check.
        /// </summary>
        public void parse(BinaryReader br)
        {
            byte type;
            PackParser.parse(br, out type);
            _encryptType = (EncryptionType)type;
            PackParser.parse(br, ref _gatewayEnabled);
            PackParser.parse(br, ref _onlyUseTcp);
            PackParser.parse(br, ref _udpAllowBegin);
            PackParser.parse(br, ref _udpAllowEnd);
            PackParser.parse(br, ref _dstUpdAllowBegin);
            PackParser.parse(br, ref _dstUdpAllowEnd);
        }

        public void pack(BinaryWriter bw)
        {
            PackParser.pack(bw, (byte)_encryptType);
            PackParser.pack(bw, _gatewayEnabled);
            PackParser.pack(bw, _onlyUseTcp);
            PackParser.pack(bw, _udpAllowBegin);
            PackParser.pack(bw, _udpAllowEnd);
            PackParser.pack(bw, _dstUpdAllowBegin);
            PackParser.pack(bw, _dstUdpAllowEnd);
        }
    }

    public class LogFileInfo
    {
        public string _name;
        public uint _size;
        public DateTime _date;

        /// <summary>[str name][u32 size][i64 FILETIME, UTC]</summary>
        public void parse(BinaryReader br)
        {
            PackParser.parse(br, ref _name);
            PackParser.parse(br, out _size);
            // The eight bytes are read directly rather than through PackParser. FromFileTimeUtc
            // counts 100 ns ticks and throws ArgumentOutOfRangeException for a negative value. The
            // result is converted to local time.
            _date = DateTime.FromFileTimeUtc(br.ReadInt64()).ToLocalTime();
        }
    }

    public class VNS_PUNCH_INFO
    {
        public uint public_udp_addr;
        public ushort public_udp_port;
        public uint local_udp_addr;
        public ushort local_udp_port;
        public bool upnp;
        public bool port_mapping;
        public byte nat_type;
        public bool biz_trans;
        public bool dstip_related;
        public bool ip_pool;
        public bool same_port;
        public bool static_ip;
        public bool check_sum;
        public byte delta_type;
        public uint delta_value;
        public uint plusx_value;
        public byte ttl;
        /// <summary>
        /// The array is created with four slots, and parse fills exactly that many in place.
        /// </summary>
        public ushort[] tcp_ports = new ushort[4];

        public void parse(BinaryReader br)
        {
            PackParser.parse(br, out public_udp_addr);
            PackParser.parse(br, ref public_udp_port);
            PackParser.parse(br, out local_udp_addr);
            PackParser.parse(br, ref local_udp_port);
            PackParser.parse(br, ref upnp);
            PackParser.parse(br, ref port_mapping);
            PackParser.parse(br, out nat_type);
            PackParser.parse(br, ref biz_trans);
            PackParser.parse(br, ref dstip_related);
            PackParser.parse(br, ref ip_pool);
            PackParser.parse(br, ref same_port);
            PackParser.parse(br, ref static_ip);
            PackParser.parse(br, ref check_sum);
            PackParser.parse(br, out delta_type);
            PackParser.parse(br, out delta_value);
            PackParser.parse(br, out plusx_value);
            PackParser.parse(br, out ttl);
            // The loop bound comes from the array, so a resized tcp_ports changes how many bytes
            // are consumed.
            for (int i = 0; i < tcp_ports.Length; i++) PackParser.parse(br, ref tcp_ports[i]);
        }
    }

    /// <summary>The service's server configuration; nothing of it is read yet.</summary>
    public class VNC_SERVER_CFG
    {
        /// <summary>
        /// Nothing is read, so the reader's position is unchanged on return.
        /// </summary>
        public void parse(BinaryReader br)
        {
        }
    }

    public class ENUM_FOLDER_ATTR
    {
        /// <summary>Win32 attributes (0x10 a folder); for a root, the drive type in the high 16 bits.</summary>
        public UInt32 Attr;
        /// <summary>Last write time as a FILETIME.</summary>
        public Int64 FileTime;
        public UInt64 FileSize;

        /// <summary>
        /// FileTime is read as a raw eight-byte value between the two PackParser fields, in the
        /// order Attr, FileTime, FileSize.
        /// </summary>
        public void Parse(BinaryReader br)
        {
            PackParser.parse(br, out Attr);
            FileTime = br.ReadInt64();
            PackParser.parse(br, ref FileSize);
        }
    }

    /// <summary>EnumFileSystem: Match "" lists the drives, "&lt;folder&gt;\*" a folder's entries.</summary>
    public class EnumFileArgs : AsyncArgs
    {
        public string Match;
        public Dictionary<string, ENUM_FOLDER_ATTR> Files;
    }

    public class GetUserInfoArgs : AsyncArgs
    {
        /// <summary>
        /// The QueryType enum is referenced here but not shown.
        /// </summary>
        public UserInfo.QueryType Type;
        public uint Uin;
        public string Id;
        public uint Ip;
        /// <summary>
        /// Info stays null until SaveResult runs, and only SaveResult can set it.
        /// </summary>
        public UserInfo Info { get; private set; }

        public void SaveResult(UserInfo info) { Info = info; }
    }

    public class GetGroupInfoArgs : AsyncArgs
    {
        public string Name;
        public GroupInfo Info { get; private set; }

        public void SaveResult(GroupInfo info) { Info = info; }
    }

    public class GetGroupMembersArgs : AsyncArgs
    {
        public uint Uin;
        public uint Start;
        public uint Cookie;
        public bool ToEnd { get; private set; }
        /// <summary>
        /// Until SaveResult runs, ToEnd is false and Members is null. SaveResult stores the given
        /// dictionary itself, so later changes to it show through here.
        /// </summary>
        public Dictionary<uint, byte> Members { get; private set; }

        public void SaveResult(bool toEnd, Dictionary<uint, byte> members)
        {
            ToEnd = toEnd;
            Members = members;
        }
    }

    /// <summary>The online list: [u32 n] n x ([u32 uin][u32 count of sessions] sessions x [u32 index][u8 status][u32 ip][u16 port][u32 staticIp][u16 staticPort]).</summary>
    public class GetOnlinesAsyncArgs : AsyncArgs
    {
        public byte[] Result { get; private set; }

        /// <summary>
        /// Copies into a new array, so the caller may reuse buffer afterwards. For example, offset
        /// 48 and length 10 make Result hold buffer[48] through buffer[57]. A negative value or a
        /// range past the buffer's end makes BlockCopy throw.
        /// </summary>
        public void SaveResult(byte[] buffer, int offset, int length)
        {
            Result = new byte[length];
            Buffer.BlockCopy(buffer, offset, Result, 0, length);
        }
    }

    public class TrialGroupArgs : AsyncArgs
    {
        public string AdminId;
        public string Email;
        public string Suffix;
        public uint Uin { get; private set; }
        public string AdminPasswd { get; private set; }

        /// <summary>
        /// Uin and AdminPasswd keep their defaults, 0 and null, until this runs.
        /// </summary>
        public void SaveResult(uint uin, string adminPasswd)
        {
            Uin = uin;
            AdminPasswd = adminPasswd;
        }
    }

    public class UpdownUserArgs : AsyncArgs { }
    public class GetGroupPrivateArgs : AsyncArgs { }
    public class SyrirenPingResponseArgs : EventArgs { }

    // Types that only interface signatures name; nothing reads them yet.
    public class Address { }
    public class Tunnel { public class BASE { } }
    public class Firewall { public class Rule { } }
    public class SubnetInfo { }
    public class ETH_MAC { }

    /// <summary>What the member list needs of a signed-in account.</summary>
    public interface IAccountController : IBasic, ILned, ISned
    {
    }
}
