// Stands in for Unity's UnityEngine.Renderer: what makes an object visible, with its material; nothing
// is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		public Material material { get; set; }

		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}
	}
}
