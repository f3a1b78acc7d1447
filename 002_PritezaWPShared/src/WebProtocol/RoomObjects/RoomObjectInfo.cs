/*
 * Describes a catalog room object by Id and BrandId, optionally carrying RoomObjectData built from
 * metadata, dimensions, pins and mounting settings. The metadata constructor copies the identity
 * fields and builds Data, while the id constructor leaves Data, Name and Description null. The ==
 * and != operators compare Id and BrandId, while Equals and GetHashCode keep object's
 * reference-based behavior.
 */
using System.Diagnostics;
using Priteza.WP.Shared.DataModel;
using static Priteza.WP.Shared.DataModel.RoomObjectData;
using GalmeRel.Measurements;


namespace Priteza.WP.Shared.WebProtocol.RoomObjects
{
    [DebuggerDisplay("{Brand}, {Id}: {Name}")]
    public class RoomObjectInfo : ICatalogItem, IPrevievableItem
    {
        /// <summary>
        /// Data stays null here, so the Name getter returns the unset _name, which is null.
        /// </summary>
        public RoomObjectInfo(string id, string brandId)
        {
            BrandId = brandId;
            Id = id;
        }

        public RoomObjectInfo(SaniMetadata metadata, Distance3 dimensions, Distance mountingHeight, float mountintPivotLocation, bool isSymmetric, Punkt[] pins, bool autoAddSanyMural)
        {
            Name = metadata.Name;
            Id = metadata.ObjectID;
            BrandId = metadata.BrandID;
            // ToString is called on metadata.Description, so that value must not be null.
            Description = metadata.Description.ToString();

            // Once Data is set, the Name getter ignores the _name copied above and uses
            // Data.Metadata.OrderNumber.
            Data = new RoomObjectData(dimensions, pins, mountingHeight, mountintPivotLocation, isSymmetric, autoAddSanyMural, metadata);
        }

        public string BrandId { get; private set; }

        public string Description { get; private set; }

        public RoomObjectData Data { get; private set; }

        private string _name = null;
        public string Name
        {
            get
            {
                if (Data == null)
                {
                    return _name;
                }
                if (!string.IsNullOrEmpty(Description))
                {
                    // When Data is set, Name is built from the order number, e.g. order
                    // number "A12" with description "Basin" gives "A12 (Basin)". Without Data,
                    // which only the metadata constructor sets, the stored _name is returned.
                    return string.Format(@"{0} ({1})", Data.Metadata.OrderNumber, Description);
                }
                else
                {
                    // With a null or empty Description, order number "A12" gives just "A12".
                    return string.Format(@"{0}", Data.Metadata.OrderNumber);
                }
            }
            private set
            {
                _name = value;
            }
        }
        public string Id { get; private set; }

        /// <summary>
        /// Only Id and BrandId are passed on; Data is not included.
        /// </summary>
        public PrevievableItemInfo GetInfo()
        {
            return new PrevievableItemInfo(Id, BrandId);
        }

        public static bool operator ==(RoomObjectInfo info, RoomObjectInfo info2)
        {
            // Two null references compare equal, and null against an instance compares unequal.
            if (object.ReferenceEquals(info, null) || object.ReferenceEquals(info2, null))
            {
                return object.ReferenceEquals(info, info2);
            }
            else
            {
                // String == is ordinal, so ids that differ only by case are unequal.
                return info.Id == info2.Id && info.BrandId == info2.BrandId;
            }
        }
        public static bool operator !=(RoomObjectInfo info, RoomObjectInfo info2)
        {
            return !(info == info2);
        }
        public override bool Equals(object obj)
        {
            // object's Equals is reference equality, so two instances equal under == can still
            // differ under Equals and in hashing.
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
