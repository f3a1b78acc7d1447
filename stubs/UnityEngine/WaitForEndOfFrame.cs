// Stands in for Unity's UnityEngine.WaitForEndOfFrame: a coroutine yielding it resumes after the
// frame's rendering and OnGUI.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
