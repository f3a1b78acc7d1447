/*
 * An event carrying the hovered object, which is fixed at construction.
 */
using Alpha;

namespace Priteza.WP.Views.TwoD
{
    public class HoveredEvent<T>: IEvent, IItemCarrier<T>
    {
        public HoveredEvent(T hoveredObject)
        {
            Item = hoveredObject;
        }

        public T Item { get; private set; }
    }
}
