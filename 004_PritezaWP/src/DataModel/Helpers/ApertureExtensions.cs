// ApertureExtensions
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.DataModel.Helpers
{
    public static class ApertureExtensions
    {
        /// <summary>
        /// Returns null both when the aperture has no such binding and when the binding's child is
        /// not an ApertureBindingChild, because the as-cast yields null.
        /// </summary>
        public static Priteza.WP.Shared.DataModel.Bindings.ApertureBindingChild GetBindingChild(this Aperture aperture, Room room)
        {
            Priteza.WP.Shared.DataModel.Bindings.Binding binding;
            if (aperture.TryGetParentBinding(room, out binding))
                return binding.Child as Priteza.WP.Shared.DataModel.Bindings.ApertureBindingChild;
            return null;
        }

        /// <summary>
        /// Gets the frontal wall bounds.
        /// </summary>
        public static Distance2Rectangle GetFrontalWallBounds(this Priteza.WP.Shared.DataModel.Aperture aperture)
        {
			// The rectangle starts at the origin and takes its size from the X and Z components of
			// the aperture's scale, so the aperture's location plays no part.
			return new Distance2Rectangle(Distance2.Zero, aperture.Position.Scale.XZ());
        }
    }
}
