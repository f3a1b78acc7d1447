/*
 * An empty event type; only its type carries meaning.
 */
using Alpha;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public class WallDrawingBehaviorResetEvent: IEvent
    {
        
    }
}
