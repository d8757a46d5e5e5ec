using System;
using System.IO;
using System.Text;

namespace Syriren.Net
{
    public delegate void PayloadPacker(BinaryWriter bw);
    public delegate void PayloadParser(BinaryReader br);

    /// <summary>
    /// The body encoding of both protocols: numbers little-endian, a bool one byte, a string its UTF-8 byte
    /// count as UInt16 then the bytes (null packs as empty), a string array its count as UInt32 then the strings.
    /// </summary>
    public static class PackParser
    {
        public static void pack(BinaryWriter bw, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            bw.Write((UInt16)bytes.Length);
            bw.Write(bytes);
        }

        public static void pack(BinaryWriter bw, string[] values)
        {
            bw.Write((UInt32)(values == null ? 0 : values.Length));
            if (values != null) foreach (string value in values) pack(bw, value);
        }

        public static void pack(BinaryWriter bw, bool value) { bw.Write((byte)(value ? 1 : 0)); }
        public static void pack(BinaryWriter bw, byte value) { bw.Write(value); }
        public static void pack(BinaryWriter bw, UInt16 value) { bw.Write(value); }
        public static void pack(BinaryWriter bw, Int32 value) { bw.Write(value); }
        public static void pack(BinaryWriter bw, UInt32 value) { bw.Write(value); }
        public static void pack(BinaryWriter bw, Int64 value) { bw.Write(value); }
        public static void pack(BinaryWriter bw, UInt64 value) { bw.Write(value); }
        public static void pack(BinaryWriter bw, byte[] buffer, int offset, int length) { bw.Write(buffer, offset, length); }

        public static void parse(BinaryReader br, out UInt32 value) { value = br.ReadUInt32(); }
        public static void parse(BinaryReader br, out Int32 value) { value = br.ReadInt32(); }
        public static void parse(BinaryReader br, out byte value) { value = br.ReadByte(); }
        public static void parse(BinaryReader br, ref bool value) { value = br.ReadByte() != 0; }
        public static void parse(BinaryReader br, ref UInt16 value) { value = br.ReadUInt16(); }
        public static void parse(BinaryReader br, ref Int64 value) { value = br.ReadInt64(); }
        public static void parse(BinaryReader br, ref UInt64 value) { value = br.ReadUInt64(); }

        public static void parse(BinaryReader br, ref string value)
        {
            int length = br.ReadUInt16();
            byte[] bytes = br.ReadBytes(length);
            if (bytes.Length != length) throw new EndOfStreamException();
            value = Encoding.UTF8.GetString(bytes, 0, length);
        }

        public static void parse(BinaryReader br, ref string[] values)
        {
            uint count = br.ReadUInt32();
            string[] result = new string[count];
            for (int i = 0; i < count; i++) parse(br, ref result[i]);
            values = result;
        }

        public static void parse(byte[] payload, int offset, int length, PayloadParser parser)
        {
            using (BinaryReader br = new BinaryReader(new MemoryStream(payload ?? new byte[0], offset, length, false)))
                parser(br);
        }

        public static void parse(byte[] payload, PayloadParser parser)
        {
            parse(payload, 0, payload == null ? 0 : payload.Length, parser);
        }

        public static void parse(byte[] payload, ref UInt32 value)
        {
            UInt32 v = 0;
            parse(payload, br => parse(br, out v));
            value = v;
        }

        public static void parse(byte[] payload, ref bool value)
        {
            bool v = false;
            parse(payload, br => parse(br, ref v));
            value = v;
        }

        public static void parse(byte[] payload, ref string value)
        {
            string v = null;
            parse(payload, br => parse(br, ref v));
            value = v;
        }

        public static byte[] pack(PayloadPacker packer)
        {
            MemoryStream ms = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                if (packer != null) packer(bw);
                bw.Flush();
                return ms.ToArray();
            }
        }
    }
}
