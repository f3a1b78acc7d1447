/*
 * A free mural on the XY plane. Its outer shape goes to the base class, while its inner shape,
 * size, segment length, height and corner cutting are kept here. Its top face is the main face, it
 * reports itself as not selectable, and Clone rebuilds it face by face.
 */
using System.Linq;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    public class SanitaryMural : FreeMural
    {
        public Area InnerShape;

        public SanitaryMural(MuralMetadata metadata, Area outterShape, Area innerShape, float muralSize, float segmentLength, float height, bool cutCorners)
            : base(metadata, outterShape, CoordinateSpace2d.XYSpace)
        {
            InnerShape = innerShape;
            MuralSize = muralSize;
            SegmentLength = segmentLength;
            Height = height;
            CutCorners = cutCorners;
        }

        public float MuralSize { get; private set; }

        public float SegmentLength { get; private set; }

        public float Height { get; private set; }

        public bool CutCorners { get; private set; }

        public override ConstructionFace MainFace { get { return TopFace; } }

        public override IPickableItem Clone()
        {
            // Shapes and metadata are passed as they are. Position and the top, bottom and side
            // faces are cloned with the new mural as their owner.
            var sanitaryMural = new SanitaryMural(Metadata, MuralShape, InnerShape, MuralSize, SegmentLength, Height, CutCorners)
                                {
                                    Position = Position.Clone()
                                };
            sanitaryMural.BottomFace = BottomFace.Clone(sanitaryMural);
            sanitaryMural.TopFace = TopFace.Clone(sanitaryMural);
            sanitaryMural.Faces = Faces.Select(t => t.Clone(sanitaryMural)).ToList();
            return sanitaryMural;
        }

        public override bool IsSelectable { get { return false; } }
    }
}
