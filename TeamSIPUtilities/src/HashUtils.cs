/*
 * Hashes the text's UTF-8 bytes with SHA-256 and writes the 32-byte result as 64 lowercase hex
 * digits.
 */
using System.Security.Cryptography;
using System.Text;

namespace TeamSIPUtilities
{
    public static class HashUtils
    {
        /// <summary>
        /// SHA-256 of the UTF-8 text as lowercase hex.
        /// </summary>
        public static string ComputeSha256Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder builder = new StringBuilder();
                // Each byte becomes exactly two digits, so 10 gives "0a"; null text throws in
                // GetBytes.
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }
    }
}
