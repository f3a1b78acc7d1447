/*
 * A mural whose position starts at a 1 mm scale and which gets its own bottom and top faces; Clone
 * rebuilds it from the same metadata, shape and space.
 */
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Shared.DataModel
{
    public class FreeMural : Mural
    {
        public FreeMural(MuralMetadata metadata, Area shape, CoordinateSpace2d createCoordinateSpace2D)
            : base(shape, createCoordinateSpace2D)
        {
            Metadata = metadata;
            Position = new BoxObjectPositionInfo();
            Position.Scale = Distance3.FromMM(1.0f);
            BottomFace = new ConstructionFace(this);
            TopFace = new ConstructionFace(this);
        }

        public override IPickableItem Clone()
        {
            var nMural = new FreeMural(Metadata, MuralShape, Space) {Position = Position.Clone()};

            // Each face is cloned with the new mural as parent, replacing those its constructor
            // made.
            nMural.BottomFace = BottomFace.Clone(nMural);
            nMural.TopFace = TopFace.Clone(nMural);
            nMural.Faces = Faces.Select(t => t.Clone(nMural)).ToList();
            return nMural;
		}
    }
}
