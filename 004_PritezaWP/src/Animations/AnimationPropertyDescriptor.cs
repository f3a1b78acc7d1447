/*
 * Names an animated slot as a target object plus a property name. Equality and hash cover both
 * parts, so two descriptors built separately for the same pair match. The Animator relies on this
 * to find, replace or cancel the animation for that slot.
 */
using Priteza.WP.Annotations;

namespace Priteza.WP.Animations
{
  /// <summary>
  /// Provides a way to distinguish certain animations.
  /// </summary>
  public class AnimationPropertyDescriptor
  {
    public readonly string Property;
    public readonly object Target;


    /// <exception cref="System.ArgumentNullException"></exception>
    public AnimationPropertyDescriptor([NotNull] object target, [NotNull] string property)
    {
      if (target == null) 
        throw new System.ArgumentNullException("target");

      if (property == null) 
        throw new System.ArgumentNullException("property");
      
      Target = target;
      Property = property;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) 
        return false;
      
      if (ReferenceEquals(this, obj)) 
        return true;
      
      // The exact runtime types must match, so an instance of a derived class never equals a base
      // instance.
      if (obj.GetType() != GetType()) 
        return false;
      
      return Equals((AnimationPropertyDescriptor) obj);
    }

    public override int GetHashCode()
    {
      // Equal Target and Property give equal hashes, which keeps this consistent with Equals for
      // hashed lookups.
      return (Target.GetHashCode()*397) ^ Property.GetHashCode();
    }

    protected bool Equals(AnimationPropertyDescriptor other)
    {
      // Target is compared with its own Equals, so targets that override Equals can match without
      // being the same object.
      return 
        Target.Equals(other.Target) && 
        string.Equals(Property, other.Property);
    }
  }
}
