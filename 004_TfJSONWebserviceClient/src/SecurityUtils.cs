using System.Text;
using Org.BouncyCastle.Crypto.Digests;

namespace TfJSONWebserviceClient
{
    public class SecurityUtils
    {
        /// <summary>
        /// SHA-3 (Keccak, FIPS 202) of "user:password" with the given bit length (224, 256, 384 or 512).
        /// Client and service compute it alike, so the password itself never travels.
        /// </summary>
        public static byte[] getSha3Secret(int bits, string user, string pw)
        {
            return getSha3(bits, Encoding.UTF8.GetBytes(user + ":" + pw));
        }

        public static byte[] getSha3(int bits, params byte[][] parts)
        {
            Sha3Digest digest = new Sha3Digest(bits);
            foreach (byte[] part in parts)
            {
                digest.BlockUpdate(part, 0, part.Length);
            }

            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return hash;
        }
    }
}
