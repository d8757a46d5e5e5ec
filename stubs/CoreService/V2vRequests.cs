// Stand-in for the V2v engine of the local core-engine service, not the real service: the requests of 013 Self
// (numbers and bodies as Self packs them), answered from v2v.json, the group's members and this machine's files.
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
        private delegate uint Handler(V2vClient c, BinaryReader br, BinaryWriter bw);

        /// <summary>Requests answered with their number + 0xA000 and the arg's index (Self's asynchronous ones).</summary>
        private static readonly HashSet<ushort> Async = new HashSet<ushort> { 0x101A, 0x101B, 0x101C, 0x1020, 0x1021, 0x1022, 0x1023, 0x1024, 0x1025 };

        private Dictionary<ushort, Handler> _handlers;

        private byte[] Handle(V2vClient c, PayloadHeader request, byte[] body, PayloadHeader reply)
        {
            if (_handlers == null) _handlers = Handlers();
            Handler handler;
            if (!_handlers.TryGetValue(request.type, out handler)) { reply.retVal = V2V_ERROR_NOT_SUPPORT; return new byte[0]; }
            if (Async.Contains(request.type)) reply.type = (ushort)(request.type + 0xA000);
            uint ret = 0;
            byte[] replyBody;
            try { replyBody = PackParser.pack(bw => PackParser.parse(body, br => ret = handler(c, br, bw))); }
            catch (EndOfStreamException) { ret = V2vCode.INVALID_PARAMETER; replyBody = new byte[0]; }
            reply.retVal = ret;
            return ret == 0 ? replyBody : new byte[0];
        }

        private Dictionary<ushort, Handler> Handlers()
        {
            return new Dictionary<ushort, Handler>
            {
                [0x1004] = (c, br, bw) => { lock (_lock) PackParser.pack(bw, Data.TaskSavePath); return 0; },
                [0x1005] = (c, br, bw) => { string path = Str(br); lock (_lock) { Data.TaskSavePath = path; SaveData(); } return 0; },
                [0x1007] = GetFinishedFile, [0x1008] = GetAllFinished, [0x1009] = DelFinishedFile, [0x100A] = DelAllFinishedFile,
                [0x100B] = (c, br, bw) => { PackParser.pack(bw, true); return 0; },
                [0x100C] = GetFileSize,
                [0x100D] = (c, br, bw) => { PackParser.pack(bw, (byte)Environment.OSVersion.Platform); return 0; },
                [0x100E] = EnumNetResource, [0x100F] = MapNetResource, [0x1010] = UnmapNetResource,
                [0x1011] = (c, br, bw) => ControlTransfer(c, br, t => { t.Paused = true; t.State = FILE_TRANS_STATUS.FILE_TRANS_STATUS_PAUSED; }),
                [0x1012] = (c, br, bw) => ControlTransfer(c, br, t => { t.Paused = false; t.State = FILE_TRANS_STATUS.FILE_TRANS_STATUS_TRASFERRING; }),
                [0x1013] = (c, br, bw) => ControlTransfer(c, br, t => t.Stopped = true),
                [0x1014] = (c, br, bw) => { lock (_lock) PackParser.pack(bw, Data.TaskModuleEnabled); return 0; },
                [0x1015] = (c, br, bw) => { bool on = Bool(br); lock (_lock) { Data.TaskModuleEnabled = on; SaveData(); } return 0; },
                [0x1017] = AddTask, [0x1018] = RemoveTask, [0x1019] = EditTask,
                [0x101A] = (c, br, bw) => ControlTask(c, br, bw, StopTask),
                [0x101B] = (c, br, bw) => ControlTask(c, br, bw, PauseTask),
                [0x101C] = (c, br, bw) => ControlTask(c, br, bw, ResumeTask),
                [0x101D] = GetTasks,
                [0x101E] = (c, br, bw) => { lock (_lock) PackParser.pack(bw, Data.TimeFirst); return 0; },
                [0x101F] = (c, br, bw) => { bool on = Bool(br); lock (_lock) { Data.TimeFirst = on; SaveData(); } return 0; },
                [0x1020] = BrowserVfolder, [0x1021] = BrowserFiles, [0x1022] = PeerDownload, [0x1023] = PeerCheckPasswd,
                [0x1024] = PeerCheckVolumeSize, [0x1025] = PeerGetFileSize,
                [0x1026] = Share, [0x1027] = Remove, [0x1028] = Move, [0x1029] = Upload,
                [0x102A] = AddVfolder, [0x102B] = RemoveVfolder, [0x102C] = RenameVfolder, [0x102D] = SetVfolder,
                [0x102E] = (c, br, bw) => { bool download = Bool(br); lock (_lock) { V2vShares s = SharesOf(c.Id); PackParser.pack(bw, download ? s.DownloadPasswd : s.UploadPasswd); } return 0; },
                [0x102F] = (c, br, bw) =>
                {
                    bool download = Bool(br); string passwd = Str(br);
                    lock (_lock) { V2vShares s = SharesOf(c.Id); if (download) s.DownloadPasswd = passwd; else s.UploadPasswd = passwd; SaveData(); }
                    return 0;
                },
                [0x1030] = Send, [0x1031] = Accept, [0x1032] = Refuse,
                [0x1033] = ResetAutoSendFile, [0x1034] = UploadFileData, [0x1035] = GetAutoSendPeers, [0x1036] = SetAutoSendPeers,
                [0x1037] = (c, br, bw) => { lock (_lock) PackParser.pack(bw, SharesOf(c.Id).RecvAuto); return 0; },
                [0x1038] = (c, br, bw) => { bool on = Bool(br); lock (_lock) { SharesOf(c.Id).RecvAuto = on; SaveData(); } return 0; },
                [0x1039] = (c, br, bw) => { string passwd = Str(br); lock (_lock) { SharesOf(c.Id).RecvAutoPasswd = passwd; SaveData(); } return 0; },
                [0x103A] = (c, br, bw) => { lock (_lock) PackParser.pack(bw, SharesOf(c.Id).NotifyRecvAuto); return 0; },
                [0x103B] = (c, br, bw) => { bool on = Bool(br); lock (_lock) { SharesOf(c.Id).NotifyRecvAuto = on; SaveData(); } return 0; },
                [0x103C] = (c, br, bw) => { PackProgress(bw, TransfersOf(c.Id)); return 0; },
                [0x1042] = GetTaskState,
            };
        }

        private static string Str(BinaryReader br) { string s = null; PackParser.parse(br, ref s); return s; }
        private static bool Bool(BinaryReader br) { bool b = false; PackParser.parse(br, ref b); return b; }
        private static uint U32(BinaryReader br) { uint v; PackParser.parse(br, out v); return v; }

        // ---- history ----

        private IEnumerable<V2vHistory> HistoryOf(string owner)
        {
            return Data.History.Where(h => string.Equals(h.Owner, owner, StringComparison.OrdinalIgnoreCase));
        }

        private uint GetAllFinished(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            bool task = Bool(br);
            lock (_lock)
            {
                var groups = HistoryOf(c.Id).Where(h => (h.Index.taskIndex != 0) == task).GroupBy(h => h.Index).ToList();
                PackParser.pack(bw, (uint)groups.Count);
                foreach (var g in groups)
                {
                    g.Key.Pack(bw);
                    PackParser.pack(bw, (uint)g.Count());
                    foreach (V2vHistory h in g) h.Content.Pack(bw);
                }
            }
            return 0;
        }

        private uint GetFinishedFile(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            TRANS_SESSION_INDEX index = TRANS_SESSION_INDEX.Parse(br);
            lock (_lock)
            {
                List<V2vHistory> found = HistoryOf(c.Id).Where(h => h.Index.Equals(index)).ToList();
                if (found.Count == 0) return V2vCode.INDEX_NOT_EXIST;
                PackParser.pack(bw, (uint)found.Count);
                foreach (V2vHistory h in found) h.Content.Pack(bw);
            }
            return 0;
        }

        private uint DelFinishedFile(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            TRANS_SESSION_INDEX index = TRANS_SESSION_INDEX.Parse(br);
            uint start = U32(br);
            lock (_lock)
            {
                List<V2vHistory> found = HistoryOf(c.Id).Where(h => h.Index.Equals(index) && h.Content.startTime == start).ToList();
                if (found.Count == 0) return V2vCode.INDEX_NOT_EXIST;
                Data.History.RemoveAll(found.Contains);
                SaveData();
            }
            return 0;
        }

        private uint DelAllFinishedFile(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            bool task = Bool(br);
            lock (_lock)
            {
                List<V2vHistory> found = HistoryOf(c.Id).Where(h => (h.Index.taskIndex != 0) == task).ToList();
                Data.History.RemoveAll(found.Contains);
                SaveData();
            }
            return 0;
        }

        // ---- this machine ----

        private uint GetFileSize(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string path = Store.Resolve(Str(br));
            if (path == null || !File.Exists(path) && !Directory.Exists(path)) return V2vCode.FILE_NOT_EXISTED;
            PackParser.pack(bw, SizeOf(path));
            return 0;
        }

        private uint EnumNetResource(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            lock (_lock)
            {
                // each resource of the data file: its connections (to a drive or none), or itself while it has none
                List<V2vMapping> list = new List<V2vMapping>();
                foreach (V2vNetResource r in Data.NetResources)
                {
                    List<V2vMapping> own = Data.Mappings.Where(m => m.Remote == r.Remote).ToList();
                    list.AddRange(own.Count > 0 ? own : new List<V2vMapping> { new V2vMapping { Remote = r.Remote } });
                }
                PackParser.pack(bw, (uint)list.Count);
                foreach (V2vMapping m in list) { PackParser.pack(bw, m.Local); PackParser.pack(bw, m.Remote); }
            }
            return 0;
        }

        private static bool SameDrive(string a, string b)
        {
            return a.Length > 0 && b.Length > 0 && string.Equals(a.TrimEnd('\\', ':'), b.TrimEnd('\\', ':'), StringComparison.OrdinalIgnoreCase);
        }

        private uint MapNetResource(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string drive = Str(br), remote = Str(br), comment = Str(br), user = Str(br), passwd = Str(br);
            lock (_lock)
            {
                V2vNetResource res = Data.NetResources.FirstOrDefault(r => string.Equals(r.Remote, remote.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase));
                if (res == null) return 67;                                                           // ERROR_BAD_NET_NAME
                if (res.User.Length > 0 && (user != res.User || passwd != res.Password)) return 1326;  // ERROR_LOGON_FAILURE
                bool local;
                lock (StoreLock) local = Store.DriveFolder(drive) != null;
                if (local || Data.Mappings.Any(m => SameDrive(m.Local, drive))) return 85;           // ERROR_ALREADY_ASSIGNED
                if (drive.Length == 0 && Data.Mappings.Any(m => m.Local.Length == 0 && m.Remote == res.Remote)) return 85;
                Data.Mappings.Add(new V2vMapping { Local = drive.TrimEnd('\\').ToUpperInvariant(), Remote = res.Remote });
                SaveData();
            }
            return 0;
        }

        private uint UnmapNetResource(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            string name = Str(br);
            bool force = Bool(br);
            lock (_lock)
            {
                V2vMapping m = Data.Mappings.FirstOrDefault(x => SameDrive(x.Local, name)) ??
                               Data.Mappings.FirstOrDefault(x => string.Equals(x.Remote, name.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase));
                if (m == null) return 2250;                                                           // ERROR_NOT_CONNECTED
                V2vNetResource res = Data.NetResources.FirstOrDefault(r => r.Remote == m.Remote);
                if (res != null && res.Busy && !force) return 2401;                                   // ERROR_OPEN_FILES
                Data.Mappings.Remove(m);
                SaveData();
            }
            return 0;
        }

        private uint ControlTransfer(V2vClient c, BinaryReader br, Action<V2vTransfer> change)
        {
            V2vTransfer t = FindTransfer(c.Id, TRANS_SESSION_INDEX.Parse(br));
            if (t == null) return V2vCode.INDEX_NOT_EXIST;
            change(t);
            return 0;
        }

        // ---- tasks ----

        private V2vTaskEntry FindTask(string owner, uint index)
        {
            return Data.Tasks.FirstOrDefault(t => t.Index == index && string.Equals(t.Owner, owner, StringComparison.OrdinalIgnoreCase));
        }

        private uint GetTasks(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            lock (_lock)
            {
                List<V2vTaskEntry> tasks = Data.Tasks.Where(t => string.Equals(t.Owner, c.Id, StringComparison.OrdinalIgnoreCase)).ToList();
                PackParser.pack(bw, (uint)tasks.Count);
                foreach (V2vTaskEntry t in tasks) { PackParser.pack(bw, t.Index); t.GetAttribute().Pack(bw); }
            }
            return 0;
        }

        private uint GetTaskState(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint index = U32(br);
            lock (_lock)
            {
                V2vTaskEntry task = FindTask(c.Id, index);
                PackParser.pack(bw, task == null ? SEND_TASK_STATUS.SEND_TASK_STATUS_NOT_EXISTED : task.State);
                List<V2vTransfer> run = task == null ? new List<V2vTransfer>() : LastRun(index).ToList();
                PackParser.pack(bw, (uint)run.Count);
                foreach (V2vTransfer t in run)
                {
                    t.Index.Pack(bw);
                    new TRANS_SESSION_IDX_STATUS { totalSize = t.Total, completedSize = t.Done, transStatus = t.State }.Pack(bw);
                }
            }
            return 0;
        }

        private uint AddTask(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            TaskAttribute attr = TaskAttribute.Parse(br);
            lock (_lock)
            {
                if (!Data.TaskModuleEnabled) return V2vCode.TASK_DISABLED;
                V2vTaskEntry task = new V2vTaskEntry { Index = ++Data.LastTask, Owner = c.Id };
                task.SetAttribute(attr);
                task.State = attr.Enabled ? SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING : SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED;
                Data.Tasks.Add(task);
                SaveData();
                PackParser.pack(bw, task.Index);
            }
            return 0;
        }

        private static bool IsActive(V2vTaskEntry task)
        {
            return task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_START || task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_PAUSED
                || task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_SCHEDULEING;
        }

        private uint RemoveTask(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint index = U32(br);
            lock (_lock)
            {
                V2vTaskEntry task = FindTask(c.Id, index);
                if (task == null) return V2vCode.INDEX_NOT_EXIST;
                if (IsActive(task)) return V2vCode.FILE_TRANSFERRING;
                Data.Tasks.Remove(task);
                _taskRuns.Remove(index);
                SaveData();
            }
            return 0;
        }

        /// <summary>A new attribute; an enabled task that had completed waits for its time again.</summary>
        private uint EditTask(V2vClient c, BinaryReader br, BinaryWriter bw)
        {
            uint index = U32(br);
            TaskAttribute attr = TaskAttribute.Parse(br);
            lock (_lock)
            {
                V2vTaskEntry task = FindTask(c.Id, index);
                if (task == null) return V2vCode.INDEX_NOT_EXIST;
                task.SetAttribute(attr);
                if (attr.Enabled && task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED) { task.LastRun = 0; SetTaskState(task, SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING); }
                else if (!attr.Enabled && task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING) SetTaskState(task, SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED);
                SaveData();
            }
            return 0;
        }

        /// <summary>[u32 task] -> [u32 task][u16 state]; the change is also pushed.</summary>
        private uint ControlTask(V2vClient c, BinaryReader br, BinaryWriter bw, Func<V2vTaskEntry, uint> control)
        {
            uint index = U32(br);
            lock (_lock)
            {
                V2vTaskEntry task = FindTask(c.Id, index);
                if (task == null) return V2vCode.INDEX_NOT_EXIST;
                uint ret = control(task);
                if (ret != 0) return ret;
                SaveData();
                PackParser.pack(bw, task.Index);
                PackParser.pack(bw, task.State);
            }
            return 0;
        }

        private uint PauseTask(V2vTaskEntry task)
        {
            if (task.State != SEND_TASK_STATUS.SEND_TASK_STATUS_START && task.State != SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING
                && task.State != SEND_TASK_STATUS.SEND_TASK_STATUS_SCHEDULEING) return V2vCode.INVALID_PARAMETER;
            foreach (V2vTransfer t in Running(task.Index)) { t.Paused = true; t.State = FILE_TRANS_STATUS.FILE_TRANS_STATUS_PAUSED; }
            SetTaskState(task, SEND_TASK_STATUS.SEND_TASK_STATUS_PAUSED);
            return 0;
        }

        private uint ResumeTask(V2vTaskEntry task)
        {
            if (task.State != SEND_TASK_STATUS.SEND_TASK_STATUS_PAUSED) return V2vCode.INVALID_PARAMETER;
            List<V2vTransfer> running = Running(task.Index).ToList();
            foreach (V2vTransfer t in running) { t.Paused = false; t.State = FILE_TRANS_STATUS.FILE_TRANS_STATUS_TRASFERRING; }
            SetTaskState(task, running.Count > 0 ? SEND_TASK_STATUS.SEND_TASK_STATUS_START : SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING);
            return 0;
        }

        /// <summary>Stops the running transfers; a run-once task is then completed, a weekly one waits for its next day.</summary>
        private uint StopTask(V2vTaskEntry task)
        {
            if (task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED) return V2vCode.INVALID_PARAMETER;
            foreach (V2vTransfer t in Running(task.Index)) t.Stopped = true;
            SetTaskState(task, task.GetAttribute().RunOnce ? SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED : SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING);
            if (!task.GetAttribute().RunOnce) task.LastRun = DateTime.Now.Ticks;
            return 0;
        }
    }
}
