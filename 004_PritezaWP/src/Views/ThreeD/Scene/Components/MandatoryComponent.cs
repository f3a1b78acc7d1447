using System;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Marks a component kind that may only be added to a scene object that already carries a
    /// component of RequiredAttributeType (checked by SceneObject.AddComponent).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MandatoryComponent : Attribute
    {
        public MandatoryComponent(Type requiredAttributeType)
        {
            RequiredAttributeType = requiredAttributeType;
        }

        public Type RequiredAttributeType { get; private set; }
    }
}
