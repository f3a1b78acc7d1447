/*
 * A wall construction between a start knot and an end knot, with a front face and a back face
 * owned by the wall and a list of extra faces. AllFaces lists the extra faces first, then the
 * front and back faces, and FrontFace is the main face. Clone rebuilds the wall with copies of
 * both knots linked back to the new wall. A nested metadata class supplies fixed wall preview
 * details.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Alpha;
using GalmeRel;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    [DebuggerDisplay("From: {StartKnot}, To: {EndKnot}")]
    public class Wall : Construction, IPickableItem
    {
        public readonly List<ConstructionFace> AdditionalFaces;
        public ConstructionFace BackFace;
        public WallKnot EndKnot;
        public ConstructionFace FrontFace;
        public WallKnot StartKnot;
        public Distance Thickness;

        public Wall()
        {
            FrontFace = new ConstructionFace(this, true);
            BackFace = new ConstructionFace(this, true);
            AdditionalFaces = new List<ConstructionFace>();
        }

        public override ConstructionFace[] AllFaces
        {
            get
            {
                return AdditionalFaces.Concat(new[] {FrontFace, BackFace}).ToArray();
            }
        }

        public override ConstructionFace MainFace { get { return FrontFace; } }

        #region IPickableItem Members

        public IPickableItem Clone()
        {
            var clone = new Wall();
            clone.BackFace = BackFace.Clone(clone);
            clone.FrontFace = FrontFace.Clone(clone);

            // The start knot must be a WallKnot1 and the end knot a WallKnot2; any other kind
            // makes Clone throw InvalidOperationException. Knot clones carry only the location, so
            // each one is relinked here to the new wall.
            var oldStartKnot = StartKnot.Clone() as WallKnot1;
            if(oldStartKnot!=null)
            {
                oldStartKnot.Wall = clone;
                clone.StartKnot = oldStartKnot;
            }
            else
                throw new InvalidOperationException();

            var oldEndKnot = EndKnot.Clone() as WallKnot2;
            if(oldEndKnot!=null)
            {
                // Only the link back to this wall is set, so the copied end knot's NextWall stays
                // unset.
                oldEndKnot.PreviousWall = clone;
                clone.EndKnot = oldEndKnot;
            }
            else
                throw new InvalidOperationException();
            return clone;
        }

        public bool IsSelectable { get { return true; } }

        #endregion

        public class WallMetadata : IPreviewableMetadata
        {
            public WallMetadata()
            {
                Name = "Wall";
                OrderNumber = "6";
            }

            #region IPreviewableMetadata Members

            public string Description { get; private set; }
            public string ManufacturerName { get; private set; }
            public string Name { get; private set; }
            public string OrderNumber { get; private set; }

            #endregion

            public PrevievableItemInfo GetInfo()
            {
                return new PrevievableItemInfo(OrderNumber, "PriteZa");
            }
        }
    }
}
