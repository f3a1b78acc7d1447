/*
 * Identifies one tile variant of a manufacturer's object by adding a variant index to the base
 * identification, so instances compare and hash by value and can serve as dictionary keys.
 */
namespace Priteza.WP.Resources
{
    public class TileMaterialDataParameters : GenericIdentificationParameters
    {
        public readonly int TileVariantIndex;

        public TileMaterialDataParameters(string manufacturer, string objectId, int variantIndex) : base(manufacturer, objectId)
        {
            TileVariantIndex = variantIndex;
        }

        public bool Equals(TileMaterialDataParameters other)
        {
            if (ReferenceEquals(null, other)) return false;
            // Ordinal comparison of both inherited strings plus the variant index; two null
            // strings count as equal.
            return string.Equals(Manufacturer, other.Manufacturer) && string.Equals(ObjectId, other.ObjectId) && TileVariantIndex == other.TileVariantIndex;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Runtime types must match exactly, so a derived-class instance never equals a base
            // instance here.
            if (obj.GetType() != GetType()) return false;
            return Equals((TileMaterialDataParameters)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null strings contribute 0; unchecked lets the multiply by 397 wrap instead of
                // throwing on overflow.
                var hashCode = (Manufacturer != null ? Manufacturer.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ObjectId != null ? ObjectId.GetHashCode() : 0);
                hashCode = hashCode ^ TileVariantIndex.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(TileMaterialDataParameters left, TileMaterialDataParameters right)
        {
            // Binds to static object.Equals, which handles null on either side before calling
            // Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(TileMaterialDataParameters left, TileMaterialDataParameters right)
        {
            return !Equals(left, right);
        }
    }
}
