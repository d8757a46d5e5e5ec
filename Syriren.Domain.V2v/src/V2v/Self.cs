/*
 * Gives the older static V2v calls a home on the one engine reached through Link. Each method
 * fetches Link.Engine or a service interface from Link.Get. When that is null it returns
 * CONSTS.V2V_ERROR_CONNECTION_BROKEN, and otherwise it returns the engine's code unchanged. Output
 * parameters passed by ref are written only when the code is ERROR.None, so on any failure the
 * caller's value stays as it came in. init must succeed before any other call can reach the
 * engine. Transfer control goes to Transfers, and accept also uses Events for the pending offer
 * and reads the default save path.
 */
using System.Collections.Generic;
using Syriren.Domain.V2v2;
using Syriren.Domain.V2v.Tcp;

namespace Syriren.Domain.V2v
{
    /// <summary>
    /// The older static V2v API (029 SelfWrapper), joined onto the one V2v engine (V2v2.Self, see Link): each
    /// call is the engine's request for it (send carries the peer's receive password). Every call returns the
    /// engine's code (0 = success); a call made before init has connected gives V2V_ERROR_CONNECTION_BROKEN, and
    /// one the engine holds no request for (tracker IP, public/private share and browse, enumFolder, the service's
    /// logon user) gives V2V_ERROR_NOT_SUPPORT.
    /// </summary>
    public static class Self
    {
        private const uint NOT_SUPPORT = CONSTS.V2V_ERROR_NOT_SUPPORT;
        private const uint BROKEN = CONSTS.V2V_ERROR_CONNECTION_BROKEN;

        /// <summary>
        /// Link.Connect fills fromIp by reference. outSessIndex is not produced by the engine; it
        /// echoes sessIndex, and only once the connect returns ERROR.None.
        /// </summary>
        public static uint init(uint mySyrirenIp, string host, ushort port, uint sessIndex, ref uint fromIp, ref uint outSessIndex)
        {
            uint ret = Link.Connect(mySyrirenIp, host, port, ref fromIp);
            if (ret == ERROR.None) outSessIndex = sessIndex;
            return ret;
        }

        public static uint getAutoSendPeers(ref AUTO_SENDING_PEER[] value)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            if (engine == null) return BROKEN;
            List<AUTO_SENDING_PEER> peers;
            uint ret = engine.GetAutoSendPeers(out peers);
            if (ret == ERROR.None) value = peers.ToArray();
            return ret;
        }

