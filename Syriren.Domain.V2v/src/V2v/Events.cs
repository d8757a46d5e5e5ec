using System.Collections.Generic;
using System.Globalization;
using Syriren.Domain.V2v2;

namespace Syriren.Domain.V2v
{
    /// <summary>The engine's events as the older API's callbacks (see Link), and the files peers offered.</summary>
    internal static class Events
    {
        /// <summary>Offers not yet answered: the older accept names a file by peer, port and name, the engine by index.</summary>
        private static readonly List<RECV_FILE_CALLBACK> _offers = new List<RECV_FILE_CALLBACK>();
        /// <summary>Where an accepted file is saved -> the name it was offered under, which names it in the older callbacks.</summary>
        private static readonly Dictionary<string, string> _accepted = new Dictionary<string, string>();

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

        /// <summary>Progress keyed by each transfer's file path, as the older callback has it, with prog as a percent text ("45%").</summary>
        public static Dictionary<string, PROGRESS_CONTENT> ByPath(Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress)
        {
            Dictionary<string, PROGRESS_CONTENT> byPath = new Dictionary<string, PROGRESS_CONTENT>();
            lock (_offers)
                foreach (KeyValuePair<TRANS_SESSION_INDEX, PROGRESS_CONTENT> p in progress)
                {
                    string offered;
                    PROGRESS_CONTENT c = p.Value;
                    double fraction;
                    double.TryParse(c.prog, NumberStyles.Float, CultureInfo.InvariantCulture, out fraction);
                    byPath[_accepted.TryGetValue(p.Key.filePath, out offered) ? offered : p.Key.filePath] = new PROGRESS_CONTENT
                    {
                        isSend = c.isSend, totSize = c.totSize, completedSize = c.completedSize, speed = c.speed, state = c.state,
                        prog = (fraction * 100).ToString("0.#", CultureInfo.InvariantCulture) + "%",
                    };
                }
            return byPath;
        }

        public static void Accepted(string saveAs, string offered)
        {
            lock (_offers) _accepted[saveAs] = offered;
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
