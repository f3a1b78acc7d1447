namespace Priteza.WP.Shared.WebProtocol
{
    using System.IO;

    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// ZipFile.IsZipFile(Stream) as the callers know it; the SharpZipLib in use has no such member.
    /// </summary>
    public static class ZipFileExtensions
    {
        extension(ZipFile)
        {
            /// <summary>
            /// True when the stream starts, at its current position, with a zip local file header
            /// ("PK", 3, 4). The position is put back afterwards.
            /// </summary>
            public static bool IsZipFile(Stream stream)
            {
                long start = stream.Position;
                var signature = new byte[4];
                int read = stream.Read(signature, 0, 4);
                stream.Position = start;

                return read == 4 && signature[0] == 0x50 && signature[1] == 0x4B && signature[2] == 0x03 && signature[3] == 0x04;
            }
        }
    }
}
