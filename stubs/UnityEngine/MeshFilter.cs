// Stands in for Unity's UnityEngine.MeshFilter: the mesh a GameObject shows.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }

		public Mesh sharedMesh
		{
			get { return mesh; }
			set { mesh = value; }
		}
	}
}
