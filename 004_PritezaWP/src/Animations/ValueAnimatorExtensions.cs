/*
 * Wraps any value animator in an EasingValueAnimator, defaulting to ease-in-out, so easing can be
 * added to an animator in one call.
 */
namespace Priteza.WP.Animations
{
  public static class ValueAnimatorExtensions
  {
    public static IValueAnimator<T> WithEase<T>(this IValueAnimator<T> animator, IEasingFunction easing, EasingMode mode = EasingMode.EaseInOut)
    {
      return new EasingValueAnimator<T>(animator, easing) {EasingMode = mode };
    }
  }
}
