using Priteza.WP.Shared.Geometry;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// The material the object's mesh is drawn with. Callers that change the material's values in
    /// place call Touch to have them picked up.
    /// </summary>
    public class MaterialComponent : ComponentBase
    {
        private Material _material;

        public MaterialComponent(Material material)
        {
            _material = material;
        }

        public Material Material
        {
            get { return _material; }
            set
            {
                _material = value;
                Touch();
            }
        }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
