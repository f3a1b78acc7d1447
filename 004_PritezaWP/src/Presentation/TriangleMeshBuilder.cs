using System.Collections.Generic;
using GalmeRel;

namespace Priteza.WP.Presentation
{
    /// <summary>
    /// Collects flat pieces into one triangle mesh; the mesh computes its normals.
    /// </summary>
    public class TriangleMeshBuilder
    {
        private readonly List<int> _indices = new List<int>();
        private readonly List<Float3> _points = new List<Float3>();

        /// <summary>
        /// Adds the quad a, b, c, d (corners in order around it) as the triangles a-b-c and a-c-d.
        /// </summary>
        public void AddRectangle(Float3 a, Float3 b, Float3 c, Float3 d)
        {
            var first = _points.Count;
            _points.Add(a);
            _points.Add(b);
            _points.Add(c);
            _points.Add(d);
            _indices.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
        }

        public TriangleMesh BuildMesh()
        {
            return new TriangleMesh(_points.ToArray(), _indices.ToArray());
        }
    }
}
