// Stand-in for the V2v engine of the local core-engine service, not the real service: what its V2v port keeps in
// the data folder (v2v.json): each member's shares (vfolders of folders, with download/upload passwords), the
// tasks, the finished transfers, the network resources and drive maps, the gateway's auto-send peers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Syriren.Domain.V2v2;

namespace CoreService
{
    /// <summary>The error codes the V2v port answers: the values the modules check (0xFE0000xx), whose low part is
    /// that of 013 CONSTS' 0xFD01xxxx of the same meaning.</summary>
    public static class V2vCode
    {
        public const uint PEER_UNKNOWN = 0xFE000004, INVALID_PARAMETER = 0xFE000005, PASSWORD = 0xFE000006,
            NO_PRIVILEGE = 0xFE000008, FILE_TRANSFERRING = 0xFE00000C, USER_CANCEL = 0xFE00000E,
            FILE_ALREADY_EXISTED = 0xFE00000F, FILE_NOT_EXISTED = 0xFE000010, FILE_OPERATION_FAILED = 0xFE000015,
            INDEX_NOT_EXIST = 0xFE000016, TASK_DISABLED = 0xFE00001B, VFOLDER_NOT_EXIST = 0xFE00001C;
    }

    /// <summary>A shared virtual folder; its items are folders or files, "X:\.." of this machine's drives or
    /// relative to the data folder.</summary>
    public class V2vFolder
    {
        public string Name = "";
        public bool IsPublic, AllowUpload;
        public List<string> Items = new List<string>();
    }

    /// <summary>One member's shares; Inbox is where files sent to it land (relative to the data folder), when sent with
    /// its receive password (RecvAutoPasswd); RecvAuto and NotifyRecvAuto are its auto-receive settings.</summary>
    public class V2vShares
    {
        public string DownloadPasswd = "", UploadPasswd = "", RecvAutoPasswd = "";
        public bool RecvAuto, NotifyRecvAuto;
        public string Inbox = "";
        public List<V2vFolder> Vfolders = new List<V2vFolder>();
    }

    /// <summary>A resource of the network; Busy: files are open on it, so disconnecting asks for force.</summary>
    public class V2vNetResource
    {
        public string Remote = "", User = "", Password = "";
        public bool Busy;
    }

    /// <summary>A connected resource; Local is its drive ("E:") or empty.</summary>
    public class V2vMapping
    {
        public string Local = "", Remote = "";
    }

    /// <summary>A task of a user: its attribute as the protocol packs it (base64), its SEND_TASK_STATUS and last run.</summary>
    public class V2vTaskEntry
    {
        public uint Index;
        public string Owner = "";
        public string Attr = "";
        public ushort State;
        public long LastRun;

        public TaskAttribute GetAttribute()
        {
            TaskAttribute a = null;
            Syriren.Net.PackParser.parse(Convert.FromBase64String(Attr), br => a = TaskAttribute.Parse(br));
            return a;
        }

        public void SetAttribute(TaskAttribute value)
        {
            Attr = Convert.ToBase64String(Syriren.Net.PackParser.pack(bw => value.Pack(bw)));
        }
    }

    /// <summary>A finished transfer of a user.</summary>
    public class V2vHistory
    {
        public string Owner = "";
        public TRANS_SESSION_INDEX Index = new TRANS_SESSION_INDEX();
        public COMPLETED_FILE_CONTENT Content = new COMPLETED_FILE_CONTENT();
    }

    public class V2vData
    {
        public string TaskSavePath = @"C:\SyrirenTask";
        public bool TaskModuleEnabled = true, TimeFirst;
        public uint LastTask;
        public Dictionary<string, V2vShares> Shares = new Dictionary<string, V2vShares>(StringComparer.OrdinalIgnoreCase);
        public List<V2vNetResource> NetResources = new List<V2vNetResource>();
        public List<V2vMapping> Mappings = new List<V2vMapping>();
        public List<V2vTaskEntry> Tasks = new List<V2vTaskEntry>();
        public List<V2vHistory> History = new List<V2vHistory>();
        /// <summary>Account ids the gateway sends to.</summary>
        public List<string> AutoSendPeers = new List<string>();
    }

