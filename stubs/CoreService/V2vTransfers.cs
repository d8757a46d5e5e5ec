// Stand-in for the V2v engine of the local core-engine service, not the real service: the connected users, the
// notices pushed to them, the file transfers (files copied in chunks between this machine's drives and the
// peers' folders, pausable and stoppable), the tasks' schedule and the files peers offer (console "offer").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Syriren.Domain.V2v2;
using Syriren.Net;

namespace CoreService
{
    /// <summary>One connection of the V2v port and the user it authenticated.</summary>
    public sealed class V2vClient
    {
        public NetworkStream Stream;
        public ushort Session;
        public string Id;
        public uint Ip;
        public readonly object WriteLock = new object();
        /// <summary>The gateway's file being sent: its name at the peers, size, bytes sent, peers.</summary>
        public string AutoSendName;
        public ulong AutoSendSize, AutoSendDone;
        public List<uint> AutoSendPeers;
    }

    /// <summary>A file (or a folder's files) copied from Source to Target, paths of this machine.</summary>
    public sealed class V2vTransfer
    {
        public TRANS_SESSION_INDEX Index;
        public bool IsSend;
        public string Owner, Source, Target;
        public ulong Total, Done, LastDone;
        public double Speed;
        public ushort State = FILE_TRANS_STATUS.FILE_TRANS_STATUS_INIT;
        public uint Start;
        public volatile bool Paused, Stopped, Ended;
        public V2vTaskEntry Task;

        public PROGRESS_CONTENT Progress()
        {
            return new PROGRESS_CONTENT
            {
                isSend = IsSend, totSize = Total, completedSize = Done, state = State,
                speed = ((ulong)Speed).ToString(CultureInfo.InvariantCulture),
                prog = (Total == 0 ? (Ended ? 1 : 0) : (double)Done / Total).ToString("0.####", CultureInfo.InvariantCulture),
            };
        }
    }

    public partial class V2vServer
    {
        private const ushort ON_PROGRESS = 0xC001, ON_SEND_FILE_COMPLETED = 0xC002, ON_TRANSFER_FILE_ERROR = 0xC003,
            ON_TASK_STATUS_CHANGED = 0xC004, ON_RECEIVE_FILE = 0xC005;
        /// <summary>A transfer copies ChunkBytes, then waits ChunkDelayMs (about 1.6 MB a second).</summary>
        public static int ChunkBytes = 32 * 1024, ChunkDelayMs = 20;

        private readonly List<V2vClient> _clients = new List<V2vClient>();
        private readonly List<V2vTransfer> _transfers = new List<V2vTransfer>();
        /// <summary>The transfers of each task's last run.</summary>
        private readonly Dictionary<uint, List<V2vTransfer>> _taskRuns = new Dictionary<uint, List<V2vTransfer>>();
        private readonly List<RECV_FILE_CALLBACK> _offers = new List<RECV_FILE_CALLBACK>();
        private readonly Dictionary<uint, string> _offerFiles = new Dictionary<uint, string>();
        private uint _lastSend, _lastOffer;
        private Thread _ticker;

