using Alpha;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Ties a scene object to the planning item it shows (a wall, mural, face, ...), so picking the
    /// object leads back to the item.
    /// </summary>
    public class ItemCarrierComponent : ComponentBase, IItemCarrier<object>
    {
        public ItemCarrierComponent(object datamodelItem)
        {
            DatamodelItem = datamodelItem;
        }

        public object DatamodelItem { get; private set; }

        object IItemCarrier<object>.Item
        {
            get { return DatamodelItem; }
        }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
