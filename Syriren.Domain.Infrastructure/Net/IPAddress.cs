using System;

namespace Syriren.Net
{
    /// <summary>IPv4 addresses as the protocol carries them: a UInt32 whose high byte is the first octet (0x7F000001 is 127.0.0.1).</summary>
    public static class IPAddress
    {
        public static uint fromString(string ip)
        {
            string[] parts = (ip ?? string.Empty).Trim().Split('.');
            if (parts.Length != 4) return 0;
            uint value = 0;
            foreach (string part in parts)
            {
                byte b;
                if (!byte.TryParse(part, out b)) return 0;
                value = (value << 8) | b;
            }
            return value;
        }

        public static string toString(this uint ip)
        {
            return string.Format("{0}.{1}.{2}.{3}", ip >> 24, (ip >> 16) & 0xFF, (ip >> 8) & 0xFF, ip & 0xFF);
        }
    }
}
