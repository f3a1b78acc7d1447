/*
 * Pairs a placed room object with its catalog data. RoomObject keeps the placement in Position,
 * while RoomObjectData keeps the fixed description: dimensions, connection points, mounting
 * details and brand metadata. Cloning rebuilds both layers, so a copied object gets its own
 * position, points and metadata object.
 */
using Alpha;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    public class RoomObject : IBoxPositionedItem, IPickableItem
    {
        public readonly RoomObjectData Data;

        public RoomObject(RoomObjectData data)
        {
            Data = data;
            Position = new BoxObjectPositionInfo();
        }

        public BoxObjectPositionInfo Position { get; set; }

        #region IBoxPositionedItem Members

        public IPickableItem Clone()
        {
            // Clones both the data and the position instead of passing the same objects to the
            // copy.
            return new RoomObject(Data.Clone()){Position = Position.Clone()};
        }

        public Distance3 GetDimensions()
        {
            // Reports the placed scale from Position, not Data.Dimensions, so the result follows
            // any resize of this instance.
            return Position.Scale;
        }

        public bool IsSelectable { get { return true; } }

        #endregion
    }

    public class RoomObjectData : ICloneable<RoomObjectData>
    {
        public readonly Distance3 Dimensions;
        public readonly bool IsSymmetric;
        public readonly SaniMetadata Metadata;

        public readonly Distance MountingHeight;
        public readonly float MountingPivotLocation;
        public readonly Punkt[] Punkts;
        public readonly RoomObjectTopPreviewTextureDescriptor TopPreviewDescriptor;
        public readonly bool AutoAddSanitaryMural;

        public RoomObjectData(Distance3 dimensions, Punkt[] punkts, Distance mountingHeight, float mountingPivotLocation, bool isSymmetric, bool autoAddSaniMural, SaniMetadata metadata)
        {
            // Built from the metadata's BrandID and ObjectID, so metadata must not be null. It is
            // built anew with every new data object, including those made by Clone.
            TopPreviewDescriptor = new RoomObjectTopPreviewTextureDescriptor(metadata.BrandID, metadata.ObjectID);
            Dimensions = dimensions;
            Punkts = punkts;
            Metadata = metadata;
            IsSymmetric = isSymmetric;
            MountingHeight = mountingHeight;
            AutoAddSanitaryMural = autoAddSaniMural;
            MountingPivotLocation = mountingPivotLocation;
        }

        #region ICloneable<RoomObjectData> Members

        public RoomObjectData Clone()
        {
            // Rebuilds each Punkt field by field from its location, both orientations, connection
            // point type, connection id and type. Changes to the clone's points therefore leave
            // the source array untouched. Punkts must not be null.
            var newPunkts = new Punkt[Punkts.Length];
            for(int i=0; i < Punkts.Length; i++)
            {
                newPunkts[i] = new Punkt(Punkts[i].Location, Punkts[i].OrtX, Punkts[i].OrtZ, Punkts[i].ConnectionPointType, Punkts[i].ConnectionId, Punkts[i].Type);
            }
            // Metadata is rebuilt the same way, with the arguments in the constructor's order; the
            // description container is passed as it is.
            var newMetadata = new SaniMetadata(Metadata.ObjectID, Metadata.GlobalObjectID, Metadata.Name, Metadata.Description, Metadata.BrandID, Metadata.BrandName,
                                               Metadata.SeriesID, Metadata.SeriesName, Metadata.TypeDescription, Metadata.OrderNumber, Metadata.Price);
            return new RoomObjectData(Dimensions, newPunkts, MountingHeight, MountingPivotLocation, IsSymmetric, AutoAddSanitaryMural, newMetadata);
        }

        #endregion

        /// <summary>
        /// Catalog details for a sanitary object. The interface members map onto the public fields:
        /// ManufacturerName comes from BrandName, and Description is turned into text through its
        /// ToString.
        /// </summary>
        public class SaniMetadata : IPreviewableMetadata
        {
            public readonly string BrandID;
            public readonly string BrandName;
            public readonly MultilingualContainer<string> Description;
            public readonly string GlobalObjectID;
            public readonly string Name;
            public readonly string ObjectID;
            public readonly string OrderNumber;
            public readonly string SeriesID;
            public readonly string SeriesName;
            public readonly string TypeDescription;
            public readonly string Price;

            public SaniMetadata(string objectID, string globalObjectID, string name, MultilingualContainer<string> description, string brandId, string brandName, string seriesId, string seriesName, string typeDescription, string orderNumber, string price)
            {
                ObjectID = objectID;
                GlobalObjectID = globalObjectID;
                Name = name;
                Description = description;
                BrandID = brandId;
                BrandName = brandName;
                SeriesID = seriesId;
                TypeDescription = typeDescription;
                OrderNumber = orderNumber;
                SeriesName = seriesName;
                Price = price;
            }

            #region IPreviewableMetadata Members

            public string ManufacturerName
            {
                get { return BrandName; }
            }

            string IPreviewableMetadata.Description
            {
                get { return Description.ToString(); }
            }

            string IPreviewableMetadata.Name
            {
                get { return Name; }
            }

            string IPreviewableMetadata.OrderNumber
            {
                get { return OrderNumber; }
            }

            #endregion

            public PrevievableItemInfo GetInfo()
            {
                // Identifies the item by its ObjectID and BrandID.
                return new PrevievableItemInfo(ObjectID, BrandID);
            }
        }
    }
}
