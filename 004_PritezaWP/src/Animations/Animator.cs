/*
 * Runs property animations on arbitrary objects by name. Animate compiles a getter and setter for
 * the type and property through expression trees and caches them for all instances. It wraps the
 * value animator in a quartic ease-in-out unless ease is false, and replaces any animation already
 * on the same target and property. UpdateAnimations must be called repeatedly to tick every
 * animation at the time provider's current time, drop completed ones and raise AllAnimationsEnded
 * once the set empties. In TestMode a shared settable clock is used, and each Animate call jumps
 * straight to the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Alpha;
using Priteza.WP.Annotations;
using Priteza.WP.Tests.Animations;

namespace Priteza.WP.Animations
{
  /// <summary>
  /// The Animator class has intentionally been designed not to support concurrent manipulation of properties (i.e. 
  /// two or more animations targeting the same object).
  /// </summary>
  public class Animator
  {
    public WeakEvent<Action> AnimationStarted;
    public WeakEvent<Action> AllAnimationsEnded;

    /// <summary>
    /// Read in the constructor and on every Animate call, so it must already be set when an
    /// Animator is created for test mode to apply.
    /// </summary>
    public static bool TestMode;

    public Animator([CanBeNull] ITimeProvider timeProvider = null)
    {
      AnimationStarted = new WeakEvent<Action>();
      AllAnimationsEnded = new WeakEvent<Action>();
      // Entries are kept by reference. A second animation for the same slot is prevented only by
      // the descriptor check in Animate, not by the set.
      _animations = new HashSet<IAnimation>(ReferenceEqualityComparer<IAnimation>.Instance);

      if (timeProvider == null) timeProvider = SystemDateTimeNowProvider.Instance;

      _timeProvider = timeProvider;
      
      if (TestMode)
      {
        // In test mode the custom clock takes the place of any provider that was passed in.
        _timeProvider = _customTimeProvider = CustomTimeProvider.Instance;
      }
    }

    public void Animate<T, TProperty>([NotNull] T target, [NotNull] string property,
      [NotNull] IValueAnimator<TProperty> animator, TimeSpan duration, bool ease = true)
    {
      // The record is looked up by the static type T, not the target's runtime type, so the
      // compiled setter takes a T as its first parameter.
      var record = GetRecord(typeof (T), property);

      var start = _timeProvider.Now;
      var end = start + duration;

      var searchAnimator = animator;

      if (ease)
      {
        // The default curve is quartic ease-in-out: slow at both ends and fastest around the
        // midpoint.
        searchAnimator = new EasingValueAnimator<TProperty>(animator, new QuarticEase()) {EasingMode = EasingMode.EaseInOut};
      }

      var propertyDescriptor = new AnimationPropertyDescriptor(target, property);

      // This is checked before the old entry is removed, so replacing an existing animation
      // doesn't raise AnimationStarted. It fires only when the set was empty.
      if (_animations.Count == 0)
      {
        AnimationStarted.Raise(t => t());
      }

      // An animation already on this slot is dropped without raising its Completed event.
      _animations.RemoveWhere(animation => animation.PropertyDescriptor.Equals(propertyDescriptor));
      _animations.Add(new Animation<T, TProperty>(searchAnimator, propertyDescriptor, (Action<T, TProperty>) record.Setter, start, end, target));

      if (TestMode)
      {
        // Setting the clock 1 ms past the end and ticking completes the animation at once and
        // writes its final value. The clock is a shared static instance, so every Animator in test
        // mode sees the jump.
        _customTimeProvider.Now = end.AddMilliseconds(1);
        UpdateAnimations();
      }
    }

    public void CancelAnimations(object target, string propertyName)
    {
      var propertyDescriptor = new AnimationPropertyDescriptor(target, propertyName);
      // Removed animations raise neither Completed nor AllAnimationsEnded.
      _animations.RemoveWhere(animation => Equals(animation.PropertyDescriptor, propertyDescriptor));
    }

    public IAnimation<TProperty> GetAnimation<TProperty>(AnimationPropertyDescriptor descriptor)
    {
      // Returns null when nothing animates this slot. The cast throws if the animation found has a
      // different TProperty.
      return (IAnimation<TProperty>) _animations.FirstOrDefault(animation => Equals(animation.PropertyDescriptor, descriptor));
    }

    /// <summary>
    /// Returns the value the property will settle at: the animator's value at 1.0 while an
    /// animation runs, otherwise the current value read through the cached getter. The getter is
    /// looked up by the target's runtime type.
    /// </summary>
    public TProperty GetAnimationTarget<TProperty>(object target, string property)
    {
      var descriptor = new AnimationPropertyDescriptor(target, property);
      var animation = GetAnimation<TProperty>(descriptor);

      if (animation != null)
      {
        return animation.Animator.GetAt(1.0d);
      }

      var record = GetRecord(target.GetType(), property);

      return (TProperty) record.Getter.DynamicInvoke(target);
    }

    public void UpdateAnimations()
    {
      // Completed animations are collected first and removed after the loop, because removing from
      // a HashSet while enumerating it throws.
      var removed = new List<IAnimation>();

      var now = _timeProvider.Now;

      foreach (var animation in _animations)
      {
        animation.OnTick(now);

        if (animation.State == AnimationState.Completed)
        {
          removed.Add(animation);
        }
      }

      foreach (var animation in removed)
      {
        _animations.Remove(animation);
      }

      // This fires only when this call removed something and nothing is left, so updating an
      // already empty set raises nothing.
      if (!_animations.Any() && removed.Any())
      {
        AllAnimationsEnded.Raise(t => t());
      }
    }

    /// <summary>
    /// The cache is static and shared by every Animator, so each type and property pair is compiled
    /// once per process.
    /// </summary>
    private Record GetRecord(Type targetType, string propertyName)
    {
      Record record;
      var key = new Key(targetType, propertyName);

      if (CompiledExpressions.TryGetValue(key, out record))
      {
        return record;
      }

      var propertyInfo = targetType.GetProperty(propertyName);
      var setMethod = propertyInfo.GetSetMethod();
      var getMethod = propertyInfo.GetGetMethod();

      var targetExpression = Expression.Parameter(targetType, "target");
      var valueExpression = Expression.Parameter(propertyInfo.PropertyType, "value");

      // Builds (target, value) => target.set_Property(value), typed to the declaring type and the
      // property type.
      var setExpression = Expression.Lambda(
        Expression.Call(
          targetExpression, setMethod, valueExpression),
        targetExpression,
        valueExpression);

      var getExpression = Expression.Lambda(Expression.Call(targetExpression, getMethod), targetExpression);
      record = new Record(propertyName, getExpression.Compile(), setExpression.Compile());
      CompiledExpressions.Add(key, record);
      return record;
    }

    /// <summary>
    /// The cache key, with value equality over target type and property name.
    /// </summary>
    private class Key
    {
      public readonly string Property;
      public readonly Type TargetType;

      public Key(Type targetType, string property)
      {
        TargetType = targetType;
        Property = property;
      }

      public override bool Equals(object obj)
      {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((Key) obj);
      }

      public override int GetHashCode()
      {
        return (TargetType.GetHashCode()*397) ^ Property.GetHashCode();
      }

      protected bool Equals(Key other)
      {
        return
          TargetType.Equals(other.TargetType) &&
          string.Equals(Property, other.Property);
      }
    }

    private class Record
    {
      /// <summary>
      /// Getter and Setter are stored as untyped Delegate, so callers either cast them to concrete
      /// Func/Action types or use DynamicInvoke.
      /// </summary>
      public readonly Delegate Getter;
      public readonly string Name;
      public readonly Delegate Setter;

      public Record(string name, Delegate getter, Delegate setter)
      {
        Setter = setter;
        Name = name;
        Getter = getter;
      }
    }

    private static readonly Dictionary<Key, Record> CompiledExpressions = new Dictionary<Key, Record>();
    private readonly HashSet<IAnimation> _animations;
    private readonly CustomTimeProvider _customTimeProvider;
    private readonly ITimeProvider _timeProvider;
  }
}
