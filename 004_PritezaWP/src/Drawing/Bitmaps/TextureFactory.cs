/*
 * Holds a single static texture factory, which is null until some code assigns it.
 */
namespace Priteza.WP.Drawing.Bitmaps
{
    public class TextureFactory
    {
        public static ITextureFactory Factory;
    }
}
