/*
 * Represents one placed aperture as a Construction. It keeps a reference to its
 * ConstructiveAperture definition and starts from that definition's default mounting depth and
 * hinges direction, while the opening direction always starts as Inside. Its faces come only from
 * FrontHalf, and MainFace is FrontHalf's BackFace. Clone builds a copy that shares the same
 * definition.
 */
using System;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using Priteza.WP.Shared.DataModel.Apertures;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    public class Aperture : Construction, IBoxPositionedItem, IPickableItem, ICloneable<IPickableItem>
    {
        public Aperture(ConstructiveAperture constructiveAperture)
            : base()
        {
            Data = constructiveAperture;
            MountingDepth = Data.DefaultMountingDepth;
            Position = new BoxObjectPositionInfo();
            OpeningDirection = OpeningDirections.Inside;
            HingesDirection = constructiveAperture.DefaultHingesDirection;
            FrontHalf = new HalfAperture();
            BackHalf = new HalfAperture();
        }

        public ConstructiveAperture Data { get; set; }


        public HingesDirections HingesDirection;

        public Distance MountingDepth;

        public OpeningDirections OpeningDirection;

        public HalfAperture FrontHalf;

        public HalfAperture BackHalf;

        public override ConstructionFace[] AllFaces
        {
            get { return FrontHalf.AllFaces; }
        }

        public override ConstructionFace MainFace
        {
            get { return FrontHalf.BackFace; }
        }


        public IPickableItem Clone()
        {
            // The initializer runs after the constructor, so the copied position, hinges, depth
            // and opening direction overwrite the defaults the constructor took from Data.
            var clone = new Aperture(this.Data)
            {
                 Position = this.Position.Clone(), 
                HingesDirection = HingesDirection,
                MountingDepth = MountingDepth,
                OpeningDirection = OpeningDirection
            };

            clone.FrontHalf = FrontHalf.Clone();
            // BackHalf is not copied: the clone gets a fresh half with two new faces created for
            // that half.
            clone.BackHalf = new HalfAperture();

            clone.BackHalf.FrontFace = new ConstructionFace(clone.BackHalf, true);
            clone.BackHalf.BackFace = new ConstructionFace(clone.BackHalf, true);

            return clone;
        }

        public bool IsSelectable
        {
            get { return true; }
        }

        public BoxObjectPositionInfo Position { get; set; }
    }

}
