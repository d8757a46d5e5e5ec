using System;
using System.Collections.Generic;
using Syriren.Net;

namespace Syriren.Domain.V2v2
{
    /// <summary>Names one file transfer; used as a dictionary key.</summary>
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
    }

    public class PROGRESS_CONTENT
    {
        public bool isSend;
        public string totSize;
        public string completedSize;
        public string speed;
        public string prog;
        public string state;
    }

    public class TRANS_SESSION_IDX_STATUS
    {
        public UInt64 totalSize;
        public UInt64 completedSize;
        public UInt16 transStatus;
    }

    public class COMPLETED_FILE_CONTENT
    {
        public bool isSend;
        public uint startTime;
        public uint stopTime;
        public UInt64 totFileSize;
        public UInt64 completeFileSize;
        public uint errCode;
    }

    public class SEND_TASK_STATUS_CHG
    {
        public uint index;
        public UInt16 status;
    }

    public class SEND_FILE_COMPLETE
    {
        public uint index;
        public uint StartTime;
    }

    public class TRANS_FILE_ERROR
    {
        public bool sndOrRcv;
        public uint index;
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
        /// <summary>A task's time: Year counts from 1900, Month from 0; Days the week days it runs on.</summary>
        public class SCHEDULE_TIME
        {
            public int Year;
            public int Month;
            public int Mday;
            public int Hour;
            public int Minute;
            public int Second;
            public List<ushort> Days = new List<ushort>();
        }

        public Dictionary<string, TASK_FILE_PEER_ATTR> FilesPeers = new Dictionary<string, TASK_FILE_PEER_ATTR>();
        public string NickName = "";
        public int Priority;
        public bool Enabled;
        public bool RunOnce;
        public SCHEDULE_TIME Schedule = new SCHEDULE_TIME();
    }

    public class SYRIREN_NETRESOURCEW
    {
        public string localName;
        public string remoteName;
    }

    public class VFOLDER_ATTRIBUTE { }
    public class RECV_FILE_CALLBACK { }

    public class ControlTaskArg : AsyncArgs
    {
        public uint Index;
        public SEND_TASK_STATUS_CHG NewState;

        public ControlTaskArg(uint index) { Index = index; }
    }

    public class PeerBrowserFilesArg : AsyncArgs
    {
        public uint PeerIp;
        public string Vfolder, Path, Passwd;

        public PeerBrowserFilesArg(uint peerIp, string vfolder, string path, string passwd)
        {
            PeerIp = peerIp; Vfolder = vfolder; Path = path; Passwd = passwd;
        }
    }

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

    public class PeerGetFileSizeArg : AsyncArgs
    {
        public uint PeerIp;
        public string[] Paths;

        public PeerGetFileSizeArg(uint peerIp, string[] paths) { PeerIp = peerIp; Paths = paths; }
    }

    public class PeerBrowserVfolderArg : AsyncArgs { }
    public class PeerDownloadArg : AsyncArgs { }
    public class PeerCheckVolumeSizeArg : AsyncArgs { }
}

namespace Syriren.Domain.V2v2
{
    /// <summary>Result codes by name; None is success.</summary>
    public sealed class ERROR
    {
        public const uint None = 0;
    }
}
