namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// A point light at the object's position that reaches Radius.
    /// </summary>
    public class LightComponent : ComponentBase
    {
        private float _radius;

        public LightComponent(float radius)
        {
            _radius = radius;
        }

        public float Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                Touch();
            }
        }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
