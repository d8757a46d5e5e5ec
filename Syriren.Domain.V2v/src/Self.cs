/*
 * Connects this user to the local service and turns its packets into results. Synchronous requests
 * go through Call, which sends and waits for the reply payload. Asynchronous ones go through
 * CallAsync, which records a reply parser under the arg's index and can arm a timeout timer.
 * OnCallbackProcess gets every incoming packet. Asynchronous replies are gathered per index in
 * _parts until their last packet, then parsed and completed; all other packets are read as service
 * notices and raised as events. _parsers and _parts are shared by the sending, receiving and timer
 * threads and are touched only under the _parsers lock. Whichever of reply or timer first removes
 * an index through Take completes the arg, and the other then finds nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Syriren.Domain.Coree;
using Syriren.Net;

namespace Syriren.Domain.V2v2
{
    /// <summary>
    /// The V2v engine of this machine's service, as the core library and the modules use it. Requests are
    /// numbered from 0x1001 (authentication) and answered with the request number + 0x0FFF; the lists
    /// (0x1008, 0x101D, 0x103C, 0x1042) may come as several packets. An asynchronous request is answered with
    /// its number + 0xA000 and its arg's Index; its arg completes on the UI thread. The service's own
    /// notices are 0xC001..0xC007 and the events are raised on the UI thread.
    /// </summary>
    public partial class Self : Engine, IControl, IEngine, IShare, ISend, ITask, IGateway
    {
        private const ushort GET_DEFAULT_SAVE_PATH = 0x1002, SET_DEFAULT_SAVE_PATH = 0x1003,
            GET_TASK_SAVE_PATH = 0x1004, SET_TASK_SAVE_PATH = 0x1005, GET_FINISHED_FILE = 0x1007, GET_ALL_FINISHED = 0x1008,
            DEL_FINISHED_FILE = 0x1009, DEL_ALL_FINISHED = 0x100A, GET_DB_INIT_FINISHED = 0x100B, GET_FILE_SIZE = 0x100C,
            GET_OS_TYPE = 0x100D, ENUM_NET_RESOURCE = 0x100E, MAP_NET_RESOURCE = 0x100F, UNMAP_NET_RESOURCE = 0x1010,
            PAUSE = 0x1011, RESUME = 0x1012, STOP = 0x1013, IS_TASK_MODULE_ENABLED = 0x1014, ENABLE_TASK_MODULE = 0x1015,
            ADD_TASK = 0x1017, REMOVE_TASK = 0x1018, EDIT_TASK = 0x1019, STOP_TASK = 0x101A, PAUSE_TASK = 0x101B,
            RESUME_TASK = 0x101C, GET_TASKS = 0x101D, GET_TASKING_MODE = 0x101E, SET_TASKING_MODE = 0x101F,
            BROWSER_VFOLDER = 0x1020, BROWSER_FILES = 0x1021, PEER_DOWNLOAD = 0x1022, PEER_CHECK_PASSWD = 0x1023,
            PEER_CHECK_VOLUME_SIZE = 0x1024, PEER_GET_FILE_SIZE = 0x1025, SHARE = 0x1026, REMOVE = 0x1027, MOVE = 0x1028,
            UPLOAD = 0x1029, ADD_VFOLDER = 0x102A, REMOVE_VFOLDER = 0x102B, RENAME_VFOLDER = 0x102C, SET_VFOLDER = 0x102D,
            GET_VFOLDER_PASSWD = 0x102E, SET_VFOLDER_PASSWD = 0x102F, SEND = 0x1030, ACCEPT = 0x1031, REFUSE = 0x1032,
            RESET_AUTO_SEND_FILE = 0x1033, UPLOAD_FILE_DATA = 0x1034, GET_AUTO_SEND_PEERS = 0x1035, SET_AUTO_SEND_PEERS = 0x1036,
            GET_RECV_AUTO = 0x1037, SET_RECV_AUTO = 0x1038, SET_RECV_AUTO_PASSWD = 0x1039, GET_NOTIFY_RECV_AUTO = 0x103A, SET_NOTIFY_RECV_AUTO = 0x103B,
            GET_ALL_TRANSFERING = 0x103C, GET_TASK_STATE = 0x1042;
        /// <summary>The service's notices.</summary>
        private const ushort ON_PROGRESS = 0xC001, ON_SEND_FILE_COMPLETED = 0xC002, ON_TRANSFER_FILE_ERROR = 0xC003,
            ON_TASK_STATUS_CHANGED = 0xC004, ON_RECEIVE_FILE = 0xC005, ON_PEER_GET_FILE = 0xC006, ON_LOAD_PDB_FINISHED = 0xC007;
        /// <summary>Error of an asynchronous request whose MillisecondsTimeout passed.</summary>
        public const uint TIMEOUT = 999;

        /// <summary>The parser of each pending asynchronous request's reply, and the parts of a reply in several packets.</summary>
        private readonly Dictionary<ushort, PayloadParser> _parsers = new Dictionary<ushort, PayloadParser>();
        /// <summary>
        /// Holds the bytes received so far for each asynchronous reply, keyed by the same index as
        /// _parsers and removed together with it in Take.
        /// </summary>
        private readonly Dictionary<ushort, MemoryStream> _parts = new Dictionary<ushort, MemoryStream>();
        /// <summary>
        /// Every armed timeout timer, held until its own callback removes it.
        /// </summary>
        private readonly List<Timer> _timers = new List<Timer>();

        /// <summary>
        /// These events are raised only through Raise, so their handlers run on the UI dispatcher
        /// rather than on the receiving thread.
        /// </summary>
        public event Action<Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT>> OnProgress;
        public event Action<SEND_FILE_COMPLETE> OnSendFileCompleted;
        public event Action<TRANS_FILE_ERROR> OnTransferFileError;
        public event Action<SEND_TASK_STATUS_CHG> OnTaskStatusChanged;
        public event Action<RECV_FILE_CALLBACK> OnReceiveFile;
        public event Action<TRANS_SESSION_INDEX> OnPeerGetFile;
        public event Action<uint> OnLoadPDBFinished;

        /// <summary>Authenticates this user (Syriren IP and id) with the service; Ready once it is accepted.</summary>
        public uint Auth(uint myIp, string myId)
        {
            // Forwards to the three-argument AuthConnectionSync with Special false, sending myId
            // as the name.
            return AuthConnectionSync(false, myId, myIp);
        }

        /// <summary>The service of this machine knows its users by id and Syriren IP; AccessType and Passwd are not sent.</summary>
        public uint AuthConnectionSync(byte AccessType, bool Special, string Passwd, string Name, uint mySyrirenIp)
        {
            // AccessType and Passwd are dropped; Special, Name and the IP are passed on.
            return AuthConnectionSync(Special, Name, mySyrirenIp);
        }

        #region calls
        private uint Call(ushort type, PayloadPacker packer, PayloadParser parser)
        {
            uint ret;
            byte[] payload;
            // This is the engine's four-argument send, which fills the error code and reply
            // payload. It is not one of the ISend send overloads, which take an IP and a file.
            send(type, packer, out ret, out payload);
            // On any nonzero error the payload is ignored. Every caller's out values therefore
            // keep their initial null or zero.
            if (ret == 0 && parser != null) PackParser.parse(payload, parser);
            return ret;
        }

        private uint Call(ushort type, PayloadPacker packer)
        {
            return Call(type, packer, null);
        }

        /// <summary>A request without payload whose reply is one value (left at its default when the call fails).</summary>
        private uint Get(ushort type, out bool value)
        {
            bool v = false;
            uint ret = Call(type, null, br => PackParser.parse(br, ref v));
            value = v;
            return ret;
        }

        private uint Get(ushort type, out string value)
        {
            string v = null;
            uint ret = Call(type, null, br => PackParser.parse(br, ref v));
            value = v;
            return ret;
        }

        /// <summary>Sends an asynchronous request; parser reads its reply before arg completes. The reply waits
        /// for the parser to be noted, since OnCallbackProcess takes the same lock.</summary>
        private void CallAsync(ushort type, AsyncArgs arg, PayloadPacker packer, PayloadParser parser, int millisecondsTimeout)
        {
            lock (_parsers)
            {
                sendAsync(type, arg, packer);
                // The parser is stored even when null. A request with no reply body is then still
                // found as pending in OnCallbackProcess.
                _parsers[arg.Index] = parser;
            }
            // A timeout of 0 or less arms no timer, and arg then waits for its reply alone.
            if (millisecondsTimeout > 0)
            {
                Timer timer = null;
                // The timer is created stopped and started only once it is in _timers. Started in
                // the constructor, its callback could run before the Add, which would leave it in
                // the list for good.
                timer = new Timer(delegate
                {
                    lock (_timers) _timers.Remove(timer);
                    timer.Dispose();
                    // Take returns null when the reply has already completed this arg, so a late
                    // timer does nothing. Otherwise Take drops the parser and any partial reply,
                    // and arg completes with TIMEOUT.
                    if (Take(arg.Index) != null) Complete(arg, TIMEOUT);
                }, null, Timeout.Infinite, Timeout.Infinite);
                // Held here, so that the timer is not collected before it fires.
                lock (_timers) _timers.Add(timer);
                timer.Change(millisecondsTimeout, Timeout.Infinite);
            }
        }

        private IAsyncArgs Take(ushort index)
        {
            // This is the single place a pending request is removed, so the reply and the timer
            // cannot both complete the same arg. It returns the first arg the dispatcher held for
            // the index, or null when the dispatcher is absent or held none.
            lock (_parsers)
            {
                _parsers.Remove(index);
                _parts.Remove(index);
                List<IAsyncArgs> args = _asyncDispatcher == null ? null : _asyncDispatcher.Remove(index);
                return args == null || args.Count == 0 ? null : args[0];
            }
        }

        private void Complete(IAsyncArgs arg, uint error)
        {
            // Error is set before completion is posted, so OnCompleted on the UI thread already
            // sees it.
            arg.Error = error;
            AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate { arg.OnCompleted(this); }));
        }

        private void Raise<T>(Action<T> handler, T value)
        {
            // The handler is the event's delegate as it stood when Raise was called. With no
            // subscribers, nothing is posted.
            if (handler != null)
                AsyncDispatcher.MainThreadDispatcher.BeginInvoke(new Action(delegate { handler(value); }));
        }

        protected override bool OnCallbackProcess(PayloadHeader header, byte[] payloadBuffer, int offset)
        {
            // An asynchronous reply arrives as its request number + 0xA000, which lands in this
            // range. For example, PEER_GET_FILE_SIZE 0x1025 is answered as 0xB025, and uiIndex is
            // the arg's Index.
            if (header.type >= 0xB000 && header.type < 0xC000)
            {
                byte[] body;
                PayloadParser parser;
                lock (_parsers)
                {
                    // A reply for an index with no entry, whether already completed or timed out,
                    // is refused with false.
                    if (!_parsers.TryGetValue(header.uiIndex, out parser)) return false;
                    MemoryStream part;
                    if (!_parts.TryGetValue(header.uiIndex, out part)) _parts[header.uiIndex] = part = new MemoryStream();
                    // Only dataLength bytes from offset are taken, the payload of this packet
                    // alone.
                    part.Write(payloadBuffer, offset, header.dataLength);
                    // A reply in several packets: each but the last counts the packets still to come in sdkIndex.
                    if (header.sdkIndex != 0) return true;
                    // For example, a reply in three packets carries sdkIndex 2, then 1, then 0.
                    // The first two only append, and the third joins all three parts into body in
                    // arrival order.
                    body = part.ToArray();
                }
                // Take runs after the lock is released and takes it again itself. If the timer
                // took the index in between, arg is null and the reply is dropped.
                IAsyncArgs arg = Take(header.uiIndex);
                if (arg == null) return false;
                // On a nonzero retVal the body is not parsed. The arg's result fields stay unset,
                // and only Error reports the failure.
                if (header.retVal == 0 && parser != null) PackParser.parse(body, parser);
                Complete(arg, header.retVal);
                return true;
            }
            // Any other type is read as a notice over dataLength bytes from offset. A type not
            // listed below is read without effect and still reported as handled.
            PackParser.parse(payloadBuffer, offset, header.dataLength, delegate(BinaryReader br)
            {
                switch (header.type)
                {
                    case ON_PROGRESS: Raise(OnProgress, ParseProgress(br)); break;
                    case ON_SEND_FILE_COMPLETED:
                        // The layout is the session index, then its start time.
                        SEND_FILE_COMPLETE complete = new SEND_FILE_COMPLETE { index = TRANS_SESSION_INDEX.Parse(br) };
                        PackParser.parse(br, out complete.StartTime);
                        Raise(OnSendFileCompleted, complete);
                        break;
                    case ON_TRANSFER_FILE_ERROR:
                        TRANS_FILE_ERROR error = new TRANS_FILE_ERROR();
                        // The layout is the send-or-receive flag, session index, error code, then
                        // start time.
                        PackParser.parse(br, ref error.sndOrRcv);
                        error.index = TRANS_SESSION_INDEX.Parse(br);
                        PackParser.parse(br, out error.errCode);
                        PackParser.parse(br, out error.StartTime);
                        Raise(OnTransferFileError, error);
                        break;
                    case ON_TASK_STATUS_CHANGED: Raise(OnTaskStatusChanged, ParseTaskStatus(br)); break;
                    case ON_RECEIVE_FILE:
                        RECV_FILE_CALLBACK file = new RECV_FILE_CALLBACK();
                        // The layout is name, size, peer IP, peer port, init time, then index.
                        // accept and refuse send the port and index back.
                        PackParser.parse(br, ref file.fileName); PackParser.parse(br, ref file.fileSize); PackParser.parse(br, out file.peerIp);
                        PackParser.parse(br, ref file.peerPort); PackParser.parse(br, out file.initTime); PackParser.parse(br, out file.index);
                        Raise(OnReceiveFile, file);
                        break;
                    case ON_PEER_GET_FILE: Raise(OnPeerGetFile, TRANS_SESSION_INDEX.Parse(br)); break;
                    // The notice carries one u32, which is passed to handlers as is.
                    case ON_LOAD_PDB_FINISHED: { uint ret; PackParser.parse(br, out ret); Raise(OnLoadPDBFinished, ret); } break;
                }
            });
            return true;
        }

        private static Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> ParseProgress(BinaryReader br)
        {
            // The layout is [u32 count] count x ([index][PROGRESS_CONTENT]), shared by the
            // ON_PROGRESS notice and GetAllTransfering. A repeated index keeps its last content.
            Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress = new Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT>();
            uint count;
            PackParser.parse(br, out count);
            for (uint i = 0; i < count; i++) progress[TRANS_SESSION_INDEX.Parse(br)] = PROGRESS_CONTENT.Parse(br);
            return progress;
        }

        private static SEND_TASK_STATUS_CHG ParseTaskStatus(BinaryReader br)
        {
            // Reads the task index, then the status. Control replies and the
            // ON_TASK_STATUS_CHANGED notice both use it, so they report the same shape.
            SEND_TASK_STATUS_CHG status = new SEND_TASK_STATUS_CHG();
            PackParser.parse(br, out status.index);
            PackParser.parse(br, ref status.status);
            return status;
        }

        private static void PackIndex(BinaryWriter bw, TRANS_SESSION_INDEX index) { index.Pack(bw); }
        #endregion

        #region IControl
        public uint GetDefaultSavePath(out string path)
        {
            return Get(GET_DEFAULT_SAVE_PATH, out path);
        }

        public uint SetDefaultSavePath(string path)
        {
            return Call(SET_DEFAULT_SAVE_PATH, bw => PackParser.pack(bw, path));
        }

        public uint GetTaskDefaultSavePath(out string path)
        {
            return Get(GET_TASK_SAVE_PATH, out path);
        }

        public uint SetTaskDefaultSavePath(string path)
        {
            return Call(SET_TASK_SAVE_PATH, bw => PackParser.pack(bw, path));
        }

        public uint GetAllTransfering(out Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> Progress)
        {
            Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> value = null;
            // The whole reply goes to ParseProgress. Progress is null when the call fails.
            uint ret = Call(GET_ALL_TRANSFERING, null, br => value = ParseProgress(br));
            Progress = value;
            return ret;
        }

        /// <summary>[u32 n] n x ([index][u32 m] m x [content])</summary>
        private static Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> ParseFinished(BinaryReader br)
        {
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> value = new Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]>();
            uint count;
            PackParser.parse(br, out count);
            for (uint i = 0; i < count; i++)
            {
                TRANS_SESSION_INDEX index = TRANS_SESSION_INDEX.Parse(br);
                // For example, a reply with 2 sessions holding 3 and 0 completed files gives two
                // keys: one with a 3-element array, one with an empty array.
                value[index] = ParseContents(br);
            }
            return value;
        }

        private static COMPLETED_FILE_CONTENT[] ParseContents(BinaryReader br)
        {
            uint count;
            PackParser.parse(br, out count);
            COMPLETED_FILE_CONTENT[] contents = new COMPLETED_FILE_CONTENT[count];
            for (uint i = 0; i < count; i++) contents[i] = COMPLETED_FILE_CONTENT.Parse(br);
            return contents;
        }

        public uint GetAllFinished(bool taskOrInstant, out Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> value)
        {
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> result = null;
            // The flag is the whole request, and DelAllFinishedFile sends the same flag. value is
            // null when the call fails.
            uint ret = Call(GET_ALL_FINISHED, bw => PackParser.pack(bw, taskOrInstant), br => result = ParseFinished(br));
            value = result;
            return ret;
        }

        public uint GetFinishedFile(TRANS_SESSION_INDEX index, out COMPLETED_FILE_CONTENT[] Value)
        {
            COMPLETED_FILE_CONTENT[] result = null;
            uint ret = Call(GET_FINISHED_FILE, bw => index.Pack(bw), br => result = ParseContents(br));
            Value = result;
            return ret;
        }

        public uint DelFinishedFile(TRANS_SESSION_INDEX index, uint startTime)
        {
            // The session index is packed first, then the start time.
            return Call(DEL_FINISHED_FILE, bw => { index.Pack(bw); PackParser.pack(bw, startTime); });
        }

        public uint DelAllFinishedFile(bool taskOrInstant)
        {
            return Call(DEL_ALL_FINISHED, bw => PackParser.pack(bw, taskOrInstant));
        }

        public uint GetDBInitFinished(out bool finished)
        {
            return Get(GET_DB_INIT_FINISHED, out finished);
        }

        public uint GetFileSize(string file, out UInt64 size)
        {
            UInt64 value = 0;
            // size is 0 when the call fails.
            uint ret = Call(GET_FILE_SIZE, bw => PackParser.pack(bw, file), br => PackParser.parse(br, ref value));
            size = value;
            return ret;
        }

        public uint GetOsType(out byte type)
        {
            byte value = 0;
            uint ret = Call(GET_OS_TYPE, null, br => PackParser.parse(br, out value));
            type = value;
            return ret;
        }

        public uint EnumNetResource(out SYRIREN_NETRESOURCEW[] resources)
        {
            SYRIREN_NETRESOURCEW[] value = null;
            uint ret = Call(ENUM_NET_RESOURCE, null, br =>
            {
                uint count;
                PackParser.parse(br, out count);
                // The array is sized from the count before any entry is read. A count of 0 gives
                // an empty array, and a failure leaves resources null.
                value = new SYRIREN_NETRESOURCEW[count];
                for (uint i = 0; i < count; i++)
                {
                    value[i] = new SYRIREN_NETRESOURCEW();
                    PackParser.parse(br, ref value[i].localName);
                    PackParser.parse(br, ref value[i].remoteName);
                }
            });
            resources = value;
            return ret;
        }

        /// <summary>Windows error codes: 0, 67 no such resource, 85 drive in use, 1326 wrong user or password.</summary>
        public uint MapNetResourceToDiriver(string driveName, string remoteResourceName, string comment, string userName, string password)
        {
            return Call(MAP_NET_RESOURCE, bw =>
            {
                PackParser.pack(bw, driveName); PackParser.pack(bw, remoteResourceName); PackParser.pack(bw, comment);
                PackParser.pack(bw, userName); PackParser.pack(bw, password);
            });
        }

        /// <summary>Windows error codes: 0, 2250 not connected, 2401 files are open on it (unless force).</summary>
        public uint UnmapNetResource(string driveName, bool force)
        {
            return Call(UNMAP_NET_RESOURCE, bw => { PackParser.pack(bw, driveName); PackParser.pack(bw, force); });
        }

        public uint Pause(TRANS_SESSION_INDEX index)
        {
            // Pause, Resume and Stop send the packed session index, with Stop adding the peer path
            // after it. The error code is their only result.
            return Call(PAUSE, bw => index.Pack(bw));
        }

        public uint Resume(TRANS_SESSION_INDEX index)
        {
            return Call(RESUME, bw => index.Pack(bw));
        }

        public uint Stop(TRANS_SESSION_INDEX index, string peerFullPath)
        {
            return Call(STOP, bw => { index.Pack(bw); PackParser.pack(bw, peerFullPath); });
        }
        #endregion
    }
}
