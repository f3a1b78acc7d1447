/*
 * Factories that turn an area and a transform into a surface region of one kind: empty, textured
 * or tiled. The base class holds a starting-point offset that defaults to zero and is copied onto
 * every region made. Each subclass adds its own fixed settings, so one factory can stamp out many
 * regions with identical configuration.
 */
namespace Priteza.WP.Views
{
    using Priteza.Geom2D.Shapes;
    using Priteza.WP.Shared.DataModel;
    using Priteza.WP.Shared.DataModel.Tiles;
    using Priteza.WP.Shared.WebProtocol.Materials;
    using GalmeRel.Measurements;

    public abstract class RegionFactory
    {
        protected Distance2 StartingPoint;

        protected RegionFactory()
        {
            StartingPoint = Distance2.Zero;
        }

        protected RegionFactory(Distance2 startingPoint)
        {
            StartingPoint = startingPoint;
        }

        /// <summary>
        /// Called once per region; each implementation returns a new region and sets its
        /// StartingPointOffset from StartingPoint.
        /// </summary>
        public abstract SurfaceRegion MakeRegion(Area area, AffineTransform transform);
    }

    public class EmptyRegionFactory : RegionFactory
    {
        public EmptyRegionFactory()
        {
        }

        public EmptyRegionFactory(Distance2 offset) : base(offset)
        {
        }

        public override SurfaceRegion MakeRegion(Area area, AffineTransform transform)
        {
            return new EmptyRegion(area, transform) {StartingPointOffset = StartingPoint};
        }
    }

    public class TexturedRegionFactory : RegionFactory
    {
        private readonly Distance2 _textureSize;
        private readonly Angle _textureRotation;
        private readonly RegionMaterialInfo _material;

        public TexturedRegionFactory(RegionMaterialInfo material)
        {
            _material = material;
            // With only a material given, the texture size is the material's default, the rotation
            // is zero and the offset stays at zero.
            _textureSize = material.DefaultTextureSize;
            _textureRotation = Angle.Zero;
        }

        public TexturedRegionFactory(RegionMaterialInfo material, Distance2 textureSize, Distance2 offset,
            Angle textureRotation) : base(offset)
        {
            _textureSize = textureSize;
            _material = material;
            _textureRotation = textureRotation;
        }

        public override SurfaceRegion MakeRegion(Area area, AffineTransform transform)
        {
            // Size, offset and rotation are fixed when the factory is built, so every region from
            // it is textured identically.
            return new TexturedSurfaceRegion(area, transform, _material)
            {
                WorldTextureSize = _textureSize, StartingPointOffset = StartingPoint, TexturingAngle = _textureRotation
            };
        }
    }

    public class TiledRegionFactory : RegionFactory
    {
        private readonly Grout _grout;
        private readonly ITilingSchema _schema;

        /// <summary>
        /// The offset stays zero with this constructor.
        /// </summary>
        public TiledRegionFactory(ITilingSchema schema)
        {
            _schema = schema;
            // Both shorter constructors fall back to Grout.DefaultGrout; only the three-argument
            // one takes a custom grout.
            _grout = Grout.DefaultGrout;
        }

        public TiledRegionFactory(ITilingSchema schema, Distance2 offset) : base(offset)
        {
            _schema = schema;
            _grout = Grout.DefaultGrout;
        }

        public TiledRegionFactory(ITilingSchema schema, Distance2 offset, Grout grout) : base(offset)
        {
            _schema = schema;
            _grout = grout;
        }

        public override SurfaceRegion MakeRegion(Area area, AffineTransform transform)
        {
            return new TiledSurfaceRegion(area, transform, _schema) {StartingPointOffset = StartingPoint, Grout = _grout};
        }
    }
}
