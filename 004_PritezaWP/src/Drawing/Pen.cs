/*
 * A stroke description with a color and a width, compared by value; the defaults are magenta and
 * width 1.
 */
using GalmeRel;
using Priteza.WP.Shared;

namespace Priteza.WP.Drawing
{
    public class Pen
    {
        public readonly Float4 Color = Colors.Magenta;
        public readonly float Width = 1;

        public Pen()
        {
        }

        public Pen(Float4 color) : this(color, 1)
        {
        }

        public Pen(Float4 color, float width)
        {
            Color = color;
            Width = width;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Derived-class instances never equal a base Pen, because the runtime types must match
            // exactly.
            if (obj.GetType() != GetType()) return false;
            return Equals((Pen) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The unchecked block lets the multiply by 397 wrap on overflow instead of
                // throwing, and the XOR mixes in the width, so pens that differ only in width
                // usually hash differently.
                return (Color.GetHashCode()*397) ^ Width.GetHashCode();
            }
        }

        protected bool Equals(Pen other)
        {
            return Color.Equals(other.Color) && Width.Equals(other.Width);
        }
    }
}
