/*
 * A settable clock: Now returns whatever was last assigned, Ticks reads and writes the same moment
 * as a tick count, and Animator uses the shared Instance in test mode.
 */
using System;
using Priteza.WP.Animations;

namespace Priteza.WP.Tests.Animations
{
  public class CustomTimeProvider : ITimeProvider
  {
    // ReSharper disable once InconsistentNaming
    public static CustomTimeProvider Instance = new CustomTimeProvider();

    public long Ticks
    {
      get { return Now.Ticks; }
      set { Now = new DateTime(value); }
    }

    public DateTime Now { get; set; }
  }
}
