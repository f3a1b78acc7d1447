// Stands in for Unity's UnityEngine.MonoBehaviour: a script. The engine calls its message methods
// (Awake, OnEnable, Start, Update, ...) by name and runs its coroutines; see StandIn.Engine.
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool Awoken { get; set; }
		internal bool Started { get; set; }

		/// <summary>
		/// True between OnEnable and OnDisable.
		/// </summary>
		internal bool EnableCalled { get; set; }

		/// <summary>
		/// Runs the routine at once up to its first yield; the engine resumes it from then on.
		/// An inactive object can't start one (logged, null returned).
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.StopCoroutine(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopAllCoroutines(this);
		}
	}
}
