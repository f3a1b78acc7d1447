/*
 * An event carrying the tool types to switch to; the array reference is stored as given.
 */
using System;
using Alpha;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public class ToolChangeEvent : IEvent, IItemCarrier<Type[]>
    {
        public ToolChangeEvent(Type[] newToolTypes)
        {
            Item = newToolTypes;
        }

        public Type[] Item { get; private set; }
    }
}
