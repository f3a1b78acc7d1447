namespace Priteza.WP.Views.ThreeD.Scene
{
    public class ComponentAdded : ComponentUpdateBase
    {
        public ComponentAdded(IComponent component)
            : base(component)
        {
        }
    }
}
