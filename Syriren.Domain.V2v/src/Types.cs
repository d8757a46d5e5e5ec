using System;
using System.Collections.Generic;
using System.IO;
using Syriren.Domain.Coree;
using Syriren.Net;

namespace Syriren.Domain.V2v2
{
    /// <summary>Names one file transfer; used as a dictionary key. filePath is the path on this machine (the
    /// file sent, or where a received file is saved); sendSessIndex is 0 for a task's transfers, whose key
    /// stays the same from run to run.</summary>
    public class TRANS_SESSION_INDEX
    {
        public uint taskIndex;
        public string filePath = "";
        public uint peerIp;
        public uint selfIp;
        public uint sendSessIndex;

        public override bool Equals(object obj)
        {
            TRANS_SESSION_INDEX other = obj as TRANS_SESSION_INDEX;
            return other != null && taskIndex == other.taskIndex && filePath == other.filePath && peerIp == other.peerIp
                && selfIp == other.selfIp && sendSessIndex == other.sendSessIndex;
        }

        public override int GetHashCode()
        {
            return (int)(taskIndex ^ peerIp ^ selfIp ^ sendSessIndex) ^ (filePath ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}:{3}:{4}", taskIndex, filePath, peerIp, selfIp, sendSessIndex);
        }

        public void Pack(BinaryWriter bw)
        {
            PackParser.pack(bw, taskIndex); PackParser.pack(bw, filePath); PackParser.pack(bw, peerIp);
            PackParser.pack(bw, selfIp); PackParser.pack(bw, sendSessIndex);
        }

        public static TRANS_SESSION_INDEX Parse(BinaryReader br)
        {
            TRANS_SESSION_INDEX index = new TRANS_SESSION_INDEX();
            PackParser.parse(br, out index.taskIndex); PackParser.parse(br, ref index.filePath); PackParser.parse(br, out index.peerIp);
            PackParser.parse(br, out index.selfIp); PackParser.parse(br, out index.sendSessIndex);
            return index;
        }
    }

    /// <summary>A running transfer: speed in bytes a second and prog a fraction 0..1, both as invariant number
    /// texts; state a FILE_TRANS_STATUS value.</summary>
    public class PROGRESS_CONTENT
    {
        public bool isSend;
        public UInt64 totSize;
        public UInt64 completedSize;
        public string speed = "0";
        public string prog = "0";
        public UInt16 state;

        public void Pack(BinaryWriter bw)
        {
            PackParser.pack(bw, isSend); PackParser.pack(bw, totSize); PackParser.pack(bw, completedSize);
            PackParser.pack(bw, speed); PackParser.pack(bw, prog); PackParser.pack(bw, state);
        }

        public static PROGRESS_CONTENT Parse(BinaryReader br)
        {
            PROGRESS_CONTENT p = new PROGRESS_CONTENT();
            PackParser.parse(br, ref p.isSend); PackParser.parse(br, ref p.totSize); PackParser.parse(br, ref p.completedSize);
            PackParser.parse(br, ref p.speed); PackParser.parse(br, ref p.prog); PackParser.parse(br, ref p.state);
            return p;
        }
    }

    public class TRANS_SESSION_IDX_STATUS
    {
        public UInt64 totalSize;
        public UInt64 completedSize;
        public UInt16 transStatus;

        public void Pack(BinaryWriter bw) { PackParser.pack(bw, totalSize); PackParser.pack(bw, completedSize); PackParser.pack(bw, transStatus); }

        public static TRANS_SESSION_IDX_STATUS Parse(BinaryReader br)
        {
            TRANS_SESSION_IDX_STATUS s = new TRANS_SESSION_IDX_STATUS();
            PackParser.parse(br, ref s.totalSize); PackParser.parse(br, ref s.completedSize); PackParser.parse(br, ref s.transStatus);
            return s;
        }
    }

    /// <summary>A finished transfer (history); times are seconds since 1970, errCode 0 a success.</summary>
    public class COMPLETED_FILE_CONTENT
    {
        public bool isSend;
        public uint startTime;
        public uint stopTime;
        public UInt64 totFileSize;
        public UInt64 completeFileSize;
        public uint errCode;

        public void Pack(BinaryWriter bw)
        {
            PackParser.pack(bw, isSend); PackParser.pack(bw, startTime); PackParser.pack(bw, stopTime);
            PackParser.pack(bw, totFileSize); PackParser.pack(bw, completeFileSize); PackParser.pack(bw, errCode);
        }

