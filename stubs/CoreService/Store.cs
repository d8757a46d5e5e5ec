// Stand-in for the local core-engine service, not the real service: the state it keeps in its data folder
// (coreservice.json), the simulated drives, and the files it serves over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syriren.Domain.Coree;

namespace CoreService
{
    /// <summary>A member of a group, as the login server would know it; peers are just this data.</summary>
    public class Account
    {
        public uint Uin;
        public string Id = "";
        public string Password = "";
        public string Ip = "0.0.0.0";
        public uint Group;
        public uint Privilege;
        public byte Level;
        public string Alias = "", Email = "", Intro = "", Nick = "";
        public bool Online, AutoLogin;
        public int StartTime, StopTime, LastTime;

        [JsonIgnore]
        public uint IpValue { get { return Syriren.Net.IPAddress.fromString(Ip); } }
    }

    public class Group
    {
        public uint Uin;
        public string Name = "";
        public uint Privilege;
        public uint MaxUsers;
        public int StartTime, StopTime;
        public string AdminId = "";
    }

    /// <summary>Everything coreservice.json holds; times are seconds since 1970 (UTC).</summary>
    public class ServiceData
    {
        /// <summary>The control password the service starts with, and falls back to when remote control is switched off.</summary>
        public const string DefaultControlPassword = "admin";
        public string ControlPassword = DefaultControlPassword;
        public bool RemoteControl;
        public uint LogLevel = 2;
        public string LogonUser = "LocalSystem";
        public bool UdpMapped;
        public ushort UdpInner, UdpOuter;
        public LocalSettings Settings = new LocalSettings();
        public int V2vPort = 4518;
        /// <summary>Simulated drive ("C:") -> folder of this machine, relative to the data folder or absolute.</summary>
        public Dictionary<string, string> Drives = new Dictionary<string, string>();
        /// <summary>Simulated free bytes of a drive ("C:"), at most what its folder's file system has free.</summary>
        public Dictionary<string, ulong> DriveFree = new Dictionary<string, ulong>();
        public string BoundAccount = "";
        /// <summary>Accounts that signed in on this machine (ListAllAccounts, ClearAccount).</summary>
        public List<string> LocalAccounts = new List<string>();
        public Dictionary<string, string> Bdb = new Dictionary<string, string>();
        public List<Group> Groups = new List<Group>();
        public List<Account> Accounts = new List<Account>();
    }

    public sealed class Store
    {
        public const string FileName = "coreservice.json";
        public const string EventLog = "eventlog/syriren4c.log";

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true, WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true,
        };

        public readonly string Folder;
        public ServiceData Data { get; private set; }

        public Store(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            Load();
        }

        public string PathOf(string relative) { return Path.Combine(Folder, relative); }

        /// <summary>Reads coreservice.json; on first start writes the defaults and the default files.</summary>
        public void Load()
        {
            string file = PathOf(FileName);
            if (File.Exists(file)) Data = JsonSerializer.Deserialize<ServiceData>(File.ReadAllText(file), Options);
            else { Data = Defaults(); Save(); }
            foreach (string drive in Data.Drives.Keys) Directory.CreateDirectory(DriveFolder(drive));
            WriteIfMissing("log/coreservice.log", "");
            WriteIfMissing(EventLog, "");
            WriteIfMissing("eventdes/eventdes_en.txt", string.Join("\r\n", EventTexts.Select(e => "[" + e.Key + "]:" + e.Value[0])) + "\r\n");
            WriteIfMissing("eventdes/eventdes_cn.txt", string.Join("\r\n", EventTexts.Select(e => "[" + e.Key + "]:" + e.Value[1])) + "\r\n");
        }

