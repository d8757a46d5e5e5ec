using System.Security.Cryptography;

namespace Syriren.Crypt
{
    public static class Hash
    {
        /// <summary>SHA-1 of a followed by b (20 bytes).</summary>
        public static byte[] SHA1HashBuffer(byte[] a, byte[] b)
        {
            using (SHA1 sha = SHA1.Create())
            {
                sha.TransformBlock(a, 0, a.Length, null, 0);
                sha.TransformFinalBlock(b, 0, b.Length);
                return sha.Hash;
            }
        }
    }
}
