using System.Collections.Generic;
using Syriren.Domain.V2v2;

namespace Syriren.Domain.V2v
{
    /// <summary>
    /// The older static access-gateway API (023 GatewayWrapper), joined onto the one V2v engine like Self:
    /// a file goes through the engine's gateway (IGateway) to the auto-send peers.
    /// </summary>
    public static class Gateway
    {
        public static uint init(string host, ushort port, uint sessIndex, ref uint fromIp, ref uint outSessIndex)
        {
            return Self.init(0, host, port, sessIndex, ref fromIp, ref outSessIndex);
        }

        public static uint getAutoSendPeers(ref AUTO_SENDING_PEER[] value)
        {
            return Self.getAutoSendPeers(ref value);
        }

        /// <summary>Starts a file for the auto-send peers; newName is the name it has on the gateway.</summary>
        public static uint resetAutoSendFile(UPLOAD_FILE_REQ task, ref string newName)
        {
            IGateway g = Link.Get<IGateway>();
            if (g == null) return CONSTS.V2V_ERROR_CONNECTION_BROKEN;
            string name;
            uint ret = g.resetAutoSendFile(task, out name);
            if (ret == ERROR.None) newName = name;
            return ret;
        }

        /// <summary>The next bytes of the file that resetAutoSendFile started; failedIps are the peers it did not reach.</summary>
        public static uint uploadFileData(byte[] data, ref uint[] failedIps)
        {
            IGateway g = Link.Get<IGateway>();
            if (g == null) return CONSTS.V2V_ERROR_CONNECTION_BROKEN;
            uint[] failed;
            uint ret = g.uploadFileData(data, out failed);
            failedIps = failed;
            return ret;
        }

        public static uint clearTransfer(string file) { return Transfers.Clear(file); }
        public static uint pauseTransfer(string file) { return Transfers.Pause(file); }
        public static uint resumeTransfer(string file) { return Transfers.Resume(file); }

        public static uint queryTransferResult(string file, ref bool transferingOrCompleted, ref Dictionary<uint, uint> completedCodes)
        {
            return Transfers.Query(file, ref transferingOrCompleted, ref completedCodes);
        }
    }
}
