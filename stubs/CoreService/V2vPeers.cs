// Stand-in for the V2v engine of the local core-engine service, not the real service: the peers' shares (browse,
// passwords, sizes, download, upload), this user's own shares, files sent to peers and the gateway's auto-send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syriren.Domain.V2v2;
using Syriren.Net;

namespace CoreService
{
    public partial class V2vServer
    {
        /// <summary>The shares of peer ip as the user sees them (ip 0: the user's own), or null for an unknown peer.</summary>
        private V2vShares PeerShares(V2vClient c, uint ip, out string peer)
        {
            peer = ip == 0 ? c.Id : FindPeer(c.Id, ip);
            return peer == null ? null : SharesOf(peer);
        }

        private static V2vFolder FindFolder(V2vShares shares, string name)
        {
            return shares.Vfolders.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A path inside a vfolder ("item[\sub..]") as a path here, or null; "" is the vfolder itself.</summary>
        private string InFolder(V2vFolder folder, string path)
        {
            string[] parts = (path ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Contains("..")) return null;
            string item = folder.Items.FirstOrDefault(i => string.Equals(WindowsName(i), parts[0], StringComparison.OrdinalIgnoreCase));
            string root = item == null ? null : HostPath(item);
            return root == null ? null : Path.Combine(new[] { root }.Concat(parts.Skip(1)).ToArray());
        }

        /// <summary>"vfolder\path", or a path inside any of the vfolders, as a path here that exists, or null.</summary>
        private string Locate(V2vShares shares, string path)
        {
            string[] parts = (path ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            V2vFolder named = parts.Length == 0 ? null : FindFolder(shares, parts[0]);
            IEnumerable<string> found = (named != null ? new[] { InFolder(named, string.Join("\\", parts.Skip(1))) } : new string[0])
                .Concat(shares.Vfolders.Select(f => InFolder(f, path)));
            return found.FirstOrDefault(p => p != null && (File.Exists(p) || Directory.Exists(p)));
        }

        /// <summary>Opens a vfolder for reading: 0, or unknown peer, vfolder or wrong download password.</summary>
        private uint OpenFolder(V2vClient c, uint ip, string vfolder, string passwd, out V2vFolder folder)
        {
            string peer;
            V2vShares shares = PeerShares(c, ip, out peer);
            folder = shares == null ? null : FindFolder(shares, vfolder);
            if (shares == null) return V2vCode.PEER_UNKNOWN;
            if (folder == null) return V2vCode.VFOLDER_NOT_EXIST;
            if (!folder.IsPublic && ip != 0 && passwd != shares.DownloadPasswd) return V2vCode.PASSWORD;
            return 0;
        }

        private static void PackEntry(BinaryWriter bw, string name, string path)
        {
            bool dir = Directory.Exists(path);
            PackParser.pack(bw, name);
            PackParser.pack(bw, dir ? 0x10u : 0x20u);
            PackParser.pack(bw, (dir ? Directory.GetLastWriteTimeUtc(path) : File.GetLastWriteTimeUtc(path)).ToFileTimeUtc());
            PackParser.pack(bw, dir ? 0UL : (ulong)new FileInfo(path).Length);
        }

        private uint BrowserVfolder(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string peer;
            lock (_lock)
            {
                V2vShares shares = PeerShares(c, U32(br), out peer);
                if (shares == null) return V2vCode.PEER_UNKNOWN;
                PackParser.pack(bw, (uint)shares.Vfolders.Count);
                foreach (V2vFolder f in shares.Vfolders) { PackParser.pack(bw, f.Name); new VFOLDER_ATTRIBUTE { IsPublic = f.IsPublic, AllowUpload = f.AllowUpload }.Pack(bw); }
            }
            return 0;
        }

        private uint BrowserFiles(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            string vfolder = Str(br), path = Str(br), passwd = Str(br);
            lock (_lock)
            {
                V2vFolder folder;
                uint ret = OpenFolder(c, ip, vfolder, passwd, out folder);
                if (ret != 0) return ret;
                List<KeyValuePair<string, string>> entries;
                if (string.IsNullOrEmpty(path.Trim('\\')))
                    entries = folder.Items.Select(i => new KeyValuePair<string, string>(WindowsName(i), HostPath(i)))
                        .Where(e => e.Value != null && (File.Exists(e.Value) || Directory.Exists(e.Value))).ToList();
                else
                {
                    string dir = InFolder(folder, path);
                    if (dir == null || !Directory.Exists(dir)) return V2vCode.FILE_NOT_EXISTED;
                    entries = Directory.GetFileSystemEntries(dir).OrderBy(e => e).Select(e => new KeyValuePair<string, string>(Path.GetFileName(e), e)).ToList();
                }
                PackParser.pack(bw, (uint)entries.Count);
                foreach (KeyValuePair<string, string> e in entries) PackEntry(bw, e.Key, e.Value);
            }
            return 0;
        }

        /// <summary>Starts a transfer for each path (all must exist) into the save path (the default when empty).</summary>
        private uint PeerDownload(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            string vfolder = Str(br);
            string[] paths = null;
            PackParser.parse(br, ref paths);
            string passwd = Str(br), savePath = Str(br);
            if (string.IsNullOrEmpty(savePath)) savePath = SavePath;
            List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            lock (_lock)
            {
                V2vFolder folder;
                uint ret = OpenFolder(c, ip, vfolder, passwd, out folder);
                if (ret != 0) return ret;
                foreach (string path in paths)
                {
                    string source = InFolder(folder, path);
                    if (source == null || !File.Exists(source) && !Directory.Exists(source)) return V2vCode.FILE_NOT_EXISTED;
                    files.Add(new KeyValuePair<string, string>(savePath.TrimEnd('\\') + "\\" + WindowsName(path), source));
                }
            }
            PackParser.pack(bw, (uint)files.Count);
            foreach (KeyValuePair<string, string> file in files)
            {
                string target = Store.Resolve(file.Key);
                if (target == null) return V2vCode.INVALID_PARAMETER;
                TRANS_SESSION_INDEX index = new TRANS_SESSION_INDEX { filePath = file.Key, peerIp = ip == 0 ? c.Ip : ip, selfIp = c.Ip, sendSessIndex = NextSend() };
                StartTransfer(c.Id, index, false, file.Value, target, null, 0);
                index.Pack(bw);
            }
            return 0;
        }

        /// <summary>TryPm 3 checks the upload password, any other the private (download) one.</summary>
        private uint PeerCheckPasswd(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            string vfolder = Str(br), passwd = Str(br);
            byte tryPm;
            PackParser.parse(br, out tryPm);
            string peer;
            lock (_lock)
            {
                V2vShares shares = PeerShares(c, ip, out peer);
                if (shares == null) return V2vCode.PEER_UNKNOWN;
                return passwd == (tryPm == 3 ? shares.UploadPasswd : shares.DownloadPasswd) ? 0 : V2vCode.PASSWORD;
            }
        }

        private uint PeerCheckVolumeSize(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            string vfolder = Str(br), peer;
            string root;
            lock (_lock)
            {
                V2vShares shares = PeerShares(c, ip, out peer);
                if (shares == null) return V2vCode.PEER_UNKNOWN;
                V2vFolder folder = FindFolder(shares, vfolder);
                if (folder == null) return V2vCode.VFOLDER_NOT_EXIST;
                root = folder.Items.Select(HostPath).FirstOrDefault(p => p != null && Directory.Exists(p)) ?? Store.Folder;
            }
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(root)));
            PackParser.pack(bw, (ulong)drive.TotalSize);
            PackParser.pack(bw, (ulong)drive.AvailableFreeSpace);
            return 0;
        }

