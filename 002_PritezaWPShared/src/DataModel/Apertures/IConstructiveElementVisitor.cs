/*
 * Visitor with one Visit overload for each of seven aperture element classes, such as frames,
 * glass, handles and sealants. Code can handle each element kind without type checks.
 */
namespace Priteza.WP.Shared.DataModel.Apertures
{
    using Priteza.WP.Shared.DataModel.Apertures.Elements;

    public interface IConstructiveElementVisitor
    {
        void Visit(DoubleSideFrameElement element);

        void Visit(FrameElement element);

        void Visit(GlassElement element);

        void Visit(HandleElement element);

        void Visit(HorizontalProfileElement element);

        void Visit(RubberSealantElement element);

        void Visit(SingleProfileElement element);
    }
}
