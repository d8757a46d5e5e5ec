using System.Collections.Generic;
using Syriren.Domain.V2v2;

namespace Syriren.V2v.AccessGateway
{
    // GatewayWrapper's other parameter objects (StringParam and AutoSendPeersParam are in GatewayParam.cs).

    public class InitParam
    {
        public string host;
        public ushort port;
        public uint sessIndex;
        public uint fromIp;
        public uint outSessIndex;
        public uint ret = 0xffffffff;
    }

    /// <summary>
    /// One step of a file's upload: with nothing uploaded and no data, it starts the file (task) and gets the
    /// name it has on the gateway (retName); otherwise data is the next piece, and failedIps the peers it missed.
    /// </summary>
    public class UploadFileParam
    {
        public UPLOAD_FILE_REQ task;
        public byte[] data;
        public ulong alreadyUploadedBytes;
        public string retName;
        public uint[] failedIps;
        public uint ret = 0xffffffff;
    }

    /// <summary>A file's state: still on its way (TransferingOrCompleted) and each peer's code (0 = received).</summary>
    public class queryTransferResultParam
    {
        public string file;
        public bool TransferingOrCompleted;
        public Dictionary<uint, uint> CompletedCodes;
        public uint ret = 0xffffffff;
    }
}
