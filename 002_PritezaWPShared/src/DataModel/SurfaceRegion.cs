/*
 * Defines the two concrete region kinds, textured and tiled; each one's Accept calls the matching
 * Visit overload. Every region starts with FinalArea and OriginalArea pointing to the same shape,
 * and a caller may later assign a different FinalArea. Both Clone methods keep that sharing: the
 * clone's final area is its cloned original unless the source's two areas had diverged.
 */
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.WebProtocol.Materials;
using Point2d = GalmeRel.Measurements.Distance2;
using Angle = GalmeRel.Measurements.Angle;

namespace Priteza.WP.Shared.DataModel
{
    /// <summary>
    /// A region of a surface that is textured, tiled or empty. Callers tell the kinds apart
    /// through the visitor.
    /// </summary>
    public abstract class SurfaceRegion : IPickableItem
    {
        /// <summary>
        /// Same object as OriginalArea until something assigns a different shape; Clone tests this
        /// by reference.
        /// </summary>
        public Area FinalArea;
        public Area OriginalArea;
        public AffineTransform Transform;

        #region IPickableItem Members

        public abstract IPickableItem Clone();

        public bool IsSelectable { get { return true; } }
        #endregion
        public abstract void Accept(ISurfaceRegionVisitor visitor);

        protected SurfaceRegion(Area area, AffineTransform transform)
        {
            OriginalArea = area;
            FinalArea = area;
            Transform = transform;
        }

        public Point2d StartingPointOffset { get;set; }
    }

    public class TexturedSurfaceRegion : SurfaceRegion
    {
        public readonly RegionMaterialInfo MaterialInfo;
        public Point2d WorldTextureSize;
        public Angle TexturingAngle;

        public TexturedSurfaceRegion(Area area, AffineTransform transform, RegionMaterialInfo material) : base(area, transform)
        {
            MaterialInfo = material;
            // Texture size defaults to the material's own default size, and Clone overwrites it
            // with the current value.
            WorldTextureSize = material.DefaultTextureSize;
        }

        public override void Accept(ISurfaceRegionVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// The clone keeps the texture size, angle, offset and final area of this region.
        /// </summary>
        public override IPickableItem Clone()
        {
            // MaterialInfo is handed over as it is, while the area and the transform are cloned.
            var clone = new TexturedSurfaceRegion(OriginalArea.Clone(), Transform.Clone(), MaterialInfo)
                   {
                       WorldTextureSize = WorldTextureSize,
                       TexturingAngle = TexturingAngle,
                       StartingPointOffset = StartingPointOffset
                   };
            // When both areas are one object, the clone's FinalArea already points at its cloned
            // OriginalArea, so the sharing carries over. Only a diverged FinalArea needs its own
            // copy.
            if (!ReferenceEquals(FinalArea, OriginalArea))
                clone.FinalArea = FinalArea.Clone();
            return clone;
        }
    }

    public class TiledSurfaceRegion : SurfaceRegion
    {
        public Grout Grout = Grout.DefaultGrout;

        public TiledSurfaceRegion(Area area, AffineTransform transform, ITilingSchema schema) : base(area, transform)
        {
            TilingSchema = schema;
            Transform = transform;
        }

        public ITilingSchema TilingSchema { get; set; }


        public override void Accept(ISurfaceRegionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override IPickableItem Clone()
        {
            // Unlike the textured kind, the tiling schema and the grout are cloned too, so the
            // copy can be retiled on its own.
            var clone = new TiledSurfaceRegion(OriginalArea.Clone(), Transform.Clone(), TilingSchema.Clone())
                   {
                       Grout = Grout.Clone(),
                       StartingPointOffset = StartingPointOffset
                   };
            if (!ReferenceEquals(FinalArea, OriginalArea))
                clone.FinalArea = FinalArea.Clone();
            return clone;
        }
    }
}