        public static uint setAutoSendPeers(AUTO_SENDING_PEER[] value)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            // The array is copied into a new List before the engine sees it, so a null array makes
            // the List constructor throw ArgumentNullException instead of a code being returned.
            return engine == null ? BROKEN : engine.SetAutoSendPeers(new List<AUTO_SENDING_PEER>(value));
        }

        public static uint getDefaultSavePath(ref string value)
        {
            // The save-path, finished-transfer, network-resource and OS-type calls go through the
            // IControl interface from Link rather than the engine object, and a null interface is
            // treated as not connected.
            IControl c = Link.Get<IControl>();
            if (c == null) return BROKEN;
            string path;
            uint ret = c.GetDefaultSavePath(out path);
            if (ret == ERROR.None) value = path;
            return ret;
        }

        public static uint setDefaultSavePath(string value)
        {
            IControl c = Link.Get<IControl>();
            return c == null ? BROKEN : c.SetDefaultSavePath(value);
        }

        /// <summary>
        /// The tracker calls never reach Link and never touch value; they answer NOT_SUPPORT even
        /// before init.
        /// </summary>
        public static uint getTrackerIp(ref uint value) { return NOT_SUPPORT; }
        public static uint setTrackerIp(uint value) { return NOT_SUPPORT; }

        public static uint getIsNotifyRecvAuto(ref bool value)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            if (engine == null) return BROKEN;
            bool on;
            uint ret = engine.GetIsNotifyRecvAuto(out on);
            if (ret == ERROR.None) value = on;
            return ret;
        }

        public static uint setIsNotifyRecvAuto(bool value)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            return engine == null ? BROKEN : engine.SetIsNotifyRecvAuto(value);
        }

        public static uint getRecvAuto(ref bool value)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            if (engine == null) return BROKEN;
            bool on;
            uint ret = engine.GetRecvAuto(out on);
            if (ret == ERROR.None) value = on;
            return ret;
        }

        public static uint setRecvAuto(bool value)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            return engine == null ? BROKEN : engine.SetRecvAuto(value);
        }

        public static uint setRecvAutoPasswd(string value)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            return engine == null ? BROKEN : engine.SetRecvAutoPasswd(value);
        }

        /// <summary>The password of the private shares: the vfolders' download password.</summary>
        public static uint setPrivatePasswd(string value)
        {
            IShare s = Link.Get<IShare>();
            // The private-share password is set through IShare, passing true as the first
            // argument; the engine object itself is not involved.
            return s == null ? BROKEN : s.SetVfolderPasswd(true, value);
        }

        /// <summary>
        /// None of these reads its arguments or writes the ref dictionaries, so a caller's
        /// dictionary comes back exactly as it was passed.
        /// </summary>
        public static uint sharePublic(string value) { return NOT_SUPPORT; }
        public static uint removePublic(string value) { return NOT_SUPPORT; }
        public static uint sharePrivate(string value) { return NOT_SUPPORT; }
        public static uint removePrivate(string value) { return NOT_SUPPORT; }
        public static uint browserPublic(string folder, ref Dictionary<string, uint> value) { return NOT_SUPPORT; }
        public static uint browserPrivate(string folder, ref Dictionary<string, uint> value) { return NOT_SUPPORT; }
        public static uint enumFolder(string folder, ref Dictionary<string, uint> value) { return NOT_SUPPORT; }

        /// <summary>
        /// Transfer control is keyed by the string passed in and answered entirely by Transfers. No
        /// Link check is made here, so the code returned is whatever Transfers gives.
        /// </summary>
        public static uint clearTransfer(string value) { return Transfers.Clear(value); }
        public static uint pauseTransfer(string value) { return Transfers.Pause(value); }
        public static uint resumeTransfer(string value) { return Transfers.Resume(value); }

        public static uint getAllFinished(ref Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> value)
        {
            IControl c = Link.Get<IControl>();
            if (c == null) return BROKEN;
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> finished;
            uint ret = c.GetAllFinished(false, out finished);
            if (ret == ERROR.None) value = finished;
            return ret;
        }

        public static uint enumNetResource(ref SYRIREN_NETRESOURCEW[] resources)
        {
            IControl c = Link.Get<IControl>();
            if (c == null) return BROKEN;
            SYRIREN_NETRESOURCEW[] list;
            uint ret = c.EnumNetResource(out list);
            if (ret == ERROR.None) resources = list;
            return ret;
        }

        public static uint mapNetResourceToDiriver(string driveName, string remoteResourceName, string comment, string userName, string password)
        {
            IControl c = Link.Get<IControl>();
            return c == null ? BROKEN : c.MapNetResourceToDiriver(driveName, remoteResourceName, comment, userName, password);
        }

        public static uint unmapNetResource(string resource, bool force)
        {
            IControl c = Link.Get<IControl>();
            return c == null ? BROKEN : c.UnmapNetResource(resource, force);
        }

        public static uint getOsType(ref byte osType)
        {
            IControl c = Link.Get<IControl>();
            if (c == null) return BROKEN;
            byte type;
            uint ret = c.GetOsType(out type);
            if (ret == ERROR.None) osType = type;
            return ret;
        }

        public static uint getServiceLogonUser(ref string user) { return NOT_SUPPORT; }

        public static uint send(SEND_FILE sendFile)
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            // The peer's receive password travels with each send; the engine gets destIp, file and
            // destRecvPasswd as separate arguments.
            return engine == null ? BROKEN : engine.send(sendFile.destIp, sendFile.file, sendFile.destRecvPasswd);
        }

        /// <summary>Accepts (into the default save path) or refuses a file a peer offered (RECV_FILE.isAllow).</summary>
        public static uint accept(RECV_FILE recvFile)
        {
            ISend s = Link.Get<ISend>();
            if (s == null) return BROKEN;
            // The pending offer is looked up by the peer's address, port and file name. Without a
            // match the call answers V2V_ERROR_INDEX_NOT_EXIST, and from here on the offer's own
            // peer fields and index, not recvFile's, go to refuse or accept.
            RECV_FILE_CALLBACK offer = Events.TakeOffer(recvFile.srcIp, recvFile.srcPort, recvFile.file);
            if (offer == null) return CONSTS.V2V_ERROR_INDEX_NOT_EXIST;
            // A refusal needs neither IControl nor the save path.
            if (!recvFile.isAllow) return s.refuse(offer.peerIp, offer.peerPort, offer.fileName, offer.index);
            string folder = null;
            // Accepting needs IControl as well as ISend: if the save path cannot be read, its code
            // is returned and the offer is not accepted.
            uint ret = getDefaultSavePath(ref folder);
            if (ret != ERROR.None) return ret;
            // Trailing backslashes are trimmed from the folder, one is added, and only the part of
            // the offered name after its last backslash is kept. Folder D:\Recv\ and name
            // C:\docs\a.txt give D:\Recv\a.txt; a name with no backslash gives LastIndexOf -1, so
            // Substring(0) keeps it whole.
            string saveAs = folder.TrimEnd('\\') + "\\" + offer.fileName.Substring(offer.fileName.LastIndexOf('\\') + 1);
            // Events learns the local path for the offered name before the accept request is sent.
            Events.Accepted(saveAs, offer.fileName);
            return s.accept(offer.peerIp, offer.peerPort, saveAs, offer.index);
        }

        /// <summary>True when init reached the service of this machine itself, which has the administrator's rights.</summary>
        public static bool canAdministrator()
        {
            Syriren.Domain.V2v2.Self engine = Link.Engine;
            // Returns false both before init and while the engine reports Ready as false; no code
            // is returned here.
            return engine != null && engine.Ready;
        }
    }
}
