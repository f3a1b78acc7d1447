/*
 * Adds a settable RelativeAngle and RelativeLocation to an item binding child; concrete subclasses
 * supply Accept.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel.Bindings
{
    public abstract class RectangularObjectBindingChildBase<T> : ItemBindingChild<T>
    {
        public RectangularObjectBindingChildBase(T item) : base(item)
        {
        }

        public Angle RelativeAngle { get; set; }

        public Distance3 RelativeLocation { get; set; }
    }
}
