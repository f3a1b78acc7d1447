// Stands in for Unity's UnityEngine.AsyncOperation: work that finishes in a later frame (a scene load,
// an unload). A coroutine yielding it resumes once it is done.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		/// <summary>
		/// For a scene load: while false the load stops at progress 0.9 and the old scene stays.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }
	}
}