        /// <summary>0xFE000004 when a path is not (or no longer) there, as the download dialog reads it.</summary>
        private uint PeerGetFileSize(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            string[] paths = null;
            PackParser.parse(br, ref paths);
            string peer;
            ulong size = 0;
            lock (_lock)
            {
                V2vShares shares = PeerShares(c, ip, out peer);
                if (shares == null) return V2vCode.PEER_UNKNOWN;
                foreach (string path in paths)
                {
                    string found = Locate(shares, path);
                    if (found == null) return V2vCode.PEER_UNKNOWN;
                    size += SizeOf(found);
                }
            }
            PackParser.pack(bw, size);
            return 0;
        }

        /// <summary>A file of this machine into a peer's vfolder that allows uploads, with its upload password.</summary>
        private uint Upload(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            string file = Str(br), uiPath = Str(br), passwd = Str(br), targetPath = Str(br);
            string peer, target;
            lock (_lock)
            {
                V2vShares shares = PeerShares(c, ip, out peer);
                if (shares == null) return V2vCode.PEER_UNKNOWN;
                string[] parts = targetPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                V2vFolder folder = parts.Length == 0 ? null : FindFolder(shares, parts[0]);
                if (folder == null) return V2vCode.VFOLDER_NOT_EXIST;
                if (!folder.AllowUpload) return V2vCode.NO_PRIVILEGE;
                if (ip != 0 && passwd != shares.UploadPasswd) return V2vCode.PASSWORD;
                // the vfolder itself is its first folder; a path inside it is resolved as browsing resolves it
                string dir = parts.Length == 1 ? folder.Items.Select(HostPath).FirstOrDefault(p => p != null && Directory.Exists(p))
                    : InFolder(folder, string.Join("\\", parts.Skip(1)));
                if (dir == null || !Directory.Exists(dir)) return V2vCode.FILE_NOT_EXISTED;
                target = Path.Combine(dir, WindowsName(file));
            }
            string source = Store.Resolve(file);
            if (source == null || !File.Exists(source) && !Directory.Exists(source)) return V2vCode.FILE_NOT_EXISTED;
            StartTransfer(c.Id, new TRANS_SESSION_INDEX { filePath = file, peerIp = ip, selfIp = c.Ip, sendSessIndex = NextSend() }, true, source, target, null, 0);
            return 0;
        }

