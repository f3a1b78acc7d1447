using System.IO;

namespace Priteza.WP.Utils.Encryption
{
    /// <summary>
    /// Catalog images are stored in the same encoding as saved documents (see SaveEncryption),
    /// which is also how they are produced.
    /// </summary>
    public static class ImageEncryption
    {
        /// <summary>
        /// Returns the image file bytes; throws when data is not encrypted.
        /// </summary>
        public static byte[] Decrypt(byte[] data)
        {
            return new SaveEncryption().Decrypt(new MemoryStream(data));
        }
    }
}
