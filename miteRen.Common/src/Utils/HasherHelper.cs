/*
 * Hashes text as its UTF-8 bytes with SHA-256 and returns either the raw 32-byte digest or that
 * digest as hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace miteRen.Common.Utils
{
    public static class HasherHelper
    {
        public static string ComputeSha256HashToString(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] hashBytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // "x2" writes each byte as two lowercase hex digits, so the 32 bytes give a
                    // 64-character string, and byte 10 becomes "0a".
                    sb.Append(hashBytes[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }

        public static byte[] ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                return sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
            }
        }
    }
}
