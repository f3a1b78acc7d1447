/*
 * Tag carrying an entity through IItemCarrierTag rather than IInteractiveItemTag.
 */
using Alpha;

namespace Priteza.WP.Drawing.Shapes
{
    public class SecondaryItemTag<TDatamodelEntity> : IItemCarrierTag
    {
        public SecondaryItemTag(TDatamodelEntity entity)
        {
            Entity = entity;
        }

        /// <summary>
        /// Public and writable; Item reads it on each access.
        /// </summary>
        public TDatamodelEntity Entity;

        object IItemCarrier<object>.Item => Entity;
    }
}
