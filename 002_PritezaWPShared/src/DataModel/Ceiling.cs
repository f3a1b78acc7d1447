/*
 * A Construction with a single face that is both MainFace and the only entry of AllFaces. Clone
 * makes a new ceiling and replaces the face its constructor made with a clone of this ceiling's
 * face, passing the new ceiling.
 */
using System;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using Priteza.Geom2D;
using GalmeRel.Measurements;
using Priteza.WP.Shared.WebProtocol;
using Alpha;

namespace Priteza.WP.Shared.DataModel
{
    public class Ceiling : Construction, IPickableItem, ICloneable<IPickableItem>
    {
        public Ceiling()
            : base()
        {
            Face = new ConstructionFace(this, true);
        }

        public ConstructionFace Face;

        public override ConstructionFace[] AllFaces
        {
            get
            {
                // Builds a new array on every call, so changing the returned array does not
                // replace Face.
                return new ConstructionFace[] { Face };
            }
        }

        public override ConstructionFace MainFace
        {
            get
            {
                return Face;
            }
        }

        public IPickableItem Clone()
        {
            Ceiling c = new Ceiling();
            c.Face = this.Face.Clone(c);
            return c;
        }

        public bool IsSelectable
        {
            get { return true; }
        }
    }
}
