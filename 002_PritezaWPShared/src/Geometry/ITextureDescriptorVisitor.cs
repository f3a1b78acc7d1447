/*
 * Double-dispatch target for ITextureDescriptor.Accept, with one Visit overload for each of five
 * descriptor classes. Callers can handle each kind without type checks.
 */
namespace Priteza.WP.Shared.Geometry
{
    public interface ITextureDescriptorVisitor
    {
        void Visit(SaniTextureDescriptor descriptor);

        void Visit(TileTextureDescriptor descriptor);

        void Visit(MaterialLibraryTextureDescriptor descriptor);

        void Visit(RoomObjectTopPreviewTextureDescriptor descriptor);

        void Visit(PreviewTextureDescriptor descriptor);
    }
}