        // ---- own shares ----

        /// <summary>A file or folder of this machine that exists, as the item kept ("C:\.."), or null.</summary>
        private string LocalItem(string file)
        {
            string path = Store.Resolve(file);
            return path != null && (File.Exists(path) || Directory.Exists(path)) ? file.TrimEnd('\\') : null;
        }

        private uint ChangeShares(V2vClient c, Func<V2vShares, uint> change)
        {
            lock (_lock)
            {
                uint ret = change(SharesOf(c.Id));
                if (ret == 0) SaveData();
                return ret;
            }
        }

        private uint Share(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string file = Str(br), vfolder = Str(br);
            return ChangeShares(c, s =>
            {
                V2vFolder folder = FindFolder(s, vfolder);
                string item = LocalItem(file);
                if (folder == null) return V2vCode.VFOLDER_NOT_EXIST;
                if (item == null) return V2vCode.FILE_NOT_EXISTED;
                if (folder.Items.Any(i => string.Equals(WindowsName(i), WindowsName(item), StringComparison.OrdinalIgnoreCase))) return V2vCode.FILE_ALREADY_EXISTED;
                folder.Items.Add(item);
                return 0;
            });
        }

        private static uint RemoveItem(V2vFolder folder, string file)
        {
            if (folder == null) return V2vCode.VFOLDER_NOT_EXIST;
            return folder.Items.RemoveAll(i => string.Equals(i, file.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)) > 0 ? 0 : V2vCode.FILE_NOT_EXISTED;
        }

        private uint Remove(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string file = Str(br), vfolder = Str(br);
            return ChangeShares(c, s => RemoveItem(FindFolder(s, vfolder), file));
        }

        private uint Move(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string file = Str(br), from = Str(br), to = Str(br);
            return ChangeShares(c, s =>
            {
                V2vFolder target = FindFolder(s, to);
                if (target == null) return V2vCode.VFOLDER_NOT_EXIST;
                uint ret = RemoveItem(FindFolder(s, from), file);
                if (ret == 0) target.Items.Add(file.TrimEnd('\\'));
                return ret;
            });
        }

