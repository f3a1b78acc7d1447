/*
 * Describes a wall as a binding parent box in native units, with the wall's start knot as the
 * origin that children are placed around.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands.Updates
{
    public class WallBindingParentUpdater : IBindingParentUpdater
    {
        private readonly WallBindingParent _bindingParent;

        public WallBindingParentUpdater(WallBindingParent bindingParent)
        {
            _bindingParent = bindingParent;
        }
        
        public BindingUpdateInfo GetUpdateInfo()
        {
            Float2 startWallLocation = _bindingParent.Wall.StartKnot.Location.ToNativeUnits();
            Float2 endWallLocation = _bindingParent.Wall.EndKnot.Location.ToNativeUnits();
            Float2 wallVector = endWallLocation - startWallLocation;
            float height = wallVector.Length();
            float width = _bindingParent.Wall.Thickness.ToNativeUnits();
            float depth = 0;
            Angle rotation = wallVector.GetPolarAngle();
            // The box is the wall's length long and its thickness wide, rotated to the
            // start-to-end direction; its centre is the wall midpoint shifted half a thickness
            // along the counter-clockwise perpendicular. Example: start (0,0), end (4,0) and
            // thickness 0.2 give length 4, angle 0 and centre (2,0.1).
            Float2 wallCenterPosition = startWallLocation + wallVector / 2f + wallVector.Normalize().CcwOrt() * width / 2f;
            return new BindingUpdateInfo(new BoxObjectPositionInfo
            {
                Location = Distance3.FromNativeUnits(new Float3(wallCenterPosition, 0)),
                Rotation = rotation,
                Scale = Distance3.FromNativeUnits(height, width, depth)
            }, new Distance3(_bindingParent.Wall.StartKnot.Location, Distance.Zero));
        }
        
        public object Target => _bindingParent.Wall;
    }

}
