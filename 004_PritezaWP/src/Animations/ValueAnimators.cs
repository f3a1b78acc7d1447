/*
 * Value animators that map progress t, narrowed to float, to a value between a fixed start and end
 * using Lerp. The distance animators convert both ends to native units, interpolate and convert
 * back. The alpha animator changes only the alpha channel and rereads the colour through its
 * getter on every call, so RGB changes made during the animation still show.
 */
using System;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Animations
{
  #region Linear Animators

  /// <summary>
  /// Used to animate the alpha channel of a Float4 color value.
  /// </summary>
  public class ColorAlphaAnimator : IValueAnimator<Float4>
  {
    private readonly Func<Float4> _getter;
    private readonly float _start;
    private readonly float _end;

    public ColorAlphaAnimator(Func<Float4> getter, float start, float end)
    {
      // Both ends must lie in [0, 1] and start may not exceed end, so this animator only raises or
      // holds alpha. A range such as (1, 0) throws.
      if (start < 0.0f || start > 1.0f || end < 0.0f || end > 1.0f || start > end)
      {
        throw new ArgumentException(string.Format("Invalid range: [{0}, {1}]", start, end));  
      }

      _getter = getter;
      _start = start;
      _end = end;
    }

    public Float4 GetAt(double t)
    {
      // The colour is fetched at each call rather than stored, so only its alpha comes from this
      // animator.
      var color = _getter();
      var value = MathHelper.Lerp(_start, _end, (float) t);
      return new Float4(color.RGB(), value);
    }
  }

  public class Float2LinearAnimator : IValueAnimator<Float2>
  {
    private readonly Float2 _start;
    private readonly Float2 _end;

    public Float2LinearAnimator(Float2 start, Float2 end)
    {
      _start = start;
      _end = end;
    }

    public Float2 GetAt(double t)
    {
      // The float cast drops double precision, which is acceptable because t is a fraction.
      return Float2.Lerp(_start, _end, (float) t);
    }
  }

  public class FloatLinearAnimator : IValueAnimator<float>
  {
    private readonly float _start;
    private readonly float _end;

    public FloatLinearAnimator(float start, float end)
    {
      _start = start;
      _end = end;
    }

    public float GetAt(double t)
    {
      return MathHelper.Lerp(_start, _end, (float) t);
    }
  }

  public class Length2LinearAnimator : IValueAnimator<Distance2>
  {
    private readonly Distance2 _end;
    private readonly Distance2 _start;

    public Length2LinearAnimator(Distance2 start, Distance2 end)
    {
      _start = start;
      _end = end;
    }

    public Distance2 GetAt(double t)
    {
        // Interpolation happens on the native-unit Float2, and the result is rebuilt from native
        // units.
        return Distance2.FromNativeUnits(Float2.Lerp(_start.ToNativeUnits(), _end.ToNativeUnits(), (float)t));
    }
  }

  public class LengthLinearAnimator : IValueAnimator<Distance>
  {
    private readonly Distance _end;
    private readonly Distance _start;

    public LengthLinearAnimator(Distance start, Distance end)
    {
      _start = start;
      _end = end;
    }

    public Distance GetAt(double t)
    {
        // Same native-unit round trip as above, for a single distance.
        return Distance.FromNativeUnits(MathHelper.Lerp(_start.ToNativeUnits(), _end.ToNativeUnits(), (float)t));
    }
  }

  #endregion
}