        private uint AddVfolder(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string name = Str(br);
            VFOLDER_ATTRIBUTE attr = VFOLDER_ATTRIBUTE.Parse(br);
            string[] files = null;
            PackParser.parse(br, ref files);
            return ChangeShares(c, s =>
            {
                if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '\\', '/' }) >= 0) return V2vCode.INVALID_PARAMETER;
                if (FindFolder(s, name) != null) return V2vCode.FILE_ALREADY_EXISTED;
                List<string> items = files.Select(LocalItem).ToList();
                if (items.Contains(null)) return V2vCode.FILE_NOT_EXISTED;
                s.Vfolders.Add(new V2vFolder { Name = name, IsPublic = attr.IsPublic, AllowUpload = attr.AllowUpload, Items = items });
                return 0;
            });
        }

        private uint RemoveVfolder(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string name = Str(br);
            return ChangeShares(c, s => s.Vfolders.Remove(FindFolder(s, name)) ? 0 : V2vCode.VFOLDER_NOT_EXIST);
        }

        private uint RenameVfolder(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string name = Str(br), newName = Str(br);
            return ChangeShares(c, s =>
            {
                V2vFolder folder = FindFolder(s, name);
                if (folder == null) return V2vCode.VFOLDER_NOT_EXIST;
                if (string.IsNullOrEmpty(newName) || newName.IndexOfAny(new[] { '\\', '/' }) >= 0) return V2vCode.INVALID_PARAMETER;
                if (FindFolder(s, newName) != null && FindFolder(s, newName) != folder) return V2vCode.FILE_ALREADY_EXISTED;
                folder.Name = newName;
                return 0;
            });
        }

        private uint SetVfolder(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string name = Str(br);
            VFOLDER_ATTRIBUTE attr = VFOLDER_ATTRIBUTE.Parse(br);
            return ChangeShares(c, s =>
            {
                V2vFolder folder = FindFolder(s, name);
                if (folder == null) return V2vCode.VFOLDER_NOT_EXIST;
                folder.IsPublic = attr.IsPublic;
                folder.AllowUpload = attr.AllowUpload;
                return 0;
            });
        }

        // ---- files sent and offered ----

        /// <summary>A file of this machine to a peer's received files, sent with the peer's receive password.</summary>
        private uint Send(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            string file = Str(br), passwd = Str(br), peer;
            V2vShares shares;
            lock (_lock) shares = PeerShares(c, ip, out peer);
            if (shares == null || ip == 0) return V2vCode.PEER_UNKNOWN;
            if (passwd != shares.RecvAutoPasswd) return V2vCode.PASSWORD;
            string source = Store.Resolve(file);
            if (source == null || !File.Exists(source) && !Directory.Exists(source)) return V2vCode.FILE_NOT_EXISTED;
            string target = Path.Combine(HostPath(shares.Inbox), WindowsName(file));
            StartTransfer(c.Id, new TRANS_SESSION_INDEX { filePath = file, peerIp = ip, selfIp = c.Ip, sendSessIndex = NextSend() }, true, source, target, null, 0);
            return 0;
        }

        private uint Accept(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            ushort port = 0;
            PackParser.parse(br, ref port);
            string saveAs = Str(br);
            uint index = U32(br);
            RECV_FILE_CALLBACK offer;
            string source = TakeOffer(ip, index, out offer);
            if (source == null) return V2vCode.INDEX_NOT_EXIST;
            if (string.IsNullOrEmpty(saveAs)) saveAs = SavePath.TrimEnd('\\') + "\\" + WindowsName(offer.fileName);
            string target = Store.Resolve(saveAs);
            if (target == null) return V2vCode.INVALID_PARAMETER;
            StartTransfer(c.Id, new TRANS_SESSION_INDEX { filePath = saveAs, peerIp = ip, selfIp = c.Ip, sendSessIndex = NextSend() }, false, source, target, null, 0);
            return 0;
        }

        private uint Refuse(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint ip = U32(br);
            ushort port = 0;
            PackParser.parse(br, ref port);
            string file = Str(br);
            uint index = U32(br);
            RECV_FILE_CALLBACK offer;
            return TakeOffer(ip, index, out offer) == null ? V2vCode.INDEX_NOT_EXIST : 0;
        }

        // ---- gateway ----

        /// <summary>[str file][u64 size][u8 cover][u32 n] n x u32 peer (none: the auto-send peers) -> [str name at the
        /// peers]; an existing file there is kept (a new name "name(n).ext") unless cover is 2.</summary>
        private uint ResetAutoSendFile(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string file = Str(br);
            ulong size = 0;
            PackParser.parse(br, ref size);
            byte cover;
            PackParser.parse(br, out cover);
            uint count = U32(br);
            List<uint> peers = new List<uint>();
            for (uint i = 0; i < count; i++) peers.Add(U32(br));
            string name = WindowsName(file);
            if (name.Length == 0) return V2vCode.INVALID_PARAMETER;
            lock (_lock)
            {
                if (peers.Count == 0) peers = Data.AutoSendPeers.Select(SelfIp).ToList();
                if (cover != CONSTS.COVER_EXIST_FILE)
                    for (int n = 1; peers.Select(ip => FindPeer(c.Id, ip)).Any(p => p != null && File.Exists(Path.Combine(HostPath(SharesOf(p).Inbox), name))); n++)
                        name = Path.GetFileNameWithoutExtension(WindowsName(file)) + "(" + n + ")" + Path.GetExtension(file);
                foreach (string peer in peers.Select(ip => FindPeer(c.Id, ip)).Where(p => p != null))
                {
                    string inbox = HostPath(SharesOf(peer).Inbox);
                    Directory.CreateDirectory(inbox);
                    File.WriteAllBytes(Path.Combine(inbox, name), new byte[0]);
                }
            }
            c.AutoSendName = name;
            c.AutoSendSize = size;
            c.AutoSendDone = 0;
            c.AutoSendPeers = peers;
            PackParser.pack(bw, name);
            return 0;
        }

        /// <summary>[u32 n][n bytes] appended to the file at each peer -> [u32 n] n x u32 peers that did not take it.</summary>
        private uint UploadFileData(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            byte[] data = br.ReadBytes((int)U32(br));
            if (c.AutoSendName == null) return CONSTS.V2V_ERROR_NOT_INITED;
            if (c.AutoSendDone + (ulong)data.Length > c.AutoSendSize) return V2vCode.INVALID_PARAMETER;
            List<uint> failed = new List<uint>();
            lock (_lock)
                foreach (uint ip in c.AutoSendPeers)
                {
                    string peer = FindPeer(c.Id, ip);
                    try
                    {
                        if (peer == null) failed.Add(ip);
                        else using (FileStream f = new FileStream(Path.Combine(HostPath(SharesOf(peer).Inbox), c.AutoSendName), FileMode.Append)) f.Write(data, 0, data.Length);
                    }
                    catch (IOException) { failed.Add(ip); }
                }
            c.AutoSendDone += (ulong)data.Length;
            PackParser.pack(bw, (uint)failed.Count);
            foreach (uint ip in failed) PackParser.pack(bw, ip);
            return 0;
        }

        private uint GetAutoSendPeers(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            lock (_lock)
            {
                List<Account> peers;
                lock (StoreLock) peers = Data.AutoSendPeers.Select(Store.FindId).Where(a => a != null).ToList();
                PackParser.pack(bw, (uint)peers.Count);
                foreach (Account a in peers) { PackParser.pack(bw, a.IpValue); PackParser.pack(bw, a.Id); PackParser.pack(bw, a.Alias); }
            }
            return 0;
        }

        private uint SetAutoSendPeers(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint count = U32(br);
            List<string> ids = new List<string>();
            for (uint i = 0; i < count; i++)
            {
                uint ip = U32(br);
                Str(br);
                Str(br);
                string peer = FindPeer(c.Id, ip);
                if (peer == null) return V2vCode.PEER_UNKNOWN;
                ids.Add(peer);
            }
            lock (_lock) { Data.AutoSendPeers = ids; SaveData(); }
            return 0;
        }
    }
}