    public partial class V2vServer
    {
        public const string DataFile = "v2v.json";
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true, WriteIndented = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true,
        };

        public Store Store;
        /// <summary>The lock of Store's data (the accounts).</summary>
        public object StoreLock = new object();
        /// <summary>Held while V2v data or transfers change.</summary>
        private readonly object _lock = new object();
        private V2vData _data;

        public V2vData Data
        {
            get
            {
                lock (_lock)
                {
                    if (_data == null) LoadData();
                    return _data;
                }
            }
        }

        private void LoadData()
        {
            string file = Store.PathOf(DataFile);
            if (File.Exists(file)) _data = JsonSerializer.Deserialize<V2vData>(File.ReadAllText(file), Options);
            else { _data = Defaults(); SaveData(); }
            _data.Shares = new Dictionary<string, V2vShares>(_data.Shares, StringComparer.OrdinalIgnoreCase);
        }

        internal void SaveData()
        {
            lock (_lock)
            {
                string file = Store.PathOf(DataFile);
                File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(_data, Options));
                File.Move(file + ".tmp", file, true);
            }
        }

        /// <summary>bob shares a public folder (two files and a subfolder) and a private one, carol a public one;
        /// two network resources, one with files open on it.</summary>
        private V2vData Defaults()
        {
            V2vData data = new V2vData();
            WriteSample("peers/bob/Public/report.txt", 64 * 1024);
            WriteSample("peers/bob/Public/movie.avi", 1024 * 1024);
            WriteSample("peers/bob/Public/docs/readme.txt", 2000);
            WriteSample("peers/bob/Private/plan.txt", 5000);
            WriteSample("peers/carol/Public/notes.txt", 3000);
            data.Shares["bob"] = new V2vShares
            {
                DownloadPasswd = "bob-private", UploadPasswd = "bob-upload", RecvAutoPasswd = "bob-recv", Inbox = "peers/bob/Received",
                Vfolders =
                {
                    new V2vFolder { Name = "Public", IsPublic = true, Items = { "peers/bob/Public" } },
                    new V2vFolder { Name = "Private", AllowUpload = true, Items = { "peers/bob/Private" } },
                },
            };
            data.Shares["carol"] = new V2vShares
            {
                DownloadPasswd = "carol-private", UploadPasswd = "carol-upload", RecvAutoPasswd = "carol-recv", Inbox = "peers/carol/Received",
                Vfolders = { new V2vFolder { Name = "Public", IsPublic = true, Items = { "peers/carol/Public" } } },
            };
            data.NetResources.Add(new V2vNetResource { Remote = @"\\fileserver\docs" });
            data.NetResources.Add(new V2vNetResource { Remote = @"\\fileserver\media", User = "media", Password = "media123", Busy = true });
            data.AutoSendPeers.AddRange(new[] { "bob", "carol" });
            return data;
        }

        private void WriteSample(string relative, int size)
        {
            string file = Store.PathOf(relative);
            if (File.Exists(file)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            StringBuilder text = new StringBuilder(size + 80);
            for (int line = 0; text.Length < size; line++) text.AppendFormat("{0} line {1}\n", Path.GetFileName(relative), line);
            File.WriteAllText(file, text.ToString(0, size));
        }

        /// <summary>A member's shares, made empty on first use; its inbox is peers/&lt;id&gt;/Received.</summary>
        internal V2vShares SharesOf(string id)
        {
            V2vShares shares;
            if (!Data.Shares.TryGetValue(id, out shares))
                Data.Shares[id] = shares = new V2vShares { Inbox = "peers/" + id + "/Received" };
            return shares;
        }

        /// <summary>A share item or a Windows path of this machine as a path here, or null.</summary>
        internal string HostPath(string item)
        {
            if (item.Length >= 2 && item[1] == ':') return Store.Resolve(item);
            if (Path.IsPathRooted(item) || item.Split('/', '\\').Contains("..")) return null;
            return Store.PathOf(item.Replace('\\', '/'));
        }
    }
}