        public static COMPLETED_FILE_CONTENT Parse(BinaryReader br)
        {
            COMPLETED_FILE_CONTENT c = new COMPLETED_FILE_CONTENT();
            PackParser.parse(br, ref c.isSend); PackParser.parse(br, out c.startTime); PackParser.parse(br, out c.stopTime);
            PackParser.parse(br, ref c.totFileSize); PackParser.parse(br, ref c.completeFileSize); PackParser.parse(br, out c.errCode);
            return c;
        }
    }

    /// <summary>A task's new state, a SEND_TASK_STATUS value.</summary>
    public class SEND_TASK_STATUS_CHG
    {
        public uint index;
        public UInt16 status;
    }

    public class SEND_FILE_COMPLETE
    {
        public TRANS_SESSION_INDEX index;
        public uint StartTime;
    }

    /// <summary>A transfer that ended with an error (a stop included); sndOrRcv is true for a send.</summary>
    public class TRANS_FILE_ERROR
    {
        public bool sndOrRcv;
        public TRANS_SESSION_INDEX index;
        public uint errCode;
        public uint StartTime;
    }

    public class TASK_FILE_PEER_ATTR
    {
        public List<uint> Peers;
        public bool IsFolder;

        public TASK_FILE_PEER_ATTR(List<uint> peers, bool isFolder)
        {
            Peers = peers;
            IsFolder = isFolder;
        }
    }

    public class TaskAttribute
    {
        /// <summary>A task's time: Year counts from 1900, Month from 0; Days the week days it runs on (0 Sunday).
        /// No days and Year 0: run now.</summary>
        public class SCHEDULE_TIME
        {
            public int Year;
            public int Month;
            public int Mday;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public List<ushort> Days = new List<ushort>();
        }

        public Dictionary<string, TASK_FILE_PEER_ATTR> FilesPeers = new Dictionary<string, TASK_FILE_PEER_ATTR>();
        public string NickName = "";
        public int Priority;
        public bool Enabled;
        public bool RunOnce;
        public SCHEDULE_TIME Schedule = new SCHEDULE_TIME();

        public void Pack(BinaryWriter bw)
        {
            PackParser.pack(bw, (uint)FilesPeers.Count);
            foreach (KeyValuePair<string, TASK_FILE_PEER_ATTR> file in FilesPeers)
            {
                PackParser.pack(bw, file.Key);
                PackParser.pack(bw, file.Value.IsFolder);
                PackParser.pack(bw, (uint)file.Value.Peers.Count);
                foreach (uint peer in file.Value.Peers) PackParser.pack(bw, peer);
            }
            PackParser.pack(bw, NickName); PackParser.pack(bw, Priority); PackParser.pack(bw, Enabled); PackParser.pack(bw, RunOnce);
            PackParser.pack(bw, Schedule.Year); PackParser.pack(bw, Schedule.Month); PackParser.pack(bw, Schedule.Mday);
            PackParser.pack(bw, Schedule.Hour); PackParser.pack(bw, Schedule.Minute); PackParser.pack(bw, Schedule.Second);
            PackParser.pack(bw, (uint)Schedule.Days.Count);
            foreach (ushort day in Schedule.Days) PackParser.pack(bw, day);
        }

        public static TaskAttribute Parse(BinaryReader br)
        {
            TaskAttribute task = new TaskAttribute();
            uint files;
            PackParser.parse(br, out files);
            for (uint i = 0; i < files; i++)
            {
                string file = null;
                bool isFolder = false;
                uint count;
                PackParser.parse(br, ref file);
                PackParser.parse(br, ref isFolder);
                PackParser.parse(br, out count);
                List<uint> peers = new List<uint>();
                for (uint j = 0; j < count; j++) { uint peer; PackParser.parse(br, out peer); peers.Add(peer); }
                task.FilesPeers[file] = new TASK_FILE_PEER_ATTR(peers, isFolder);
            }
            PackParser.parse(br, ref task.NickName); PackParser.parse(br, out task.Priority);
            PackParser.parse(br, ref task.Enabled); PackParser.parse(br, ref task.RunOnce);
            PackParser.parse(br, out task.Schedule.Year); PackParser.parse(br, out task.Schedule.Month); PackParser.parse(br, out task.Schedule.Mday);
            PackParser.parse(br, ref task.Schedule.Hour); PackParser.parse(br, ref task.Schedule.Minute); PackParser.parse(br, ref task.Schedule.Second);
            uint days;
            PackParser.parse(br, out days);
            for (uint i = 0; i < days; i++) { ushort day = 0; PackParser.parse(br, ref day); task.Schedule.Days.Add(day); }
            return task;
        }
    }

    /// <summary>A connected network resource; localName is the drive ("E:") or empty when it is not mapped.</summary>
    public class SYRIREN_NETRESOURCEW
    {
        public string localName = "";
        public string remoteName = "";
    }

