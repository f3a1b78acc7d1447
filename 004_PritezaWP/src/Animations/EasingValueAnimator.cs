namespace Priteza.WP.Animations
{
  /// <summary>
  /// Provides a value animator that tweens between two values, using the rate-of-change curve specified
  /// by the easing. I.e. this is the value animator to use if you want to implement "animation acceleration/deceleration".
  /// </summary>
  public class EasingValueAnimator<T> : IValueAnimator<T>
  {
    private readonly IValueAnimator<T> _animator;
    private readonly IEasingFunction _easingFunction;


    public EasingValueAnimator(IValueAnimator<T> animator, IEasingFunction easingFunction)
    {
       _animator = animator;
       _easingFunction = easingFunction;
    }

    public EasingMode EasingMode { get; set; }

    /// <summary>
    /// Maps time through the easing curve before calling the inner animator. The curve's output is
    /// passed in as the inner animator's t.
    /// </summary>
    public T GetAt(double normalizedTime)
    {
      double easing;
    
      // This is not a hack. You can't use the rate-of-change curve to transform the normalized time passed
      // into the animator in cases where the EasingMode is EaseInOut, because the curve would not reflect
      // the accelerating/deceleration properties you would expect.

      switch (EasingMode)
      {
        case EasingMode.EaseIn:
           easing = _easingFunction.Ease(normalizedTime);
          break;
        case EasingMode.EaseOut:
           // EaseOut mirrors the curve. For quartic at t=0.75, the result is 1 - 0.25^4 ≈ 0.996.
           easing = 1.0d - _easingFunction.Ease(1.0d - normalizedTime);
          break;
        default:
           // EaseInOut squeezes the curve into each half. For quartic at t=0.25, the result is
           // 0.5^4 * 0.5 = 0.03125, and t=0.5 gives exactly 0.5.
           if (normalizedTime >= 0.5)
          {
            easing = (1.0d - _easingFunction.Ease((1.0d - normalizedTime) * 2.0d)) * 0.5d + 0.5d;
          }
          else
          {
            easing = _easingFunction.Ease(normalizedTime * 2.0d) * 0.5d;
          }
          break;
      }

      return _animator.GetAt(easing);
    }
  }
}
