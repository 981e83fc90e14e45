/*
 * Encrypts a string into AES-CBC bytes and decrypts such bytes back into a string, using UTF-8
 * text and PKCS7 padding. A round trip works only when both methods get the same key.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TfJSONWebserviceClient
{
    public class AES
    {
        /// <summary>
        /// keyBytes must be 16, 24 or 32 bytes long, or setting Key throws. The output is the UTF-8
        /// length rounded up to the next 16-byte block, so 5 bytes give 16 and 16 bytes give 32.
        /// </summary>
        public static byte[] Encrypt(byte[] keyBytes, string plainText)
        {
            byte[] clearTextBytes = UTF8Encoding.UTF8.GetBytes(plainText);

            byte[] cipherTextBytes;

            using (AesManaged aes = new AesManaged())

            {
                aes.Key = keyBytes;
                aes.IV = new byte[16];

                aes.Padding = PaddingMode.PKCS7;
                aes.Mode = CipherMode.CBC;

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write))
                    {
                        cs.Write(clearTextBytes, 0, clearTextBytes.Length);
                        // Writes the last padded block; if the stream were read before this, the
                        // output would lack that block.
                        cs.FlushFinalBlock();
                        cipherTextBytes = ms.ToArray();
                    }
                }
            }

            return cipherTextBytes;
        }

        public static string Decrypt(byte[] keyBytes, byte[] cipherTextBytes)
        {
            string clearText = "";

            using (AesManaged aes = new AesManaged())
            {

                aes.Key = keyBytes;
                aes.IV = new byte[16];
                aes.Padding = PaddingMode.PKCS7;
                aes.Mode = CipherMode.CBC;

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(aes.Key, aes.IV), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherTextBytes, 0, cipherTextBytes.Length);
                        // A wrong key or damaged input usually fails the padding check here with a
                        // CryptographicException.
                        cs.FlushFinalBlock();
                        byte[] clearTextBytes = ms.ToArray();

                        clearText = UTF8Encoding.UTF8.GetString(clearTextBytes, 0, clearTextBytes.Length);
                    }
                }
            }
            return clearText;
        }
    }
}
