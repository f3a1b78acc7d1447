namespace Priteza.WP.Resources
{
    /// <summary>
    /// Names a catalog item by its manufacturer and object id. Two instances are equal when both
    /// ids are equal and they are of the same type.
    /// </summary>
    public class GenericIdentificationParameters
    {
        public readonly string Manufacturer;
        public readonly string ObjectId;

        public GenericIdentificationParameters(string manufacturer, string objectId)
        {
            Manufacturer = manufacturer;
            ObjectId = objectId;
        }

        public bool Equals(GenericIdentificationParameters other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (other.GetType() != GetType()) return false;
            return string.Equals(Manufacturer, other.Manufacturer) && string.Equals(ObjectId, other.ObjectId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((GenericIdentificationParameters)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Manufacturer != null ? Manufacturer.GetHashCode() : 0) * 397) ^ (ObjectId != null ? ObjectId.GetHashCode() : 0);
            }
        }
    }
}
