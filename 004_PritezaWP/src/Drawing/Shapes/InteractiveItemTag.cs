/*
 * Tag carrying an entity of type TDataModelEntity and exposing it as untyped Item.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class InteractiveItemTag<TDataModelEntity> : IInteractiveItemTag
    {
        public InteractiveItemTag(TDataModelEntity entity)
        {
            Entity = entity;
        }

        /// <summary>
        /// Public and writable; Item reads it on each access, so reassigning it also changes Item.
        /// </summary>
        public TDataModelEntity Entity;

        object Alpha.IItemCarrier<object>.Item => Entity;
    }
}
