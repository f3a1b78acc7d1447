/*
 * Gives every cache key a SkipCache flag and value equality. ResourceIdentifierBase routes
 * Equals(object) to the subclass's typed Equals only when both objects have exactly the same
 * runtime type. It takes GetHashCode from the subclass, so equal keys also hash alike.
 */
namespace Priteza.WP.Resources
{
    public abstract class ResourceIdentifier
    {
        public readonly bool SkipCache;

        protected ResourceIdentifier(bool ignoreCache)
        {
            SkipCache = ignoreCache;
        }
    }

    public abstract class ResourceIdentifierBase<TThis> : ResourceIdentifier where TThis : ResourceIdentifierBase<TThis>
    {
        protected ResourceIdentifierBase(bool ignoreCache) : base(ignoreCache)
        {
        }

        protected abstract int GetHashCodeImpl();
        protected abstract bool Equals(TThis other);

        private bool Equals(ResourceIdentifierBase<TThis> other)
        {
            // The cast cannot fail, because Equals(object) has already checked that the runtime
            // types match.
            return Equals((TThis)other);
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
            // Requires an exact type match, so keys of different classes never compare equal, even
            // when their fields match.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ResourceIdentifierBase<TThis>)obj);
        }

        public override int GetHashCode()
        {
            return GetHashCodeImpl();
        }
    }
}
