/*
 * Factories that produce block murals from stored settings. Each factory keeps a shape, a
 * coordinate space, metadata and a size. The default factory builds a fresh block scaled to that
 * size, optionally with empty faces, while the predefined one copies the faces of an existing
 * mural onto each new block.
 */
namespace Priteza.WP.Views
{
    using System.Linq;
    using Priteza.Geom2D.Shapes;
    using GalmeRel;
    using Priteza.WP.DataModel.Helpers;
    using Priteza.WP.Shared.DataModel;
    using GalmeRel.Measurements;

    public abstract class MuralFactory
    {
        protected CoordinateSpace2d CoordinateSpace;
        protected MuralMetadata Metadata;
        protected Area MuralShape;
        protected Distance3 MuralSize;

        public MuralFactory(Area muralShape, CoordinateSpace2d coordinateSpace, MuralMetadata metadata,
            Distance3 muralSize)
        {
            MuralShape = muralShape;
            CoordinateSpace = coordinateSpace;
            Metadata = metadata;
            MuralSize = muralSize;
        }

        public abstract Mural CreateMural(bool createEmptyFaces = false);
    }

    public class DefaultBlockFactory : MuralFactory
    {
        /// <summary>
        /// The default shape is a 1 by 1 rectangle starting at (-0.5, -0.5), in a space spanned by
        /// the X and Y unit vectors from the origin.
        /// </summary>
        public DefaultBlockFactory(MuralMetadata metadata, Distance3 muralSize) : base(
            new Area(new Rectangle2D(-0.5, -0.5, 1, 1)),
            CoordinateSpace2d.FromPoints(
                Float3.Zero,
                Float3.UnitX,
                Float3.UnitY), metadata, muralSize)
        {
        }

        public override Mural CreateMural(bool createEmptyFaces = false)
        {
            Block block = new Block(Metadata);
            if (createEmptyFaces)
            {
                // Only on request are four empty faces generated; otherwise Faces is left as Block
                // sets it.
                block.Faces = MuralHelper.CreateEmptyFaces(block, 4);
            }
            block.Position.Scale = MuralSize;
            return block;
        }
    }

    public class PredefinedBlockFactory : MuralFactory
    {
        private readonly Mural _mural;

        /// <summary>
        /// The source mural's shape is cloned once, here; its scale becomes the size of every block
        /// this factory creates.
        /// </summary>
        public PredefinedBlockFactory(Mural mural) : base(mural.MuralShape.Clone(), mural.Space, mural.Metadata,
            mural.Position.Scale)
        {
            _mural = mural;
        }

        /// <summary>
        /// createEmptyFaces is ignored; the side faces, top face and bottom face are each cloned
        /// against the new block.
        /// </summary>
        public override Mural CreateMural(bool createEmptyFaces = false)
        {
            Block block = new Block(Metadata);
            block.Position.Scale = MuralSize;
            block.Faces =
                _mural.Faces.Select(t => t.Clone(block)).ToList();
            block.TopFace = _mural.TopFace.Clone(block);
            block.BottomFace = _mural.BottomFace.Clone(block);
            return block;
        }
    }
}
