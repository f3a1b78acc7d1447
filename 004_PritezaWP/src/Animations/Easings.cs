/*
 * Easing curves that map normalized time onto progress: identity, square and fourth power. All
 * three return 0 at 0 and 1 at 1. Higher powers start slower: at 0.5 they give 0.5, 0.25 and
 * 0.0625.
 */
namespace Priteza.WP.Animations
{
  public class LinearEase : IEasingFunction
  {
    #region IEasingFunction Members

    public double Ease(double normalizedTime)
    {
      return normalizedTime;
    }

    #endregion
  }

  public class QuadraticEase : IEasingFunction
  {
    #region IEasingFunction Members

    public double Ease(double normalizedTime)
    {
      return normalizedTime*normalizedTime;
    }

    #endregion
  }

  public class QuarticEase : IEasingFunction
  {
    #region IEasingFunction Members

    public double Ease(double normalizedTime)
    {
      return normalizedTime*normalizedTime*normalizedTime*normalizedTime;
    }

    #endregion
  }
}
