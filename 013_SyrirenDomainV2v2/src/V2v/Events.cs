using System.Collections.Generic;
using Syriren.Domain.V2v2;

namespace Syriren.Domain.V2v
{
    /// <summary>The engine's events as the older API's callbacks (see Link).</summary>
    internal static class Events
    {
        public static void Attach(Syriren.Domain.V2v2.Self engine)
        {
            ISend send = engine as ISend;
            if (send != null) send.OnReceiveFile += f => Link.Post(Link.CB_RECV_FILE, f);
            IShare share = engine as IShare;
            if (share != null) share.OnPeerGetFile += i => Link.Post(Link.CB_PEER_GET_FILE, i);
        }

        /// <summary>Progress keyed by each transfer's file path, as the older callback has it.</summary>
        public static Dictionary<string, PROGRESS_CONTENT> ByPath(Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress)
        {
            Dictionary<string, PROGRESS_CONTENT> byPath = new Dictionary<string, PROGRESS_CONTENT>();
            foreach (KeyValuePair<TRANS_SESSION_INDEX, PROGRESS_CONTENT> p in progress) byPath[p.Key.filePath] = p.Value;
            return byPath;
        }
    }
}
