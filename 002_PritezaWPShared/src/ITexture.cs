/*
 * Texture with a Float2 size that can hand out its image as a PNG stream.
 */
namespace Priteza.WP.Shared
{
    using System.IO;

    using GalmeRel;

    public interface ITexture
    {
        Float2 Size { get; }

        Stream GetPngTexture();
    }
}
