// Stands in for Unity's UnityEngine.Rigidbody: physics is not simulated; it holds its settings.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}
}
