// Stands in for Unity's UnityEngine.WaitForSeconds: a coroutine yielding it resumes once that much
// game time (Time.time) has passed.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}

		internal float Seconds { get; }
	}
}
