using System;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Common part of the scene components: the update event, raised by Touch and by the setters
    /// of the subclasses.
    /// </summary>
    public abstract class ComponentBase : IComponent
    {
        public event Action<IComponent> ComponentUpdated;

        public void Touch()
        {
            var local = ComponentUpdated;
            if (local != null)
            {
                local(this);
            }
        }

        public abstract void Accept(IComponentVisitor visitor);
    }
}
