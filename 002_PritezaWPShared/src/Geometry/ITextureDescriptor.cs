/*
 * Texture description that dispatches to a visitor and exposes an IgnoreCache flag.
 */
namespace Priteza.WP.Shared.Geometry
{
    public interface ITextureDescriptor
    {
        bool IgnoreCache { get; }

        void Accept(ITextureDescriptorVisitor visitor);
    }
}