    /// <summary>A shared virtual folder: public (no password to read) or private, and whether peers may upload.</summary>
    public class VFOLDER_ATTRIBUTE
    {
        public bool IsPublic;
        public bool AllowUpload;

        public void Pack(BinaryWriter bw) { PackParser.pack(bw, IsPublic); PackParser.pack(bw, AllowUpload); }

        public static VFOLDER_ATTRIBUTE Parse(BinaryReader br)
        {
            VFOLDER_ATTRIBUTE attr = new VFOLDER_ATTRIBUTE();
            PackParser.parse(br, ref attr.IsPublic); PackParser.parse(br, ref attr.AllowUpload);
            return attr;
        }
    }

    /// <summary>A file a peer offers to this user (OnReceiveFile); accept or refuse it by index.</summary>
    public class RECV_FILE_CALLBACK
    {
        public string fileName = "";
        public UInt64 fileSize;
        public uint peerIp;
        public UInt16 peerPort;
        public uint initTime;
        public uint index;
    }

    /// <summary>PauseTask, ResumeTask, StopTaskAsync: the task's index; NewState its state afterwards.</summary>
    public class ControlTaskArg : AsyncArgs
    {
        public uint TaskIndex;
        public SEND_TASK_STATUS_CHG NewState;

        public ControlTaskArg(uint index) { TaskIndex = index; }
    }

    /// <summary>The vfolders a peer shares (peer 0: this user's own).</summary>
    public class PeerBrowserVfolderArg : AsyncArgs
    {
        public uint PeerIp;
        public Dictionary<string, VFOLDER_ATTRIBUTE> Vfolders;

        public PeerBrowserVfolderArg(uint peerIp) { PeerIp = peerIp; }
    }

    /// <summary>The entries of a path inside a peer's vfolder (peer 0: this user's own); a private vfolder
    /// needs its download password.</summary>
    public class PeerBrowserFilesArg : AsyncArgs
    {
        public uint PeerIp;
        public string Vfolder, Path, Passwd;
        public Dictionary<string, ENUM_FOLDER_ATTR> Files;

        public PeerBrowserFilesArg(uint peerIp, string vfolder, string path, string passwd)
        {
            PeerIp = peerIp; Vfolder = vfolder; Path = path; Passwd = passwd;
        }
    }

    /// <summary>Downloads files or folders of a peer's vfolder into a folder of this machine; Sessions are the
    /// transfers started, followed by OnProgress.</summary>
    public class PeerDownloadArg : AsyncArgs
    {
        public uint PeerIp;
        public string Vfolder, Passwd, SavePath;
        public string[] Paths;
        public List<TRANS_SESSION_INDEX> Sessions;

        public PeerDownloadArg(uint peerIp, string vfolder, string[] paths, string passwd, string savePath)
        {
            PeerIp = peerIp; Vfolder = vfolder; Paths = paths; Passwd = passwd; SavePath = savePath;
        }
    }

    /// <summary>Checks a peer's password: TryPm 4 the private (download) one, 3 the upload one.</summary>
    public class PeerCheckPasswdArg : AsyncArgs
    {
        public uint PeerIp;
        public string Vfolder, Passwd;
        public byte TryPm;

        public PeerCheckPasswdArg(uint peerIp, string vfolder, string passwd, byte tryPm)
        {
            PeerIp = peerIp; Vfolder = vfolder; Passwd = passwd; TryPm = tryPm;
        }
    }

    /// <summary>Size and free space of the volume that holds a peer's vfolder.</summary>
    public class PeerCheckVolumeSizeArg : AsyncArgs
    {
        public uint PeerIp;
        public string Vfolder;
        public UInt64 TotalSize, FreeSize;

        public PeerCheckVolumeSizeArg(uint peerIp, string vfolder) { PeerIp = peerIp; Vfolder = vfolder; }
    }

    /// <summary>The total size of a peer's files and folders ("vfolder\path", or a path inside any of its
    /// vfolders); without a reply in MillisecondsTimeout it completes with Error 999.</summary>
    public class PeerGetFileSizeArg : AsyncArgs
    {
        public uint PeerIp;
        public string[] Paths;
        public UInt64 ResultSize;
        public int MillisecondsTimeout;

        public PeerGetFileSizeArg(uint peerIp, string[] paths) { PeerIp = peerIp; Paths = paths; }
    }
}

namespace Syriren.Domain.V2v2
{
    /// <summary>Result codes by name; None is success.</summary>
    public sealed class ERROR
    {
        public const uint None = 0;
    }
}
