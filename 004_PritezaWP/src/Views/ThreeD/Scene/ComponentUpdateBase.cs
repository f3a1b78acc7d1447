namespace Priteza.WP.Views.ThreeD.Scene
{
    /// <summary>
    /// One entry of a scene object's component change queue (see SceneObject.GetChangedComponents).
    /// </summary>
    public abstract class ComponentUpdateBase
    {
        protected ComponentUpdateBase(IComponent component)
        {
            Component = component;
        }

        public IComponent Component { get; private set; }
    }
}