        public void Save()
        {
            string file = PathOf(FileName);
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(Data, Options));
            File.Move(file + ".tmp", file, true);
        }

        private void WriteIfMissing(string relative, string text)
        {
            string file = PathOf(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (!File.Exists(file)) File.WriteAllText(file, text, Encoding.UTF8);
        }

        /// <summary>The folder behind "C:", "c:\" and the like, or null for a drive that is not mapped.</summary>
        public string DriveFolder(string drive)
        {
            if (string.IsNullOrEmpty(drive) || drive.Length < 2 || drive[1] != ':') return null;
            string key = Data.Drives.Keys.FirstOrDefault(k => string.Equals(k.Substring(0, 2), drive.Substring(0, 2), StringComparison.OrdinalIgnoreCase));
            return key == null ? null : Path.GetFullPath(Path.Combine(Folder, Data.Drives[key]));
        }

        /// <summary>A Windows path ("C:\dir\sub") as a path of this machine inside its drive's folder, or null.</summary>
        public string Resolve(string windowsPath)
        {
            string[] parts = (windowsPath ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            string root = parts.Length == 0 ? null : DriveFolder(parts[0]);
            if (root == null || parts[0].Length != 2 || parts.Skip(1).Any(p => p == "..")) return null;
            return Path.Combine(new[] { root }.Concat(parts.Skip(1).Where(p => p != ".")).ToArray());
        }

        public Account FindUin(uint uin) { return Data.Accounts.Find(a => a.Uin == uin); }
        public Account FindId(string id) { return Data.Accounts.Find(a => string.Equals(a.Id, id, StringComparison.OrdinalIgnoreCase)); }
        public Account FindIp(uint ip) { return Data.Accounts.Find(a => a.IpValue == ip); }
        public Group FindGroup(uint uin) { return Data.Groups.Find(g => g.Uin == uin); }
        public List<Account> Members(uint group) { return Data.Accounts.Where(a => a.Group == group).OrderBy(a => a.Uin).ToList(); }

        /// <summary>Event ids (above 100000, as the event viewer wants) with their English and Chinese texts.</summary>
        public static readonly Dictionary<uint, string[]> EventTexts = new Dictionary<uint, string[]>
        {
            [100001] = new[] { "Core service started on port {_1}", "核心服务已启动，端口 {_1}" },
            [100002] = new[] { "Control password accepted from {_1}", "来自 {_1} 的控制密码验证通过" },
            [100003] = new[] { "Wrong control password from {_1}", "来自 {_1} 的控制密码错误" },
            [100004] = new[] { "{_1} signed in from {_2}", "{_1} 从 {_2} 登录" },
            [100005] = new[] { "{_1} signed out", "{_1} 已退出" },
            [100006] = new[] { "Settings changed: {_1}", "设置已修改：{_1}" },
            [100007] = new[] { "Core service restarted", "核心服务已重启" },
        };

        private static ServiceData Defaults()
        {
            int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            ServiceData data = new ServiceData();
            data.Settings = new LocalSettings
            {
                _encryptType = LocalSettings.EncryptionType.Aes128,
                _udpAllowBegin = 666, _udpAllowEnd = 49152, _dstUpdAllowBegin = 666, _dstUdpAllowEnd = 57344,
            };
            data.Drives["C:"] = "drives/C";
            data.Groups.Add(new Group { Uin = 100, Name = "syriren-lab", Privilege = 0x1C5, MaxUsers = 20, StartTime = now, AdminId = "admin" });
            data.Accounts.Add(new Account { Uin = 1001, Id = "admin", Password = "admin123", Ip = "10.8.0.1", Group = 100, Privilege = 1, Level = 3, Alias = "Administrator", Email = "admin@lab.example", Intro = "Group creator", Nick = "Admin", Online = true, StartTime = now });
            data.Accounts.Add(new Account { Uin = 1002, Id = "alice", Password = "alice123", Ip = "10.8.0.2", Group = 100, Privilege = 8, Level = 2, Alias = "Alice", Nick = "Alice", Online = true, StartTime = now });
            data.Accounts.Add(new Account { Uin = 1003, Id = "bob", Password = "bob123", Ip = "10.8.0.3", Group = 100, Level = 1, Alias = "Bob", Nick = "Bob", StartTime = now });
            data.Accounts.Add(new Account { Uin = 1004, Id = "carol", Password = "carol123", Ip = "10.8.0.4", Group = 100, Level = 1, Alias = "Carol", Nick = "Carol", StartTime = now });
            return data;
        }
    }
}
