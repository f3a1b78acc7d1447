/*
 * A Mural built on a fixed Rectangle2D(-0.5, -0.5, 1, 1) area, in a coordinate space made from the
 * points Float3.Zero, UnitX and UnitY. It starts with fresh top and bottom faces and a default
 * position.
 */
using System.Linq;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using GalmeRel.Measurements;
using Alpha;

namespace Priteza.WP.Shared.DataModel
{
    public class Block : Mural
    {
        public Block(MuralMetadata metadata) :
            base(
            new Area(new Rectangle2D(-0.5, -0.5, 1, 1)),
            CoordinateSpace2d.FromPoints(Float3.Zero, Float3.UnitX, Float3.UnitY)            )
        {
            Metadata = metadata;
            Position = new BoxObjectPositionInfo();
            BottomFace = new ConstructionFace(this, true);
            TopFace = new ConstructionFace(this, true);
        }
        public override IPickableItem Clone()
        {
            var block = new Block(Metadata)
                        {
                            Position = Position.Clone()
                        };
            // Faces are cloned only after the new block exists, so the new block can be passed to
            // each face's Clone; Metadata is shared, not copied.
            block.Faces = Faces.Select(t => t.Clone(block)).ToList();
            block.BottomFace = BottomFace.Clone(block);
            block.TopFace = TopFace.Clone(block);
            return block;
        }
    }
}
