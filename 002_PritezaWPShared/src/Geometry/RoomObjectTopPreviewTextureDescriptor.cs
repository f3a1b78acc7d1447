/*
 * Identifies a texture by a manufacturer id and object id pair and compares by value, so two
 * descriptors built from the same pair are equal and hash alike. Accept hands the instance to a
 * visitor.
 */
using System;

namespace Priteza.WP.Shared.Geometry
{
    public class RoomObjectTopPreviewTextureDescriptor : ITextureDescriptor
    {
        public readonly string ManufacturerId;
        public readonly string ObjectId;

        public RoomObjectTopPreviewTextureDescriptor(string manufacturerId, string objectId)
        {
            ManufacturerId = manufacturerId;
            ObjectId = objectId;
        }

        public bool IgnoreCache
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The static type of this picks the visitor's Visit overload for this descriptor type.
        /// </summary>
        public void Accept(ITextureDescriptorVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact runtime type, so a subclass instance never equals a base instance
            // and equality stays symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((RoomObjectTopPreviewTextureDescriptor)obj);
        }

        public override int GetHashCode()
        {
            // Null parts count as 0 and unchecked lets the sum wrap. Swapped ids give the same
            // hash, but Equals still tells them apart.
            return unchecked((ManufacturerId != null ? ManufacturerId.GetHashCode() : 0) + (ObjectId != null ? ObjectId.GetHashCode() : 0));
        }

        protected bool Equals(RoomObjectTopPreviewTextureDescriptor other)
        {
            // object.Equals treats two null fields as equal and never calls Equals on a null
            // field.
            return object.Equals(ManufacturerId, other.ManufacturerId) && object.Equals(ObjectId, other.ObjectId);
        }

        public static bool operator ==(RoomObjectTopPreviewTextureDescriptor left, RoomObjectTopPreviewTextureDescriptor right)
        {
            // object.Equals returns true for two nulls and false for one, and otherwise calls the
            // overridden Equals.
            return object.Equals(left, right);
        }

        public static bool operator !=(RoomObjectTopPreviewTextureDescriptor left, RoomObjectTopPreviewTextureDescriptor right)
        {
            return !object.Equals(left, right);
        }
    }
}
