/*
 * Maps shape ids to weakly held angle callbacks and invokes the callback registered for a shape
 * when its text is edited. Each call first drops entries whose referenced callback is no longer
 * alive.
 */
using Priteza.WP.Drawing.Shapes;
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Dimensions.Helpers
{
    #region Helpers

    public class AngleDimensionShapeEditSubscriptionManager : IAngleEditEventSubscriber
    {
        private readonly Dictionary<long, Alpha.WeakReference<Action<Angle>>> _subscriptions =
            new Dictionary<long, Alpha.WeakReference<Action<Angle>>>();

        public void Edit(IUiAdapterShape shape, Angle newDistance)
        {
            CleanCollected();
            // The Dictionary indexer throws KeyNotFoundException for an id that was never
            // subscribed, or whose entry was just cleaned out.
            Alpha.WeakReference<Action<Angle>> exRef = _subscriptions[shape.Id];
            Action<Angle> a = exRef.Target;
            if (a != null)
            {
                a(newDistance);
            }
        }

        public void Subscribe(IUiAdapterShape<Text> textShape, Action<Angle> action)
        {
            CleanCollected();
            // Add throws ArgumentException if this shape id still has a live entry.
            _subscriptions.Add(textShape.Id, new Alpha.WeakReference<Action<Angle>>(action));
        }

        private void CleanCollected()
        {
            long[] ids = _subscriptions.Where(t => !t.Value.IsAlive).Select(t => t.Key).ToArray();
            foreach (long id in ids)
            {
                _subscriptions.Remove(id);
            }
        }
    }
}
#endregion
