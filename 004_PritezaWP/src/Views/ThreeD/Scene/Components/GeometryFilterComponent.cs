using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// The mesh a scene object shows; drawn by the GeometryRendererComponent next to it.
    /// </summary>
    public class GeometryFilterComponent : ComponentBase
    {
        private TriangleMesh _mesh;

        public GeometryFilterComponent(TriangleMesh mesh)
        {
            _mesh = mesh;
        }

        public TriangleMesh Mesh
        {
            get { return _mesh; }
            set
            {
                _mesh = value;
                Touch();
            }
        }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
