/*
 * Drives one property of one target across a fixed time window. Each OnTick turns the given time
 * into a fraction of that window, asks the value animator for the value at that fraction and
 * writes it to the target through the setter. Completed is raised on the first tick at or after
 * the end.
 */
using System;
using Alpha;

namespace Priteza.WP.Animations
{
  /// <summary>
  /// Represents a still-ongoing animation.
  /// </summary>
  public class Animation<TTarget, TProperty> : IAnimation<TProperty>
  {
    private readonly TTarget _target;
    private readonly DateTime _end;
    private readonly AnimationPropertyDescriptor _propertyDescriptor;
    private readonly Action<TTarget, TProperty> _setter;
    private readonly DateTime _start;
    private readonly long _totalTicks;
    public readonly WeakEvent<Action> Completed = new WeakEvent<Action>();


    public Animation(IValueAnimator<TProperty> animator, AnimationPropertyDescriptor propertyDescriptor, Action<TTarget, TProperty> setter, DateTime start, DateTime end, TTarget target)
    {
      Animator = animator;
      _start = start;
      _end = end;
      _target = target;
      _totalTicks = end.Subtract(start).Ticks;
      State = AnimationState.NotStarted;
      _propertyDescriptor = propertyDescriptor;
      _setter = setter;
    }

    public IValueAnimator<TProperty> Animator { get; private set; }

    public AnimationPropertyDescriptor PropertyDescriptor
    {
      get { return _propertyDescriptor; }
    }

    public AnimationState State { get; private set; }

    public void OnTick(DateTime time)
    {
      // This is the fraction of the window that has elapsed: with a start of 0, an end of 1000
      // ticks and a time of 250, it is 0.25. When start equals end this divides by zero, but then
      // every time either reaches the end branch (clamped to 1.0) or the start branch (nothing
      // written), so the quotient is never used.
      var normalized = (double) time.Subtract(_start).Ticks/_totalTicks;

      var raise = false;

      // Clamping to 1.0 makes the last written value exactly the animator's end value, even when
      // the tick arrives late.
      if (time >= _end)
      {
         normalized = 1.0d;

        // While State stays Completed, later ticks past the end write the final value again but
        // don't raise Completed a second time.
        if (State != AnimationState.Completed)
        {
          raise = true;
          State = AnimationState.Completed;
        }
      }
      else if (time <= _start)
      {
         State = AnimationState.NotStarted;
      }
      else
      {
         State = AnimationState.Running;
      }

      // Values are written only while Running or Completed; at or before the start the target is
      // left as it was.
      if (State != AnimationState.NotStarted)
      {
         var target = Animator.GetAt(normalized);
        _setter(_target, target);
      }

      // The event is raised after the setter, so handlers already see the final value on the
      // target.
      if (raise)
      {
        Completed.Raise(action => action());
      }
    }
  }
}
