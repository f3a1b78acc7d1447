using System;

namespace Priteza.WP.Animations
{
  /// <summary>
  /// Interface to be implemented by objects that provide time information.
  /// </summary>
  public interface ITimeProvider
  {
    /// <summary>
    /// The current time.
    /// </summary>
    DateTime Now { get; }
  }

  /// <summary>
  /// This provider uses local time, so a clock or daylight-saving change can shift running
  /// animations.
  /// </summary>
  public class SystemDateTimeNowProvider : ITimeProvider
  {
    // ReSharper disable once InconsistentNaming
    public static SystemDateTimeNowProvider Instance = new SystemDateTimeNowProvider();

    /// <summary>
    /// The constructor is private, so the shared Instance is the only way to get this provider.
    /// </summary>
    private SystemDateTimeNowProvider()
    {
    }

    public DateTime Now
    {
      get { return DateTime.Now; }
    }
  }
}
