using System.Collections.Generic;
using Syriren.Domain.V2v2;

namespace Syriren.Domain.V2v.Tcp
{
    /// <summary>A file to send to a peer (older API): the peer's receive password goes with it.</summary>
    public class SEND_FILE
    {
        public string file;
        public uint destIp;
        public string destRecvPasswd = "";

        public SEND_FILE(string file, uint destIp)
        {
            this.file = file;
            this.destIp = destIp;
        }
    }

    public static class Api
    {
        /// <summary>How long getCallback waits for a callback before it hands back an empty queue.</summary>
        public const int CALLBACK_WAIT = 500;

        /// <summary>Hands over the engine's callbacks since the last call, waiting a little when there is none.</summary>
        public static uint getCallback(ref Queue<CallbackData> callbacks)
        {
            callbacks = Link.Take(CALLBACK_WAIT);
            return ERROR.None;
        }
    }
}
