using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Syriren.Net
{
    /// <summary>
    /// The 48-byte payload header, little-endian: type u16 @0, eventIndex u16 @2, sdkIndex u32 @4, coreIndex u32 @8,
    /// sessIndex u16 @12, uiIndex u16 @14, retVal u32 @16, dataLength u16 @20, crc u32 @22 (unused, 0), then the
    /// reserved bytes: flags @26 (bit 0: body encrypted) and an 8-byte nonce @27. An encrypted body is AES-128 in
    /// counter mode under the session key, counter blocks being the nonce followed by the block number.
    /// </summary>
    public static class Message
    {
        private const int FLAGS = 26, NONCE = 27, NONCE_LEN = 8;
        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();

        /// <summary>Core-engine form: sessIndex is the user session (coreIndex); the body is encrypted when key is set.</summary>
        public static byte[] pack(UInt16 type, UInt16 uiIndex, UInt32 sessIndex, byte[] key, PayloadPacker packer)
        {
            PayloadHeader header = new PayloadHeader { type = type, uiIndex = uiIndex, coreIndex = sessIndex, sessIndex = (UInt16)sessIndex };
            return pack(header, PackParser.pack(packer), key);
        }

        /// <summary>V2v form: sessIndex is the session the service gave at authentication; never encrypted.</summary>
        public static byte[] pack(UInt16 type, UInt16 uiIndex, UInt16 sessIndex, PayloadPacker packer)
        {
            PayloadHeader header = new PayloadHeader { type = type, uiIndex = uiIndex, sessIndex = sessIndex };
            return pack(header, PackParser.pack(packer), null);
        }

        /// <summary>A whole packet from a header and a body; dataLength is set from the body.</summary>
        public static byte[] pack(PayloadHeader header, byte[] body, byte[] key)
        {
            if (body.Length > UInt16.MaxValue) throw new ArgumentOutOfRangeException("body", "at most 65535 bytes");
            header.dataLength = (UInt16)body.Length;
            byte[] packet = new byte[PayloadHeader.LENGTH + body.Length];
            using (BinaryWriter bw = new BinaryWriter(new MemoryStream(packet)))
            {
                bw.Write(header.type); bw.Write(header.eventIndex); bw.Write(header.sdkIndex); bw.Write(header.coreIndex);
                bw.Write(header.sessIndex); bw.Write(header.uiIndex); bw.Write(header.retVal); bw.Write(header.dataLength);
            }
            Buffer.BlockCopy(body, 0, packet, PayloadHeader.LENGTH, body.Length);
            if (key != null)
            {
                packet[FLAGS] = 1;
                byte[] nonce = new byte[NONCE_LEN];
                lock (_random) _random.GetBytes(nonce);
                Buffer.BlockCopy(nonce, 0, packet, NONCE, NONCE_LEN);
                Crypt(key, packet, 0);
            }
            return packet;
        }

        public static void parse(byte[] buffer, int offset, out PayloadHeader header)
        {
            header = new PayloadHeader();
            header.type = BitConverter.ToUInt16(buffer, offset);
            header.eventIndex = BitConverter.ToUInt16(buffer, offset + 2);
            header.sdkIndex = BitConverter.ToUInt32(buffer, offset + 4);
            header.coreIndex = BitConverter.ToUInt32(buffer, offset + 8);
            header.sessIndex = BitConverter.ToUInt16(buffer, offset + 12);
            header.uiIndex = BitConverter.ToUInt16(buffer, offset + 14);
            header.retVal = BitConverter.ToUInt32(buffer, offset + 16);
            header.dataLength = BitConverter.ToUInt16(buffer, offset + 20);
        }

        /// <summary>Decrypts the body in place. A plain body passes; an encrypted one needs the key.</summary>
        public static bool decryptPayload(PayloadHeader header, byte[] packet, int offset, byte[] key)
        {
            if ((packet[offset + FLAGS] & 1) == 0) return true;
            if (key == null) return false;
            Crypt(key, packet, offset);
            packet[offset + FLAGS] = 0;
            return true;
        }

        /// <summary>V2v authentication reply body: [u32 destIp][u32 n][n x u32 ip of the service's machine].</summary>
        public static void parse(byte[] payload, out uint destIp, out List<uint> selfIps)
        {
            uint ip = 0;
            List<uint> ips = new List<uint>();
            PackParser.parse(payload, br =>
            {
                PackParser.parse(br, out ip);
                uint count;
                PackParser.parse(br, out count);
                for (uint i = 0; i < count; i++) ips.Add(br.ReadUInt32());
            });
            destIp = ip;
            selfIps = ips;
        }

        private static void Crypt(byte[] key, byte[] packet, int offset)
        {
            int length = BitConverter.ToUInt16(packet, offset + 20);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] counter = new byte[16], stream = new byte[16];
                Buffer.BlockCopy(packet, offset + NONCE, counter, 0, NONCE_LEN);
                for (int block = 0; block * 16 < length; block++)
                {
                    BitConverter.GetBytes((long)block).CopyTo(counter, 8);
                    aes.EncryptEcb(counter, stream, PaddingMode.None);
                    for (int i = 0; i < 16 && block * 16 + i < length; i++)
                        packet[offset + PayloadHeader.LENGTH + block * 16 + i] ^= stream[i];
                }
            }
        }
    }
}
