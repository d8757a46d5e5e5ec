/*
 * Declares the contracts for a file-transfer layer, split into control and history, connection and
 * authentication, gateway upload, direct send and receive, sharing through virtual folders, and
 * scheduled tasks. Most members return a uint status and hand data back through out parameters,
 * though nothing here fixes which value means success. Asynchronous members return void and report
 * back through events or argument objects. Transfer sessions are identified everywhere by
 * TRANS_SESSION_INDEX, while scheduled tasks are identified by a uint index.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
namespace Syriren.Domain.V2v2 {
    public interface IControl {
        event System.Action<uint> OnLoadPDBFinished;
        uint GetDefaultSavePath(out string path);
        uint SetDefaultSavePath(string path);
        uint GetTaskDefaultSavePath(out string path);
        uint SetTaskDefaultSavePath(string path);

        /// <summary>
        /// Progress is keyed by TRANS_SESSION_INDEX, the same key taken by Pause, Resume, Stop and
        /// GetFinishedFile, so a key from here can be passed straight to those calls.
        /// </summary>
        uint GetAllTransfering(out Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> Progress);
        /// <summary>
        /// The taskOrInstant flag chooses one of two groups of finished records, and
        /// DelAllFinishedFile takes the same flag; each session maps to an array of completed-file
        /// entries.
        /// </summary>
        uint GetAllFinished(bool taskOrInstant, out Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> value);
        uint GetFinishedFile(TRANS_SESSION_INDEX index, out COMPLETED_FILE_CONTENT[] Value);
        /// <summary>
        /// The startTime goes with the session index, so deleting a record needs both values.
        /// </summary>
        uint DelFinishedFile(TRANS_SESSION_INDEX index, uint startTime);
        uint DelAllFinishedFile(bool taskOrInstant);
        uint GetDBInitFinished(out bool finished);

        uint GetFileSize(string file, out UInt64 size);
        uint GetOsType(out byte type);
        uint EnumNetResource(out SYRIREN_NETRESOURCEW[] resources);
        uint MapNetResourceToDiriver(string driveName, string remoteResourceName, string comment, string userName, string password);
        uint UnmapNetResource(string driveName, bool force);

        uint Pause(TRANS_SESSION_INDEX index);
        uint Resume(TRANS_SESSION_INDEX index);
        uint Stop(TRANS_SESSION_INDEX index, string peerFullPath);
    }

    /// <summary>
    /// ConnectAsync returns nothing, so the connection outcome is reported only as a SocketError
    /// through OnConnected.
    /// </summary>
    public interface IEngine {
        uint SDK_VERSION { get; }
        bool IsSelfControl { get; }
        void ConnectAsync(string DestHost, ushort DestPort);
        event System.Action<SocketError> OnConnected;
        /// <summary>
        /// Unlike ConnectAsync, authentication blocks and returns its status directly.
        /// </summary>
        uint AuthConnectionSync(byte AccessType, bool Special, string Passwd, string Name, uint mySyrirenIp);
        event System.Action<SocketError> OnClosed;
    }

    public interface IGateway {
        uint resetAutoSendFile(UPLOAD_FILE_REQ Task, out string NewName);
        /// <summary>
        /// Peers whose upload failed are returned as uint addresses, the same form as the peerIp
        /// parameters elsewhere.
        /// </summary>
        uint uploadFileData(byte[] Data, out uint[] FailedIps);
    }

    public interface ISend {
        uint send(uint peerIp, string file);
        /// <summary>
        /// A pending incoming file is identified by peer address, port and index together, and
        /// refuse takes the same triple.
        /// </summary>
        uint accept(uint peerIp, ushort peerPort, string saveAsFile, uint index);
        uint refuse(uint peerIp, ushort peerPort, string srcfile, uint index);
        event System.Action<RECV_FILE_CALLBACK> OnReceiveFile;
    }

    public interface IShare {
        event System.Action<TRANS_SESSION_INDEX> OnPeerGetFile;
        void BrowserVfolderAsync(PeerBrowserVfolderArg arg);
        void BrowserFilesAsync(PeerBrowserFilesArg arg);
        void PeerDownloadAsync(PeerDownloadArg arg);
        void PeerCheckPasswdAsync(PeerCheckPasswdArg arg);
        void PeerCheckVolumeSizeAsync(PeerCheckVolumeSizeArg arg);
        void PeerGetFileSizeAsync(PeerGetFileSizeArg arg);

        uint Share(string file, string toVfolder);
        uint Remove(string file, string fromVfolder);
        uint Move(string file, string fromVfolder, string toVfolder);

        uint Upload(uint peerIp, string file, string uiPath, string passwd, string targetPath, byte uploadType);

        uint AddVfolder(string vfolder, VFOLDER_ATTRIBUTE attr, string[] shareFiles);
        uint RemoveVfolder(string vfolder);
        uint RenamVfolder(string vfolder, string newName);
        uint SetVfolder(string vfolder, VFOLDER_ATTRIBUTE attr);
        uint GetVfolderPasswd(bool downloadOrUpload, out string passwd);
        uint SetVfolderPasswd(bool downloadOrUpload, string passwd);
    }

    /// <summary>
    /// AddTask returns the uint index that GetTaskState, EditTask and RemoveTask expect.
    /// </summary>
    public interface ITask {
        event System.Action<SEND_TASK_STATUS_CHG> OnTaskStatusChanged;
        uint IsTaskModuleEnabled(out bool enabled);
        uint EnableTaskModule(bool enabled);
        uint GetTasks(out Dictionary<uint, TaskAttribute> tasks);
        uint GetTaskState(uint index, out UInt16 state,
            out Dictionary<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> fileStatus);
        uint AddTask(TaskAttribute task, out uint index);
        uint RemoveTask(uint index);
        uint EditTask(uint index, TaskAttribute task);

        /// <summary>
        /// These task controls return void and take a ControlTaskArg, unlike IControl's Pause and
        /// Resume, which return a status code.
        /// </summary>
        void StopTaskAsync(ControlTaskArg arg);
        void PauseTask(ControlTaskArg arg);
        void ResumeTask(ControlTaskArg arg);

        uint GetTaskingMode(out bool timeFirst);
        uint SetTaskingMode(bool timeFirst);
    }
}
