// Stands in for Unity's UnityEngine.Time: game time advances by StandIn.Engine.DeltaTime each frame.
using System.Diagnostics;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch _clock = Stopwatch.StartNew();

		public static float deltaTime { get { return Engine.DeltaTime; } }

		public static float unscaledDeltaTime { get { return Engine.DeltaTime; } }

		/// <summary>
		/// Game time at the start of this frame, in seconds.
		/// </summary>
		public static float time { get { return Engine.GameTime; } }

		public static int frameCount { get { return Engine.FrameCount; } }

		/// <summary>
		/// Real seconds since the program started.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
	}
}
