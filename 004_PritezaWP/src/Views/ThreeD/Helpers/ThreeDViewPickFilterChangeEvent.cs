using Alpha;

namespace Priteza.WP.Views.ThreeD.Helpers
{
    /// <summary>
    /// Sent on the tool event bus when the panel tab changes which item types can be picked in 3D.
    /// </summary>
    public class ThreeDViewPickFilterChangeEvent : IEvent, IItemCarrier<PickFilter>
    {
        public ThreeDViewPickFilterChangeEvent(PickFilter filter)
        {
            Item = filter;
        }

        public PickFilter Item { get; private set; }
    }
}
