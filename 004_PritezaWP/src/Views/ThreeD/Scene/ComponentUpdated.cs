namespace Priteza.WP.Views.ThreeD.Scene
{
    public class ComponentUpdated : ComponentUpdateBase
    {
        public ComponentUpdated(IComponent component)
            : base(component)
        {
        }
    }
}
