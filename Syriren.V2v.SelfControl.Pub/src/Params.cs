/*
 * Holds the per-call parameter objects for SelfWrapper. A caller fills the input fields and passes
 * the object as the BackgroundWorker argument. It gets the same object back as the result, with
 * outputs and ret filled in.
 */
using System.Collections.Generic;
using Syriren.Domain.V2v2;
using Syriren.Domain.V2v.Tcp;

namespace Syriren.V2v.SelfControl
{
    // The parameter objects of SelfWrapper's calls: each carries its values in, the results out, and the
    // call's code in ret, which starts at 0xFFFFFFFF so that a result never filled in does not read as success.

    public class InitParam
    {
        public string host;
        public ushort port = 0;
        public uint sessIndex = 0;
        public uint mySyrirenIp = 0;
        /// <summary>
        /// fromIp is written by Link.Connect through a ref argument.
        /// </summary>
        public uint fromIp = 0;
        /// <summary>
        /// Copied from sessIndex only when init succeeds; otherwise it keeps its default of 0.
        /// </summary>
        public uint outSessIndex;
        public uint ret = 0xFFFFFFFF;
    }

    public class StringParam { public string value; public uint ret = 0xFFFFFFFF; }
    public class AutoSendPeersParam { public AUTO_SENDING_PEER[] value; public uint ret = 0xFFFFFFFF; }
    public class DefaultSavePathParam { public string value; public uint ret = 0xFFFFFFFF; }
    public class TrackerIpParam { public uint value; public uint ret = 0xFFFFFFFF; }
    public class IsNotifyRecvAutoParam { public bool value; public uint ret = 0xFFFFFFFF; }
    public class RecvAutoPasswdParam { public string value; public uint ret = 0xFFFFFFFF; }
    public class PrivatePasswdParam { public string value; public uint ret = 0xFFFFFFFF; }
    public class EnableRecvAutoParam { public bool value; public uint ret = 0xFFFFFFFF; }
    public class ShareParam { public string value; public uint ret = 0xFFFFFFFF; }
    public class RemoveParam { public string value; public uint ret = 0xFFFFFFFF; }

    public class BrowserParam
    {
        public string folder;
        /// <summary>
        /// The browse and folder calls answer not supported and never write value, so it comes back
        /// as the caller set it, null by default.
        /// </summary>
        public Dictionary<string, uint> value;
        public uint ret = 0xFFFFFFFF;
    }

    public class EnumFolderParam
    {
        public string folder;
        public Dictionary<string, uint> value;
        public uint ret = 0xFFFFFFFF;
    }

    public class GetAllFinishedParam
    {
        /// <summary>
        /// Replaced with the engine's dictionary only when ret comes back 0; keys are sessions and
        /// values are their completed files.
        /// </summary>
        public Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> value;
        public uint ret = 0xFFFFFFFF;
    }

    /// <summary>
    /// Resources is written only on success.
    /// </summary>
    public class EnumNetResourceParam { public SYRIREN_NETRESOURCEW[] Resources; public uint ret = 0xFFFFFFFF; }

    public class MapNetResourceToDiriverParam
    {
        public string DriveName;
        public string RemoteResourceName;
        public string Comment;
        public string UserName;
        public string Password;
        public uint ret = 0xFFFFFFFF;
    }

    public class UnmapNetResourceParam { public string Resource; public bool Force; public uint ret = 0xFFFFFFFF; }
    /// <summary>
    /// osType stays 0 unless the OS-type call succeeds.
    /// </summary>
    public class GetOsTypeParam { public byte osType; public uint ret = 0xFFFFFFFF; }
    /// <summary>
    /// User is never written, since the logon-user call always answers not supported.
    /// </summary>
    public class GetServiceLogonUserParam { public string User; public uint ret = 0xFFFFFFFF; }
    public class SendFileParam { public SEND_FILE sendFile; public uint ret = 0xFFFFFFFF; }
    public class AcceptFileParam { public RECV_FILE recvFile; public uint ret = 0xFFFFFFFF; }
}
