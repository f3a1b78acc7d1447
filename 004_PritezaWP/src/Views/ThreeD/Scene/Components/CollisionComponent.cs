namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// The shape a pick ray is tested against; objects with collision disabled are not picked.
    /// </summary>
    public abstract class CollisionComponent : ComponentBase
    {
        private bool _collisionEnabled = true;

        public bool CollisionEnabled
        {
            get { return _collisionEnabled; }
            set
            {
                _collisionEnabled = value;
                Touch();
            }
        }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
