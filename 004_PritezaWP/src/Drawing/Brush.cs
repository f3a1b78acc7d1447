/*
 * A fill description that compares by value on its color; a brush built without a color is
 * magenta.
 */
using GalmeRel;
using Priteza.WP.Shared;

namespace Priteza.WP.Drawing
{
    public class Brush
    {
        public readonly Float4 Color = Colors.Magenta;

        public Brush()
        {
        }

        public Brush(Float4 color)
        {
            Color = color;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so an instance of a derived class never equals
            // a plain Brush with the same color.
            if (obj.GetType() != GetType()) return false;
            return Equals((Brush) obj);
        }

        public override int GetHashCode()
        {
            return Color.GetHashCode();
        }

        protected bool Equals(Brush other)
        {
            return Color.Equals(other.Color);
        }
    }
}
