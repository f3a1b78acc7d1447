// Stands in for Unity's UnityEngine.Collider: a shape for hit tests; here it only holds its switch.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
}
