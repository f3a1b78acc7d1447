/*
 * A construction with one face that is both MainFace and the only entry of AllFaces; it clones but
 * is never selectable.
 */
using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Shared.DataModel
{
    public class Floor : Construction, IPickableItem, ICloneable<IPickableItem>
    {
        public ConstructionFace Face;

        public Floor()
        {
            Face = new ConstructionFace(this);
        }

        public override ConstructionFace[] AllFaces
        {
            get { return new[] {Face}; }
        }

        public override ConstructionFace MainFace
        {
            get { return Face; }
        }

        public IPickableItem Clone()
        {
            var item = new Floor();
            // Replaces the constructor's face so the copy's face has the new floor as parent.
            item.Face = Face.Clone(item);
            return item;
        }

	    public bool IsSelectable => false;
    }
}