        internal static uint Now { get { return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        private void Joined(V2vClient c, byte[] authBody)
        {
            PackParser.parse(authBody, br => { bool special = false; PackParser.parse(br, ref special); PackParser.parse(br, ref c.Id); });
            c.Id = AccountOf(c.Id);
            c.Ip = _syrirenIpOf(c.Id).Value;
            lock (_clients) _clients.Add(c);
            lock (_lock)
            {
                if (_ticker != null) return;
                _ticker = new Thread(Tick) { IsBackground = true, Name = "V2v transfers" };
                _ticker.Start();
            }
        }

        private void Left(V2vClient c)
        {
            lock (_clients) _clients.Remove(c);
        }

        /// <summary>A reply or notice; a body above 65535 bytes goes in parts, each but the last counting the
        /// parts still to come in sdkIndex.</summary>
        private void Write(V2vClient c, PayloadHeader header, byte[] body)
        {
            int parts = Math.Max(1, (body.Length + UInt16.MaxValue - 1) / UInt16.MaxValue);
            lock (c.WriteLock)
                for (int i = 0; i < parts; i++)
                {
                    int offset = i * UInt16.MaxValue, length = Math.Min(UInt16.MaxValue, body.Length - offset);
                    byte[] part = new byte[length];
                    Buffer.BlockCopy(body, offset, part, 0, length);
                    PayloadHeader h = new PayloadHeader
                    {
                        type = header.type, uiIndex = header.uiIndex, sessIndex = header.sessIndex, retVal = header.retVal, sdkIndex = (uint)(parts - 1 - i),
                    };
                    byte[] packet = Message.pack(h, part, null);
                    c.Stream.Write(packet, 0, packet.Length);
                }
        }

        /// <summary>Sends a notice to every connection of the user id (all users for null).</summary>
        private void Push(string id, ushort type, PayloadPacker packer)
        {
            byte[] body = PackParser.pack(packer);
            V2vClient[] clients;
            lock (_clients) clients = _clients.Where(c => id == null || string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase)).ToArray();
            foreach (V2vClient c in clients)
            {
                try { Write(c, new PayloadHeader { type = type, sessIndex = c.Session }, body); }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        private static void PackProgress(BinaryWriter bw, ICollection<V2vTransfer> transfers)
        {
            PackParser.pack(bw, (uint)transfers.Count);
            foreach (V2vTransfer t in transfers) { t.Index.Pack(bw); t.Progress().Pack(bw); }
        }

        /// <summary>Every 200 ms: the speed and OnProgress of each user's transfers, and the tasks that are due.</summary>
        private void Tick()
        {
            while (true)
            {
                Thread.Sleep(200);
                List<IGrouping<string, V2vTransfer>> owners;
                lock (_lock)
                {
                    foreach (V2vTransfer t in _transfers) { t.Speed = (t.Done - t.LastDone) / 0.2; t.LastDone = t.Done; }
                    owners = _transfers.GroupBy(t => t.Owner, StringComparer.OrdinalIgnoreCase).ToList();
                    RunDueTasks();
                }
                foreach (IGrouping<string, V2vTransfer> owner in owners)
                    Push(owner.Key, ON_PROGRESS, bw => PackProgress(bw, owner.ToList()));
            }
        }

        private static ulong SizeOf(string path)
        {
            if (File.Exists(path)) return (ulong)new FileInfo(path).Length;
            if (Directory.Exists(path)) return (ulong)new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            return 0;
        }

        /// <summary>Starts copying source to target; error non-zero ends it at once with that error.</summary>
        internal V2vTransfer StartTransfer(string owner, TRANS_SESSION_INDEX index, bool isSend, string source, string target, V2vTaskEntry task, uint error)
        {
            V2vTransfer t = new V2vTransfer
            {
                Owner = owner, Index = index, IsSend = isSend, Source = source, Target = target, Task = task, Start = Now,
                Total = error == 0 ? SizeOf(source) : 0,
            };
            lock (_lock) _transfers.Add(t);
            if (error != 0) Finish(t, error);
            else new Thread(() => Copy(t)) { IsBackground = true, Name = "V2v transfer" }.Start();
            return t;
        }

        private void Copy(V2vTransfer t)
        {
            uint error = 0;
            try
            {
                bool folder = Directory.Exists(t.Source);
                if (!folder && !File.Exists(t.Source)) error = V2vCode.FILE_NOT_EXISTED;
                else
                {
                    string[] files = folder ? Directory.GetFiles(t.Source, "*", SearchOption.AllDirectories) : new[] { t.Source };
                    if (folder) Directory.CreateDirectory(t.Target);
                    t.State = FILE_TRANS_STATUS.FILE_TRANS_STATUS_TRASFERRING;
                    byte[] buffer = new byte[ChunkBytes];
                    foreach (string file in files)
                    {
                        string target = folder ? Path.Combine(t.Target, Path.GetRelativePath(t.Source, file)) : t.Target;
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (FileStream input = File.OpenRead(file))
                        using (FileStream output = File.Create(target))
                        {
                            int n;
                            while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                while (t.Paused && !t.Stopped) Thread.Sleep(10);
                                if (t.Stopped) break;
                                output.Write(buffer, 0, n);
                                t.Done += (ulong)n;
                                Thread.Sleep(ChunkDelayMs);
                            }
                        }
                        if (t.Stopped) { error = V2vCode.USER_CANCEL; break; }
                    }
                }
            }
            catch (IOException) { error = V2vCode.FILE_OPERATION_FAILED; }
            catch (UnauthorizedAccessException) { error = V2vCode.NO_PRIVILEGE; }
            Finish(t, error);
        }

        /// <summary>Keeps the transfer as history and tells its user: its last progress, then OnSendFileCompleted
        /// or OnTransferFileError; a task whose transfers have all ended goes back to pending or completed.</summary>
        private void Finish(V2vTransfer t, uint error)
        {
            t.Ended = true;
            t.State = error == 0 ? FILE_TRANS_STATUS.FILE_TRANS_STATUS_FINISHED : FILE_TRANS_STATUS.FILE_TRANS_STATUS_NONE;
            lock (_lock)
            {
                _transfers.Remove(t);
                Data.History.Add(new V2vHistory
                {
                    Owner = t.Owner, Index = t.Index,
                    Content = new COMPLETED_FILE_CONTENT { isSend = t.IsSend, startTime = t.Start, stopTime = Now, totFileSize = t.Total, completeFileSize = t.Done, errCode = error },
                });
                SaveData();
            }
            Push(t.Owner, ON_PROGRESS, bw => PackProgress(bw, new[] { t }));
            if (error == 0) Push(t.Owner, ON_SEND_FILE_COMPLETED, bw => { t.Index.Pack(bw); PackParser.pack(bw, t.Start); });
            else Push(t.Owner, ON_TRANSFER_FILE_ERROR, bw => { PackParser.pack(bw, t.IsSend); t.Index.Pack(bw); PackParser.pack(bw, error); PackParser.pack(bw, t.Start); });
            if (t.Task != null) TaskTransferEnded(t.Task);
        }

        // ---- tasks ----

        private static bool IsDue(V2vTaskEntry task, TaskAttribute attr, DateTime now)
        {
            TaskAttribute.SCHEDULE_TIME s = attr.Schedule;
            TimeSpan time = new TimeSpan(s.Hour, s.Minute, s.Second);
            if (attr.RunOnce && s.Days.Count == 0 && s.Year == 0) return task.LastRun == 0;
            if (attr.RunOnce && s.Days.Count == 0)
            {
                try { return task.LastRun == 0 && new DateTime(s.Year + 1900, s.Month + 1, s.Mday) + time <= now; }
                catch (ArgumentOutOfRangeException) { return false; }
            }
            return s.Days.Contains((ushort)now.DayOfWeek) && now.TimeOfDay >= time && (task.LastRun == 0 || new DateTime(task.LastRun).Date < now.Date);
        }

        /// <summary>Runs the enabled, pending tasks whose time has come (under _lock).</summary>
        internal void RunDueTasks()
        {
            if (!Data.TaskModuleEnabled) return;
            DateTime now = DateTime.Now;
            foreach (V2vTaskEntry task in Data.Tasks.ToArray())
            {
                TaskAttribute attr = task.GetAttribute();
                if (attr.Enabled && task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING && IsDue(task, attr, now)) RunTask(task, attr);
            }
        }

        /// <summary>Sends each file of the task to each of its peers' received files (under _lock).</summary>
        private void RunTask(V2vTaskEntry task, TaskAttribute attr)
        {
            task.LastRun = DateTime.Now.Ticks;
            SetTaskState(task, SEND_TASK_STATUS.SEND_TASK_STATUS_SCHEDULEING);
            uint self = SelfIp(task.Owner);
            List<V2vTransfer> run = new List<V2vTransfer>();
            _taskRuns[task.Index] = run;
            SetTaskState(task, SEND_TASK_STATUS.SEND_TASK_STATUS_START);
            foreach (KeyValuePair<string, TASK_FILE_PEER_ATTR> file in attr.FilesPeers)
                foreach (uint peerIp in file.Value.Peers)
                {
                    TRANS_SESSION_INDEX index = new TRANS_SESSION_INDEX { taskIndex = task.Index, filePath = file.Key, peerIp = peerIp, selfIp = self };
                    string source = Store.Resolve(file.Key), peer = FindPeer(task.Owner, peerIp);
                    string target = peer == null ? null : Path.Combine(HostPath(SharesOf(peer).Inbox), WindowsName(file.Key));
                    uint error = peer == null ? V2vCode.PEER_UNKNOWN : source == null || !File.Exists(source) && !Directory.Exists(source) ? V2vCode.FILE_NOT_EXISTED : 0;
                    run.Add(new V2vTransfer { Index = index });
                    run[run.Count - 1] = StartTransfer(task.Owner, index, true, source, target, task, error);
                }
            TaskTransferEnded(task);
            SaveData();
        }

        private void TaskTransferEnded(V2vTaskEntry task)
        {
            lock (_lock)
            {
                List<V2vTransfer> run;
                if (!_taskRuns.TryGetValue(task.Index, out run) || run.Any(t => !t.Ended)) return;
                if (task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_START || task.State == SEND_TASK_STATUS.SEND_TASK_STATUS_PAUSED)
                    SetTaskState(task, task.GetAttribute().RunOnce ? SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED : SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING);
                SaveData();
            }
        }

        internal void SetTaskState(V2vTaskEntry task, ushort state)
        {
            task.State = state;
            Push(task.Owner, ON_TASK_STATUS_CHANGED, bw => { PackParser.pack(bw, task.Index); PackParser.pack(bw, state); });
        }

        /// <summary>The running transfers of a task's last run.</summary>
        internal IEnumerable<V2vTransfer> Running(uint task)
        {
            List<V2vTransfer> run;
            return _taskRuns.TryGetValue(task, out run) ? run.Where(t => !t.Ended) : Enumerable.Empty<V2vTransfer>();
        }

        internal IEnumerable<V2vTransfer> LastRun(uint task)
        {
            List<V2vTransfer> run;
            return _taskRuns.TryGetValue(task, out run) ? run : Enumerable.Empty<V2vTransfer>();
        }

        internal V2vTransfer FindTransfer(string owner, TRANS_SESSION_INDEX index)
        {
            lock (_lock) return _transfers.FirstOrDefault(t => string.Equals(t.Owner, owner, StringComparison.OrdinalIgnoreCase) && t.Index.Equals(index));
        }

        internal List<V2vTransfer> TransfersOf(string owner)
        {
            lock (_lock) return _transfers.Where(t => string.Equals(t.Owner, owner, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        // ---- peers ----

        /// <summary>The id of a member of the owner's group with that Syriren IP, or null.</summary>
        internal string FindPeer(string owner, uint ip)
        {
            lock (StoreLock)
            {
                Account self = Store.FindId(owner), peer = Store.FindIp(ip);
                return self == null || peer == null || peer.Group != self.Group ? null : peer.Id;
            }
        }

        internal uint SelfIp(string id)
        {
            lock (StoreLock) { Account a = Store.FindId(id); return a == null ? 0 : a.IpValue; }
        }

        internal static string WindowsName(string path)
        {
            string[] parts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 0 ? path : parts[parts.Length - 1];
        }

        // ---- files offered by peers ----

        /// <summary>The console's "offer &lt;peer&gt; &lt;file&gt; [&lt;user&gt;]": the peer offers one of its files (a path
        /// in peers/&lt;peer&gt;/) to the user (every connected user when none is named); OnReceiveFile.</summary>
        public string Offer(string fromId, string file, string toId)
        {
            uint ip = _syrirenIpOf(fromId) ?? 0;
            string source = ip == 0 ? null : HostPath("peers/" + fromId + "/" + file.Replace('\\', '/'));
            if (ip == 0) return "no such peer: " + fromId;
            if (source == null || !File.Exists(source)) return "no such file: " + source;
            RECV_FILE_CALLBACK offer;
            lock (_lock)
            {
                offer = new RECV_FILE_CALLBACK { fileName = file.Replace('/', '\\'), fileSize = SizeOf(source), peerIp = ip, peerPort = (ushort)Port, initTime = Now, index = ++_lastOffer };
                _offers.Add(offer);
                _offerFiles[offer.index] = source;
            }
            Push(toId, ON_RECEIVE_FILE, bw =>
            {
                PackParser.pack(bw, offer.fileName); PackParser.pack(bw, offer.fileSize); PackParser.pack(bw, offer.peerIp);
                PackParser.pack(bw, offer.peerPort); PackParser.pack(bw, offer.initTime); PackParser.pack(bw, offer.index);
            });
            return string.Format("{0} offers {1} ({2} bytes), index {3}", fromId, offer.fileName, offer.fileSize, offer.index);
        }

        /// <summary>Takes an offer away: its file on the peer, or null when there is none.</summary>
        internal string TakeOffer(uint peerIp, uint index, out RECV_FILE_CALLBACK offer)
        {
            lock (_lock)
            {
                offer = _offers.FirstOrDefault(o => o.index == index && o.peerIp == peerIp);
                if (offer == null) return null;
                _offers.Remove(offer);
                return _offerFiles[index];
            }
        }

        internal uint NextSend() { lock (_lock) return ++_lastSend; }
    }
}
