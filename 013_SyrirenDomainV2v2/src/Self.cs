using System;
using Syriren.Net;

namespace Syriren.Domain.V2v2
{
    /// <summary>
    /// The V2v engine of this machine's service, as the core library and the modules use it. Requests are
    /// numbered from 0x1001 (authentication) and answered with the request number + 0x0FFF.
    /// </summary>
    public class Self : Engine
    {
        private const ushort GET_DEFAULT_SAVE_PATH = 0x1002;
        private const ushort SET_DEFAULT_SAVE_PATH = 0x1003;

        /// <summary>Authenticates this user (Syriren IP and id) with the service; Ready once it is accepted.</summary>
        public uint Auth(uint myIp, string myId)
        {
            return AuthConnectionSync(false, myId, myIp);
        }

        public uint GetDefaultSavePath(out string path)
        {
            uint ret;
            byte[] payload;
            send(GET_DEFAULT_SAVE_PATH, null, out ret, out payload);
            string _path = null;
            if (ret == 0) PackParser.parse(payload, ref _path);
            path = _path;
            return ret;
        }

        public uint SetDefaultSavePath(string path)
        {
            uint ret;
            send(SET_DEFAULT_SAVE_PATH, delegate(System.IO.BinaryWriter bw)
            {
                PackParser.pack(bw, path);
            }, out ret);
            return ret;
        }
    }
}
