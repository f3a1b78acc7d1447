/*
 * Abstract base for a flat construction defined by a 2D area in its own coordinate space, with a
 * top face, a bottom face and a list of further faces. AllFaces returns the top and bottom faces
 * first and then Faces in list order, and MainFace is the top face. Concrete subclasses supply
 * Clone. MuralMetadata holds the name and order number used for preview info.
 */
using System;
using System.Collections.Generic;
using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel;

namespace Priteza.WP.Shared.DataModel
{
    public abstract class Mural:Construction, IBoxPositionedItem, IPickableItem, ICloneable<IPickableItem>
    {
        public readonly CoordinateSpace2d Space;
        public List<ConstructionFace> Faces  = new List<ConstructionFace>();

        public Mural(Area muralShape, CoordinateSpace2d space)
        {
            MuralShape = muralShape;
            Space = space;
        }

        public MuralMetadata Metadata { get; protected set; }

        public override ConstructionFace[] AllFaces
        {
            get
            {
                var allFaces = new List<ConstructionFace>();
                // The top and bottom faces are added even when they are unset, so the array can
                // contain null entries.
                allFaces.AddRange(new[]{TopFace, BottomFace});
                allFaces.AddRange(Faces);
                return allFaces.ToArray();
            }
        }

        public override ConstructionFace MainFace
        {
            get { return TopFace; }
        }

        public BoxObjectPositionInfo Position { get; set; }
        public ConstructionFace BottomFace;
        public readonly Area MuralShape;
        public  ConstructionFace TopFace;

        public abstract IPickableItem Clone();

        public virtual bool IsSelectable
        {
            get { return true; }
        }
    }

    public class MuralMetadata:IPreviewableMetadata, IPrevievableItem
    {
        public MuralMetadata(string name, string orderNumber)
        {
            Name = name;
            OrderNumber = orderNumber;
        }

        public string Description { get; private set; }

        public string ManufacturerName { get; private set; }

        public string Name { get; private set; }

        public string OrderNumber { get; private set; }

        /// <summary>
        /// The preview info is built from the order number and a fixed label.
        /// </summary>
        public PrevievableItemInfo GetInfo()
        {
            return new PrevievableItemInfo(OrderNumber, "PriteZa");
        }
    }
}
