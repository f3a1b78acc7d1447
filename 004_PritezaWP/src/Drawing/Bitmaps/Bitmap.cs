/*
 * Contracts for decoding an image stream into a grid of Float4 values, probing its size, or making
 * a texture from it.
 */
using System.IO;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using GalmeRel;

namespace Priteza.WP.Drawing.Bitmaps
{
    public interface IBitmapDecoder
    {
        bool CanDecode(Stream stream);

        Float4[,] Decode(Stream stream);

        bool TryGetImageSize(Stream stream, out Float2 size);
    }

    public interface ITextureFactory
    {
        ITexture MakeTexture(Stream stream);
    }
}
