using System;
using System.IO;
using Syriren.Net;

namespace Syriren
{
    public class UserInfo
    {
        public enum QueryType : byte { Id = 0, Ip = 1, Uin = 2 }

        public uint _uin;
        public uint _ip;
        public string _id = "";
        public uint _privilege;
        public byte _type;
        public uint _groupUin;
        public byte _trustLevel;
        public byte _subsize;
        public byte _validSubsize;
        public int _startTime;
        public int _stopTime;
        public int _lastTime;
        public byte _state;
        public string _email = "";
        public string _intro = "";
        public string _nickName = "";

        /// <summary>[u32 uin][u32 ip][str id][u32 privilege][u8 type][u32 group][u8 trust][u8 subsize][u8 valid subsize]
        /// [i32 start][i32 stop][i32 last][u8 state][str email][str intro][str nick]</summary>
        public void parser(BinaryReader br)
        {
            PackParser.parse(br, out _uin);
            PackParser.parse(br, out _ip);
            PackParser.parse(br, ref _id);
            PackParser.parse(br, out _privilege);
            PackParser.parse(br, out _type);
            PackParser.parse(br, out _groupUin);
            PackParser.parse(br, out _trustLevel);
            PackParser.parse(br, out _subsize);
            PackParser.parse(br, out _validSubsize);
            PackParser.parse(br, out _startTime);
            PackParser.parse(br, out _stopTime);
            PackParser.parse(br, out _lastTime);
            PackParser.parse(br, out _state);
            PackParser.parse(br, ref _email);
            PackParser.parse(br, ref _intro);
            PackParser.parse(br, ref _nickName);
        }
    }

    public class GroupInfo
    {
        public uint Uin;
        public string Name = "";
        public uint Privilege;
        public uint MaxUsers;
        public uint CurrentUsers;
        public int StartTime;
        public int StopTime;
        public string AdminEmail = "";
        public string AdminIntro = "";
        public string AdminId = "";

        /// <summary>[u32 uin][str name][u32 privilege][u32 max][u32 current][i32 start][i32 stop][str email][str intro][str admin id]</summary>
        public void parser(BinaryReader br)
        {
            PackParser.parse(br, out Uin);
            PackParser.parse(br, ref Name);
            PackParser.parse(br, out Privilege);
            PackParser.parse(br, out MaxUsers);
            PackParser.parse(br, out CurrentUsers);
            PackParser.parse(br, out StartTime);
            PackParser.parse(br, out StopTime);
            PackParser.parse(br, ref AdminEmail);
            PackParser.parse(br, ref AdminIntro);
            PackParser.parse(br, ref AdminId);
        }
    }

    /// <summary>The bits of a group's privilege word.</summary>
    public static class GroupInfoHelper
    {
        public const uint REGABLE = 0x1, PAYED = 0x2, GW_REGABLE = 0x4, WOC = 0x8, APP_RESTRICTED = 0x10, FILTERABLE = 0x20,
            GW_NATABLE = 0x40, V2VABLE = 0x80, V2V_TASKABLE = 0x100, IMABLE = 0x200, VNCABLE = 0x400, FIREWALLABLE = 0x800,
            CENTER_CONTROLLABLE = 0x1000;

        public static bool IsRegable(uint privilege) { return (privilege & REGABLE) != 0; }
        public static bool IsPayed(uint privilege) { return (privilege & PAYED) != 0; }
        public static bool IsGwRegable(uint privilege) { return (privilege & GW_REGABLE) != 0; }
        public static bool IsWoc(uint privilege) { return (privilege & WOC) != 0; }
        public static bool IsAppRestricted(uint privilege) { return (privilege & APP_RESTRICTED) != 0; }
        public static bool IsFilterable(uint privilege) { return (privilege & FILTERABLE) != 0; }
        public static bool IsGwNatable(uint privilege) { return (privilege & GW_NATABLE) != 0; }
        public static bool IsV2vable(uint privilege) { return (privilege & V2VABLE) != 0; }
        public static bool IsV2vTaskable(uint privilege) { return (privilege & V2V_TASKABLE) != 0; }
        public static bool IsIMable(uint privilege) { return (privilege & IMABLE) != 0; }
        public static bool IsVncable(uint privilege) { return (privilege & VNCABLE) != 0; }
        public static bool IsFirewallable(uint privilege) { return (privilege & FIREWALLABLE) != 0; }
        public static bool IsCenterControllable(uint privilege) { return (privilege & CENTER_CONTROLLABLE) != 0; }
    }

    public static class UserHelper
    {
        /// <summary>The bits of a member's privilege word; the creator may do everything.</summary>
        public static class Privilege
        {
            public const uint CREATOR = 0x1, EDIT_RSET = 0x2, EDIT_FIREWALL = 0x4, EDIT_INFO = 0x8, EDIT_SUBNET = 0x10, BIND_MAC = 0x20;

            public static bool CanEditRset(uint privilege) { return Has(privilege, EDIT_RSET); }
            public static bool CanEditFirewall(uint privilege) { return Has(privilege, EDIT_FIREWALL); }
            public static bool CanEditInfo(uint privilege) { return Has(privilege, EDIT_INFO); }
            public static bool CanEditSubnet(uint privilege) { return Has(privilege, EDIT_SUBNET); }
            public static bool CanBindMac(uint privilege) { return Has(privilege, BIND_MAC); }

            private static bool Has(uint privilege, uint bit) { return (privilege & (CREATOR | bit)) != 0; }
        }
    }
}
