/*
 * Two empty event types; only the type itself carries meaning.
 */
using Alpha;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public class WallDrawingBehaviorDeactivateEvent : IEvent
    {        
    }

    public class RoomClosedEvent : IEvent
    {        
    }
}
