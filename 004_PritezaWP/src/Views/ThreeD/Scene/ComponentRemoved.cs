namespace Priteza.WP.Views.ThreeD.Scene
{
    public class ComponentRemoved : ComponentUpdateBase
    {
        public ComponentRemoved(IComponent component)
            : base(component)
        {
        }
    }
}
