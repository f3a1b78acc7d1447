/*
 * Keeps three shared Material instances, each marked as a core material with its own preset, and
 * picks one by construction type.
 */
using System.Runtime.CompilerServices;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;

namespace Priteza.WP.Presentation {
    public static class MaterialManager {
        /// <summary>
        /// The static field initializers run before this body, so the three materials already exist
        /// when their flags are set.
        /// </summary>
        static MaterialManager() {
            DefaultConstructionMaterial.Boolean["core_material"] = true;
            DefaultConstructionMaterial.String["preset"] = "DEFAULT";

            DefaultWallMaterial.Boolean["core_material"] = true;
            DefaultWallMaterial.String["preset"] = "CONCRETE";

            DefaultFloorMaterial.Boolean["core_material"] = true;
            DefaultFloorMaterial.String["preset"] = "FLOOR_DEFAULT";

        }

        private static readonly Material DefaultConstructionMaterial = new Material();
        private static readonly Material DefaultFloorMaterial = new Material();
        private static readonly Material DefaultWallMaterial = new Material();

        /// <summary>
        /// Walls, ceilings, murals, roof bevels and apertures get the wall material, floors get the
        /// floor material, and anything else, including null, gets the construction default. The
        /// same instance is returned on every call, so a change by one caller is seen by all.
        /// </summary>
        public static Material GetDefaultMaterialForConstruction(Construction construction) {
            if (construction is Wall || construction is Ceiling || construction is Mural || construction is RoofBevel || construction is Aperture)
                return DefaultWallMaterial;
            
            if (construction is Floor)
                return DefaultFloorMaterial;

            return DefaultConstructionMaterial;
        }
    }
}
