using Priteza.Geom2D.Shapes;

namespace Priteza.WP.Shared.DataModel
{
    public class EmptyRegion : SurfaceRegion
    {
        public EmptyRegion(Area area, AffineTransform transform)
            : base(area, transform)
        {
        }

        public override void Accept(ISurfaceRegionVisitor visitor)
        {
            // The static type EmptyRegion here selects the visitor's matching Visit overload.
            visitor.Visit(this);
        }

        public override IPickableItem Clone()
        {
            // The copy is built from clones, not the same area and transform references, and keeps
            // the offset.
            return new EmptyRegion(OriginalArea.Clone(), Transform.Clone()) {StartingPointOffset = StartingPointOffset};
        }
    }
}
