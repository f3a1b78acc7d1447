/*
 * Holds the host's current position box and origin, which are passed to the binding updaters'
 * UpdateBinding and UpdateTarget.
 */
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands.Updates
{
    public class BindingUpdateInfo
    {
        public BindingUpdateInfo(
            BoxObjectPositionInfo currentLocation,
            Distance3 currentOrigin)
        {
            CurrentLocation = currentLocation;
            CurrentOrigin = currentOrigin;
        }

        public BoxObjectPositionInfo CurrentLocation { get; private set; }
        public Distance3 CurrentOrigin { get; private set; }
    }
}
