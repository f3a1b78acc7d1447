using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Priteza.WP.Utils.Encryption
{
    /// <summary>
    /// The program's one encoding for saved documents and catalog images: the 4 bytes "PZE1", a
    /// random 16-byte IV, then the content in AES-256-CBC with PKCS7 padding under the program's
    /// fixed key. Data without the header is rejected, so callers can tell plain data apart.
    /// </summary>
    public class SaveEncryption
    {
        private static readonly byte[] Header = Encoding.ASCII.GetBytes("PZE1");
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Priteza.WP document and image key"));
        private const int IvLength = 16;

        /// <summary>
        /// Encrypts the rest of input; the returned stream is positioned at its start.
        /// </summary>
        public Stream Encrypt(Stream input)
        {
            var plain = new MemoryStream();
            input.CopyTo(plain);

            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(plain.ToArray(), aes.IV, PaddingMode.PKCS7);

                var output = new MemoryStream();
                output.Write(Header, 0, Header.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                output.Write(cipher, 0, cipher.Length);
                output.Position = 0;
                return output;
            }
        }

        /// <summary>
        /// Throws InvalidDataException when the rest of input is not in this encoding, and
        /// CryptographicException when it is damaged.
        /// </summary>
        public byte[] Decrypt(Stream input)
        {
            var buffer = new MemoryStream();
            input.CopyTo(buffer);
            var data = buffer.ToArray();

            if (data.Length < Header.Length + IvLength || !HasHeader(data))
            {
                throw new InvalidDataException("The data is not encrypted.");
            }

            var iv = new byte[IvLength];
            Array.Copy(data, Header.Length, iv, 0, IvLength);
            int offset = Header.Length + IvLength;
            var cipher = new byte[data.Length - offset];
            Array.Copy(data, offset, cipher, 0, cipher.Length);

            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7);
            }
        }

        private static bool HasHeader(byte[] data)
        {
            for (int i = 0; i < Header.Length; i++)
            {
                if (data[i] != Header[i]) return false;
            }
            return true;
        }
    }
}
