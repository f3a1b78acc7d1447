// Stands in for Unity's UnityEngine.Random: the engine's shared random numbers.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		/// <summary>
		/// A number in [0, 1].
		/// </summary>
		public static float value { get { return (float)_random.NextDouble(); } }
	}
}
