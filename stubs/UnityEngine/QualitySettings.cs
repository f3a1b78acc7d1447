// Stands in for Unity's UnityEngine.QualitySettings: the chosen quality level (it changes nothing,
// as nothing renders).
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int _level;

		public static string[] names { get; } = { "Low", "Medium", "High" };

		public static int GetQualityLevel()
		{
			return _level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			_level = index;
		}
	}
}
