using System.Collections.Generic;
using Syriren.Domain.V2v2;

namespace Syriren.Domain.V2v
{
    /// <summary>The engine's events as the older API's callbacks (see Link), and the files peers offered.</summary>
    internal static class Events
    {
        /// <summary>Offers not yet answered: the older accept names a file by peer, port and name, the engine by index.</summary>
        private static readonly List<RECV_FILE_CALLBACK> _offers = new List<RECV_FILE_CALLBACK>();

        public static void Attach(Syriren.Domain.V2v2.Self engine)
        {
            engine.OnProgress += p => Link.Post(Link.CB_PROGRESS, ByPath(p));
            engine.OnReceiveFile += f =>
            {
                lock (_offers) _offers.Add(f);
                Link.Post(Link.CB_RECV_FILE, f);
            };
            engine.OnTransferFileError += e => Link.Post(Link.CB_TRANSFER_ERROR, e);
            engine.OnSendFileCompleted += c => Link.Post(Link.CB_SEND_COMPLETED, c);
            engine.OnPeerGetFile += i => Link.Post(Link.CB_PEER_GET_FILE, i);
        }

        /// <summary>Progress keyed by each transfer's file path, as the older callback has it.</summary>
        public static Dictionary<string, PROGRESS_CONTENT> ByPath(Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress)
        {
            Dictionary<string, PROGRESS_CONTENT> byPath = new Dictionary<string, PROGRESS_CONTENT>();
            foreach (KeyValuePair<TRANS_SESSION_INDEX, PROGRESS_CONTENT> p in progress) byPath[p.Key.filePath] = p.Value;
            return byPath;
        }

        /// <summary>Takes the offer of that file from that peer; null when there is none.</summary>
        public static RECV_FILE_CALLBACK TakeOffer(uint peerIp, ushort peerPort, string fileName)
        {
            lock (_offers)
            {
                RECV_FILE_CALLBACK offer = _offers.Find(o => o.peerIp == peerIp && o.peerPort == peerPort && o.fileName == fileName);
                if (offer != null) _offers.Remove(offer);
                return offer;
            }
        }
    }
}
