/*
 * Wraps the task, share, receive, send and gateway requests of Self as calls to the service. Each
 * method packs its arguments in a fixed order with a writer delegate, sends them through Call or
 * CallAsync, and reads the reply with a reader delegate. The order of the pack calls is the wire
 * layout, so it must match what the service reads. Synchronous methods copy parsed values into
 * their out parameters only after Call returns, and the reader runs only on success, so a failed
 * call leaves them null or zero. Asynchronous methods return at once; the reply is parsed into
 * fields of the arg, which then completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syriren.Domain.Coree;
using Syriren.Net;

namespace Syriren.Domain.V2v2
{
    /// <summary>Self's tasks (ITask), shares and peers (IShare), offered files (ISend) and the gateway (IGateway).</summary>
    public partial class Self
    {
        #region ITask
        public uint IsTaskModuleEnabled(out bool enabled)
        {
            return Get(IS_TASK_MODULE_ENABLED, out enabled);
        }

        public uint EnableTaskModule(bool enabled)
        {
            return Call(ENABLE_TASK_MODULE, bw => PackParser.pack(bw, enabled));
        }

        public uint GetTasks(out Dictionary<uint, TaskAttribute> tasks)
        {
            Dictionary<uint, TaskAttribute> value = null;
            // The reply is [u32 count] then count x ([u32 index][TaskAttribute]). A repeated index
            // overwrites the earlier entry, so the dictionary can hold fewer than count tasks.
            // tasks stays null when the call fails.
            uint ret = Call(GET_TASKS, null, br =>
            {
                value = new Dictionary<uint, TaskAttribute>();
                uint count;
                PackParser.parse(br, out count);
                for (uint i = 0; i < count; i++)
                {
                    uint index;
                    PackParser.parse(br, out index);
                    value[index] = TaskAttribute.Parse(br);
                }
            });
            tasks = value;
            return ret;
        }

        /// <summary>state is a SEND_TASK_STATUS value; fileStatus the transfers of the task's last run.</summary>
        public uint GetTaskState(uint index, out UInt16 state, out Dictionary<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> fileStatus)
        {
            UInt16 value = 0;
            Dictionary<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> files = null;
            uint ret = Call(GET_TASK_STATE, bw => PackParser.pack(bw, index), br =>
            {
                // The state comes before the count of file entries; reading them in another order
                // would misalign every later field.
                PackParser.parse(br, ref value);
                files = new Dictionary<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS>();
                uint count;
                PackParser.parse(br, out count);
                // Each entry is a session index followed by its status, and a duplicate index
                // keeps the last status read.
                for (uint i = 0; i < count; i++) files[TRANS_SESSION_INDEX.Parse(br)] = TRANS_SESSION_IDX_STATUS.Parse(br);
            });
            state = value;
            fileStatus = files;
            return ret;
        }

        public uint AddTask(TaskAttribute task, out uint index)
        {
            uint value = 0;
            // The payload is the packed attribute alone, and the reply carries the index the
            // service assigned. index is 0 when the call fails.
            uint ret = Call(ADD_TASK, bw => task.Pack(bw), br => PackParser.parse(br, out value));
            index = value;
            return ret;
        }

        public uint RemoveTask(uint index)
        {
            return Call(REMOVE_TASK, bw => PackParser.pack(bw, index));
        }

        public uint EditTask(uint index, TaskAttribute task)
        {
            // The index goes before the attribute, which names the task whose attribute is
            // replaced.
            return Call(EDIT_TASK, bw => { PackParser.pack(bw, index); task.Pack(bw); });
        }

        private void ControlTask(ushort type, ControlTaskArg arg)
        {
            // The reply goes through ParseTaskStatus into arg.NewState. The timeout of 0 arms no
            // timer, so arg completes only when the reply arrives.
            CallAsync(type, arg, bw => PackParser.pack(bw, arg.TaskIndex), br => arg.NewState = ParseTaskStatus(br), 0);
        }

        /// <summary>
        /// All three controls go through ControlTask and are asynchronous whatever their names.
        /// Each returns before the service answers, and the outcome is in arg.Error and
        /// arg.NewState once arg completes.
        /// </summary>
        public void StopTaskAsync(ControlTaskArg arg) { ControlTask(STOP_TASK, arg); }
        public void PauseTask(ControlTaskArg arg) { ControlTask(PAUSE_TASK, arg); }
        public void ResumeTask(ControlTaskArg arg) { ControlTask(RESUME_TASK, arg); }

        public uint GetTaskingMode(out bool timeFirst)
        {
            return Get(GET_TASKING_MODE, out timeFirst);
        }

        public uint SetTaskingMode(bool timeFirst)
        {
            return Call(SET_TASKING_MODE, bw => PackParser.pack(bw, timeFirst));
        }
        #endregion

        #region IShare
        public void BrowserVfolderAsync(PeerBrowserVfolderArg arg)
        {
            // The reply is [u32 count] count x ([str name][VFOLDER_ATTRIBUTE]). Vfolders is set
            // only when the reply succeeds, and a duplicate name keeps the last attribute.
            CallAsync(BROWSER_VFOLDER, arg, bw => PackParser.pack(bw, arg.PeerIp), br =>
            {
                arg.Vfolders = new Dictionary<string, VFOLDER_ATTRIBUTE>();
                uint count;
                PackParser.parse(br, out count);
                for (uint i = 0; i < count; i++)
                {
                    string name = null;
                    PackParser.parse(br, ref name);
                    arg.Vfolders[name] = VFOLDER_ATTRIBUTE.Parse(br);
                }
            }, 0);
        }

        /// <summary>[u32 n] n x ([str name][ENUM_FOLDER_ATTR])</summary>
        public void BrowserFilesAsync(PeerBrowserFilesArg arg)
        {
            CallAsync(BROWSER_FILES, arg, bw =>
            {
                // Request order is peer IP, vfolder, path within it, then password.
                PackParser.pack(bw, arg.PeerIp); PackParser.pack(bw, arg.Vfolder); PackParser.pack(bw, arg.Path); PackParser.pack(bw, arg.Passwd);
            }, br =>
            {
                arg.Files = new Dictionary<string, ENUM_FOLDER_ATTR>();
                uint count;
                PackParser.parse(br, out count);
                for (uint i = 0; i < count; i++)
                {
                    string name = null;
                    PackParser.parse(br, ref name);
                    // Unlike the static Parse of the other types, this attribute is built first
                    // and then filled in place from the reader.
                    ENUM_FOLDER_ATTR attr = new ENUM_FOLDER_ATTR();
                    attr.Parse(br);
                    arg.Files[name] = attr;
                }
            }, 0);
        }

        public void PeerDownloadAsync(PeerDownloadArg arg)
        {
            CallAsync(PEER_DOWNLOAD, arg, bw =>
            {
                // Request order is peer IP, vfolder, the paths to fetch, the password, then the
                // local save path.
                PackParser.pack(bw, arg.PeerIp); PackParser.pack(bw, arg.Vfolder); PackParser.pack(bw, arg.Paths);
                PackParser.pack(bw, arg.Passwd); PackParser.pack(bw, arg.SavePath);
            }, br =>
            {
                // The reply lists one session index per entry, kept in reply order. Sessions is
                // only set when the reply succeeds.
                arg.Sessions = new List<TRANS_SESSION_INDEX>();
                uint count;
                PackParser.parse(br, out count);
                for (uint i = 0; i < count; i++) arg.Sessions.Add(TRANS_SESSION_INDEX.Parse(br));
            }, 0);
        }

        public void PeerCheckPasswdAsync(PeerCheckPasswdArg arg)
        {
            CallAsync(PEER_CHECK_PASSWD, arg, bw =>
            {
                // There is no reader because the reply has no body. Whether the password was
                // accepted shows only in arg.Error when arg completes.
                PackParser.pack(bw, arg.PeerIp); PackParser.pack(bw, arg.Vfolder); PackParser.pack(bw, arg.Passwd); PackParser.pack(bw, arg.TryPm);
            }, null, 0);
        }

        public void PeerCheckVolumeSizeAsync(PeerCheckVolumeSizeArg arg)
        {
            CallAsync(PEER_CHECK_VOLUME_SIZE, arg, bw => { PackParser.pack(bw, arg.PeerIp); PackParser.pack(bw, arg.Vfolder); },
                br => { PackParser.parse(br, ref arg.TotalSize); PackParser.parse(br, ref arg.FreeSize); }, 0);
        }

        public void PeerGetFileSizeAsync(PeerGetFileSizeArg arg)
        {
            CallAsync(PEER_GET_FILE_SIZE, arg, bw => { PackParser.pack(bw, arg.PeerIp); PackParser.pack(bw, arg.Paths); },
                br => PackParser.parse(br, ref arg.ResultSize), arg.MillisecondsTimeout);
        }

        /// <summary>Adds a file or folder of this machine to one of this user's vfolders.</summary>
        public uint Share(string file, string toVfolder)
        {
            return Call(SHARE, bw => { PackParser.pack(bw, file); PackParser.pack(bw, toVfolder); });
        }

        public uint Remove(string file, string fromVfolder)
        {
            return Call(REMOVE, bw => { PackParser.pack(bw, file); PackParser.pack(bw, fromVfolder); });
        }

        public uint Move(string file, string fromVfolder, string toVfolder)
        {
            // The file is sent with both vfolders, source before target.
            return Call(MOVE, bw => { PackParser.pack(bw, file); PackParser.pack(bw, fromVfolder); PackParser.pack(bw, toVfolder); });
        }

        /// <summary>Sends a file of this machine into a peer's vfolder (targetPath "vfolder[\sub]"), with the
        /// peer's upload password; the transfer then shows in OnProgress.</summary>
        public uint Upload(uint peerIp, string file, string uiPath, string passwd, string targetPath, byte uploadType)
        {
            return Call(UPLOAD, bw =>
            {
                // Request order is peer IP, local file, uiPath, password, target path, then upload
                // type as one byte.
                PackParser.pack(bw, peerIp); PackParser.pack(bw, file); PackParser.pack(bw, uiPath); PackParser.pack(bw, passwd);
                PackParser.pack(bw, targetPath); PackParser.pack(bw, uploadType);
            });
        }

        public uint AddVfolder(string vfolder, VFOLDER_ATTRIBUTE attr, string[] shareFiles)
        {
            // The vfolder name goes first, then its attribute, then the array of files to share in
            // it.
            return Call(ADD_VFOLDER, bw => { PackParser.pack(bw, vfolder); attr.Pack(bw); PackParser.pack(bw, shareFiles); });
        }

        public uint RemoveVfolder(string vfolder)
        {
            return Call(REMOVE_VFOLDER, bw => PackParser.pack(bw, vfolder));
        }

        public uint RenamVfolder(string vfolder, string newName)
        {
            return Call(RENAME_VFOLDER, bw => { PackParser.pack(bw, vfolder); PackParser.pack(bw, newName); });
        }

        public uint SetVfolder(string vfolder, VFOLDER_ATTRIBUTE attr)
        {
            return Call(SET_VFOLDER, bw => { PackParser.pack(bw, vfolder); attr.Pack(bw); });
        }

        public uint GetVfolderPasswd(bool downloadOrUpload, out string passwd)
        {
            string value = null;
            // The flag picks which of the two passwords is read. passwd is null when the call
            // fails.
            uint ret = Call(GET_VFOLDER_PASSWD, bw => PackParser.pack(bw, downloadOrUpload), br => PackParser.parse(br, ref value));
            passwd = value;
            return ret;
        }

        public uint SetVfolderPasswd(bool downloadOrUpload, string passwd)
        {
            return Call(SET_VFOLDER_PASSWD, bw => { PackParser.pack(bw, downloadOrUpload); PackParser.pack(bw, passwd); });
        }
        #endregion

        #region receiving
        /// <summary>Whether files sent to this user are received without asking.</summary>
        public uint GetRecvAuto(out bool on)
        {
            return Get(GET_RECV_AUTO, out on);
        }

        public uint SetRecvAuto(bool on)
        {
            return Call(SET_RECV_AUTO, bw => PackParser.pack(bw, on));
        }

        /// <summary>This user's receive password, which a peer sends a file with (send).</summary>
        public uint SetRecvAutoPasswd(string passwd)
        {
            return Call(SET_RECV_AUTO_PASSWD, bw => PackParser.pack(bw, passwd));
        }

        /// <summary>Whether this user is told of a file received without asking.</summary>
        public uint GetIsNotifyRecvAuto(out bool on)
        {
            return Get(GET_NOTIFY_RECV_AUTO, out on);
        }

        public uint SetIsNotifyRecvAuto(bool on)
        {
            return Call(SET_NOTIFY_RECV_AUTO, bw => PackParser.pack(bw, on));
        }
        #endregion

        #region ISend
        /// <summary>Offers a file of this machine to a peer, which takes it into its received files.</summary>
        public uint send(uint peerIp, string file)
        {
            // Sends with an empty receive password.
            return send(peerIp, file, "");
        }

        /// <summary>As send, with the peer's receive password; a wrong one is refused (0xFE000006).</summary>
        public uint send(uint peerIp, string file, string recvPasswd)
        {
            // A null password is packed as an empty string. So both overloads send the same
            // payload when no password is given.
            return Call(SEND, bw => { PackParser.pack(bw, peerIp); PackParser.pack(bw, file); PackParser.pack(bw, recvPasswd ?? ""); });
        }

        /// <summary>Takes a file a peer offered (OnReceiveFile) into saveAsFile, or the default save path when empty.</summary>
        public uint accept(uint peerIp, ushort peerPort, string saveAsFile, uint index)
        {
            return Call(ACCEPT, bw =>
            {
                // accept and refuse send the same layout: peer IP, peer port, a file name, then
                // the index. The port and index are those the ON_RECEIVE_FILE notice carries in
                // RECV_FILE_CALLBACK.
                PackParser.pack(bw, peerIp); PackParser.pack(bw, peerPort); PackParser.pack(bw, saveAsFile); PackParser.pack(bw, index);
            });
        }

        public uint refuse(uint peerIp, ushort peerPort, string srcfile, uint index)
        {
            return Call(REFUSE, bw =>
            {
                PackParser.pack(bw, peerIp); PackParser.pack(bw, peerPort); PackParser.pack(bw, srcfile); PackParser.pack(bw, index);
            });
        }
        #endregion

        #region IGateway
        /// <summary>Starts a file for the auto-send peers (Task.peers, or all of them when empty); NewName is the
        /// name it gets at the peers.</summary>
        public uint resetAutoSendFile(UPLOAD_FILE_REQ Task, out string NewName)
        {
            string value = null;
            uint ret = Call(RESET_AUTO_SEND_FILE, bw =>
            {
                PackParser.pack(bw, Task.file); PackParser.pack(bw, Task.size); PackParser.pack(bw, Task.coverFlag);
                // A null peer list is sent as a count of 0, the same as an empty one, and no
                // entries follow. For example, peers {a, b} packs 2, a, b.
                PackParser.pack(bw, (uint)(Task.peers == null ? 0 : Task.peers.Count));
                if (Task.peers != null) foreach (uint peer in Task.peers) PackParser.pack(bw, peer);
            }, br => PackParser.parse(br, ref value));
            NewName = value;
            return ret;
        }

        public uint uploadFileData(byte[] Data, out uint[] FailedIps)
        {
            uint[] failed = null;
            // Data is sent as a u32 length followed by that many bytes, and Data must not be null
            // since its length is read while packing. The reply lists the peers the chunk did not
            // reach. FailedIps is null on failure and an empty array when the count is 0.
            uint ret = Call(UPLOAD_FILE_DATA, bw => { PackParser.pack(bw, (uint)Data.Length); PackParser.pack(bw, Data, 0, Data.Length); }, br =>
            {
                uint count;
                PackParser.parse(br, out count);
                failed = new uint[count];
                for (uint i = 0; i < count; i++) PackParser.parse(br, out failed[i]);
            });
            FailedIps = failed;
            return ret;
        }

        public uint GetAutoSendPeers(out List<AUTO_SENDING_PEER> peers)
        {
            List<AUTO_SENDING_PEER> value = null;
            uint ret = Call(GET_AUTO_SEND_PEERS, null, br =>
            {
                value = new List<AUTO_SENDING_PEER>();
                uint count;
                PackParser.parse(br, out count);
                for (uint i = 0; i < count; i++)
                {
                    AUTO_SENDING_PEER peer = new AUTO_SENDING_PEER();
                    // Fields are read in the order ip, id, desc, the same order SetAutoSendPeers
                    // packs. A list read here can therefore be written back unchanged.
                    PackParser.parse(br, out peer.ip); PackParser.parse(br, ref peer.id); PackParser.parse(br, ref peer.desc);
                    value.Add(peer);
                }
            });
            peers = value;
            return ret;
        }

        public uint SetAutoSendPeers(List<AUTO_SENDING_PEER> peers)
        {
            return Call(SET_AUTO_SEND_PEERS, bw =>
            {
                // peers must not be null. Its count goes first, then each peer's ip, id and desc.
                PackParser.pack(bw, (uint)peers.Count);
                foreach (AUTO_SENDING_PEER peer in peers) { PackParser.pack(bw, peer.ip); PackParser.pack(bw, peer.id); PackParser.pack(bw, peer.desc); }
            });
        }
        #endregion
    }
}
