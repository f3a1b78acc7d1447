/*
 * Measures elapsed time between calls. The constructor records the provider's current time, and
 * each NextDelta returns the gap since the previous reading, then stores the new reading for the
 * next call.
 */
using System;
using Priteza.WP.Animations;

namespace Priteza.WP.Utils {
  public class TimeDeltaCalculator {
    private DateTime? _lastTime;
    private readonly ITimeProvider _timeProvider;

    public TimeDeltaCalculator(ITimeProvider timeProvider) {
      _timeProvider = timeProvider;
      _lastTime = _timeProvider.Now;
    }

    public TimeSpan NextDelta() {
      if (!_lastTime.HasValue)
        throw new InvalidOperationException("Uninitialized time delta calculator.");
      var newTime = _timeProvider.Now;
      var result = newTime - _lastTime.Value;
      _lastTime = newTime;
      return result;
    }
  }
}
