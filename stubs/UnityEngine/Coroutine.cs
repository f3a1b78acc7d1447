// Stands in for Unity's UnityEngine.Coroutine: a running coroutine, made by StartCoroutine. Another
// coroutine that yields it waits until it ends.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Routine = routine;
			Stack.Push(routine);
		}

		internal MonoBehaviour Owner { get; }

		internal IEnumerator Routine { get; }

		/// <summary>
		/// The routine and the nested IEnumerators it yielded, innermost on top.
		/// </summary>
		internal Stack<IEnumerator> Stack { get; } = new Stack<IEnumerator>();

		/// <summary>
		/// What the innermost routine yielded last.
		/// </summary>
		internal object Waiting { get; set; }

		internal int WaitFrame { get; set; }

		internal float WaitUntil { get; set; }

		internal bool Done { get; set; }
	}
}
