using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;

namespace FFT
{
    /// <summary>
    /// <p>A simpler way to use the SymmetricAlgorithm class, namely the RijndaelManaged class, which
    /// implements the AES encryption method.</p>
    /// <p>Key and Vector can be hard-coded (provide anonymity on client machine) or can be generated
    /// by host (provide anonymity between host and client).</p>
    /// </summary>
    public class SimplerAES
    {
        /// <summary>
        /// These are static, so every instance shares one key and vector. Text encrypted by one
        /// instance decrypts with any other.
        /// </summary>
        private static byte[] key = new byte[32];
        private static byte[] vector = new byte[16];

        private System.Security.Cryptography.ICryptoTransform encryptor, decryptor;
        private UTF8Encoding encoder;

        /// <summary>
        /// RijndaelManaged defaults to a 128-bit block with CBC and PKCS7 padding. The 32-byte key
        /// gives AES-256, and the 16-byte vector matches the block.
        /// </summary>
        public SimplerAES()
        {
            RijndaelManaged rm = new RijndaelManaged();
            encryptor = rm.CreateEncryptor(key, vector);
            decryptor = rm.CreateDecryptor(key, vector);
            encoder = new UTF8Encoding();
        }

        public string Encrypt(string unencrypted)
        {
            // With padding, a 5-byte UTF-8 input becomes one 16-byte block, which is 24 Base64
            // characters.
            return Convert.ToBase64String(Encrypt(encoder.GetBytes(unencrypted)));
        }

        public string Decrypt(string encrypted)
        {
            // Text that is not Base64 throws FormatException. Data made with another key usually
            // fails with CryptographicException.
            return encoder.GetString(Decrypt(Convert.FromBase64String(encrypted)));
        }

        public byte[] Encrypt(byte[] buffer)
        {
            return Transform(buffer, encryptor);
        }

        public byte[] Decrypt(byte[] buffer)
        {
            return Transform(buffer, decryptor);
        }

        protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
        {
            MemoryStream stream = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block, so ToArray must run after
            // the using block. ToArray still works on the closed MemoryStream.
            using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
            {
                cs.Write(buffer, 0, buffer.Length);
            }
            return stream.ToArray();
        }
    }
}
