using System;
using System.Collections.Generic;
using Syriren.Collections;
using Syriren.Domain.V2v2;
using Syriren.FileSystem;

namespace Syriren.V2v.AccessPeer
{
    /// <summary>
    /// The peers' shares as a file system, paths "\\account\vfolder\path": the root lists the group's other members,
    /// "\\account" the peer's share folders (vfolders), below that the files of a share. A private share is opened with
    /// the password the peer provider hands (cached, else asked). The page's _shareDataHandler.
    /// </summary>
    public class V2vDataProvider : IFileSystemDataProvider
    {
        private readonly V2vPeerProvider _peerProvider;
        private readonly Dictionary<string, VFOLDER_ATTRIBUTE> _vfolders = new Dictionary<string, VFOLDER_ATTRIBUTE>(StringComparer.OrdinalIgnoreCase);

        public V2vDataProvider(V2vPeerProvider peerProvider)
        {
            _peerProvider = peerProvider;
        }

        private Self V2vEngine { get { return SyrirenProxy.V2v.Engine; } }

        /// <summary>
        /// \\host(\type)?(\path)? as 020's DataProvider splits it: host is the peer's account, type the share folder.
        /// </summary>
        public static bool GetHostTypeAndPath(string str, out string host, out string type, out string path)
        {
            return DataProvider.GetHostTypeAndPath(str, out host, out type, out path);
        }

        /// <summary>
        /// The peer (member) of a share path, or null.
        /// </summary>
        public static Member GetPeer(string v2vPath)
        {
            string host, type, path;
            if (!GetHostTypeAndPath(v2vPath, out host, out type, out path)) return null;
            return User.Current.Members.GetMember(host, IndexType.Account);
        }

        /// <summary>
        /// Whether the share folder of a path is private (unknown folders count as private).
        /// </summary>
        public bool IsPrivate(string v2vPath)
        {
            string host, type, path;
            VFOLDER_ATTRIBUTE attr;
            return !GetHostTypeAndPath(v2vPath, out host, out type, out path)
                || !_vfolders.TryGetValue("\\\\" + host + "\\" + type, out attr) || !attr.IsPublic;
        }

        public void GetRoot(GetFilesCallback callback)
        {
            List<FileNode> list = new List<FileNode>();
            foreach (Member m in User.Current.Members)
                if (m.ID != User.Current.ID)
                    list.Add(new FileNode(m.ID, "\\\\" + m.ID, FileFlag.DIRECTORY, FileNodeType.V2VFile));
            callback(list, true, 0u);
        }

        /// <summary>
        /// Fails with the engine's error code as the state.
        /// </summary>
        public void GetFiles(string folder, GetFilesCallback callback)
        {
            string host, type, path;
            Member peer = GetPeer(folder);
            if (peer == null || !GetHostTypeAndPath(folder, out host, out type, out path))
            {
                callback(null, false, 0xFE000004u);
                return;
            }
            folder = "\\\\" + host + (type == string.Empty ? "" : "\\" + type) + (path == string.Empty ? "" : "\\" + path);
            uint ip = Syriren.Net.IPAddress.fromString(peer.IP);
            if (type == string.Empty)
            {
                var arg = new PeerBrowserVfolderArg(ip);
                arg.Completed += (s, e) =>
                {
                    if (arg.Error != 0) { callback(null, false, arg.Error); return; }
                    List<FileNode> list = new List<FileNode>();
                    foreach (var item in arg.Vfolders)
                    {
                        _vfolders[folder + "\\" + item.Key] = item.Value;
                        list.Add(new FileNode(item.Key, folder + "\\" + item.Key, FileFlag.DIRECTORY, FileNodeType.V2VFile));
                    }
                    callback(list, true, 0u);
                };
                V2vEngine.BrowserVfolderAsync(arg);
            }
            else if (!IsPrivate(folder))
                Browse(ip, type, path, string.Empty, folder, callback);
            else
                _peerProvider.GetV2vPeerPasswd(peer.IP, true, passwd => Browse(ip, type, path, passwd, folder, callback));
        }

        private void Browse(uint ip, string vfolder, string path, string passwd, string folder, GetFilesCallback callback)
        {
            var arg = new PeerBrowserFilesArg(ip, vfolder, path, passwd);
            arg.Completed += (s, e) =>
            {
                if (arg.Error != 0)
                {
                    // A refused password is not kept, so the next try asks again.
                    if (arg.Error == 0xFE000006) _peerProvider.InvalidateCache(Syriren.Net.IPAddress.toString(ip), true);
                    callback(null, false, arg.Error);
                    return;
                }
                List<FileNode> list = new List<FileNode>();
                foreach (var item in arg.Files)
                {
                    FileNode node = new FileNode(item.Key, folder + "\\" + item.Key, item.Value.FileTime, item.Value.Attr, FileNodeType.V2VFile);
                    node.Info.BytesSize = item.Value.FileSize;
                    list.Add(node);
                }
                callback(list, true, 0u);
            };
            V2vEngine.BrowserFilesAsync(arg);
        }
    }
}
