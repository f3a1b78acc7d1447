// Stands in for Unity's UnityEngine.MeshRenderer: the Renderer of a MeshFilter's mesh.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
