using Alpha;
using System.Linq;
using System;
using System.Collections.Generic;
using GalmeRel.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;


namespace Priteza.WP.Views.TwoD.Dimensions.Helpers
{
    /// <summary>
    /// Sends label edits to handlers keyed by text shape id. The handlers are held weakly, so this
    /// map alone does not keep them alive.
    /// </summary>
    public class ShapeEditSubscriptionManager : IDimensionEditEventSubscriber
    {
        private readonly Dictionary<long, Alpha.WeakReference<Action<Distance>>> _subscriptions = new Dictionary<long, Alpha.WeakReference<Action<Distance>>>();

        public ShapeEditSubscriptionManager()
        {
        }

        public void Edit(IUiAdapterShape shape, Distance newDistance)
        {
            // Dead handlers are pruned before the lookup, so a collected one is dropped rather
            // than invoked: its id, like one never subscribed, finds no entry. A handler collected
            // after pruning is skipped by the null check.
            CleanCollected();
            _subscriptions.TryGetValue(shape.Id, out var item);
            var actionDelegate = item?.Target;
            if (actionDelegate != null)
            {
                actionDelegate(newDistance);
            }
        }

        public void Subscribe(IUiAdapterShape<Priteza.WP.Drawing.Shapes.Text> textShape, Action<Distance> action)
        {
            CleanCollected();
            // Add throws if the id is already subscribed and still alive.
            _subscriptions.Add(textShape.Id, new Alpha.WeakReference<Action<Distance>>(action));
        }

        private void CleanCollected()
        {
            var deadKeys = _subscriptions.Where(t => !t.Value.IsAlive).Select(t => t.Key).ToArray();
            foreach (var key in deadKeys)
            {
                _subscriptions.Remove(key);
            }
        }
    }
}
