/*
 * Groups the property objects behind each property tab (wall, mural, aperture, room object,
 * region, tile, material, joint) together with miscellaneous properties. The constructor builds
 * them all from one shared UiCommandContext, and the readonly fields keep each instance fixed for
 * the lifetime of this object.
 */
using Priteza.WP.ViewModel.Properties;

namespace Priteza.WP.ViewModel
{
    public class UiProxyProperties
    {
        public UiProxyProperties(UiCommandContext context)
        {
            WallProperties = new WallTabProperties(context);
            MuralProperties = new MuralTabProperties(context);
            ApertureProperties = new ApertureTabProperties(context);
            ObjectProperties = new RoomObjectTabProperties(context);
            RegionProperties = new RegionTabProperties(context);
            TileProperties = new TileTabProperties(context);
            MaterialProperties = new MaterialTabProperties(context);
            JointProperties = new JointTabProperties(context);
            MiscProperties = new MiscProperties(context);
        }

        public readonly ApertureTabProperties ApertureProperties;

        public readonly JointTabProperties JointProperties;

        public readonly MiscProperties MiscProperties;

        public readonly MuralTabProperties MuralProperties;

        public readonly RoomObjectTabProperties ObjectProperties;

        public readonly RegionTabProperties RegionProperties;

        public readonly TileTabProperties TileProperties;

        public readonly WallTabProperties WallProperties;
        public readonly MaterialTabProperties MaterialProperties;
    }
}
