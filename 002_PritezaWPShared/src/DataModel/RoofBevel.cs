/*
 * Describes a roof bevel as a construction with six fixed faces and a growable list of extra
 * faces, all owned by the bevel. AllFaces lists the extra faces first and the six fixed ones after
 * them, and FrontFace serves as the main face. Depth and mounting height are not stored: they are
 * worked out on each read from DistanceFromWallTop and Angle, so they follow any later change to
 * either. A nested metadata class supplies fixed preview details.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using MathF = System.MathF;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    public class RoofBevel : Construction, IPickableItem
    {
        public readonly List<ConstructionFace> AdditionalFaces;
        public ConstructionFace BackFace;
        public ConstructionFace FrontFace;
        public ConstructionFace LeftBackFace;
        public ConstructionFace LeftFrontFace;
        public ConstructionFace RightBackFace;
        public ConstructionFace RightFrontFace;
        /// <summary>
        /// Starts at zero, and Depth divides by the tangent of this angle, so Angle needs a
        /// non-zero value before Depth is read.
        /// </summary>
        private Angle _angle = Angle.Zero;

        public RoofBevel()
        {
            FrontFace = new ConstructionFace(this, true);
            BackFace = new ConstructionFace(this, true);
            LeftFrontFace = new ConstructionFace(this, true);
            LeftBackFace = new ConstructionFace(this, true);
            RightFrontFace = new ConstructionFace(this, true);
            RightBackFace = new ConstructionFace(this, true);
            AdditionalFaces = new List<ConstructionFace>();
        }

        public override ConstructionFace[] AllFaces
        {
            get
            {
                return AdditionalFaces.Concat(new[] {FrontFace, BackFace, LeftFrontFace, LeftBackFace, RightFrontFace, RightBackFace}).ToArray();
            }
        }

        public override ConstructionFace MainFace { get { return FrontFace; } }

        public Distance DistanceFromWallTop { get; set; }

        public Angle Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public Distance Depth
        {
            get
            {
                // Horizontal run of the slope. With DistanceFromWallTop 1 m and Angle 45 degrees,
                // tan is 1 and Depth is 1 m. At 30 degrees, tan is about 0.577 and Depth is about
                // 1.73 m.
                return DistanceFromWallTop/MathF.Tan(Angle.ToRadians());
            }
        }

        public Distance GetMountingHeight(Distance wallHeight)
        {
            // Example: a 2.5 m wall with DistanceFromWallTop 0.5 m gives 2.0 m.
            return wallHeight - DistanceFromWallTop;
        }

        #region IPickableItem Members

        public IPickableItem Clone()
        {
            // Copies the two measurements and adds one new face, owned by the clone, for each
            // extra face of this bevel. The clone's six fixed faces are the new ones its
            // constructor creates.
            var clone = new RoofBevel {DistanceFromWallTop = DistanceFromWallTop, Angle = Angle};
            for (int i = 0; i < AdditionalFaces.Count; i++)
            {
                clone.AdditionalFaces.Add(new ConstructionFace(clone, true));
            }
            return clone;
        }

        public bool IsSelectable
        {
            get { return true; }
        }

        #endregion

        public class RoofMetadata : IPreviewableMetadata
        {
            public RoofMetadata()
            {
                Name = "Roof";
                OrderNumber = "10";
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
