using System;
using Alpha;

namespace Priteza.WP.Views.ThreeD.Helpers
{
    /// <summary>
    /// The item types the 3D view lets the user pick; an empty list lets every type through.
    /// </summary>
    public class PickFilter : IItemCarrier<Type[]>
    {
        public PickFilter(Type[] types)
        {
            Item = types;
        }

        public Type[] Item { get; private set; }
    }
}
