namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Puts the view's camera into the scene; the front end renders through it.
    /// </summary>
    public class CameraComponent : ComponentBase
    {
        public CameraComponent(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; private set; }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
