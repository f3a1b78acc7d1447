/*
 * Events carrying single values for the wall tools, each set in its constructor and readable
 * through Item. Two carry a Distance for the wall length, two carry a bool mode flag, and one
 * carries a WallIterationType.
 */
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.Helpers
{
    /// <summary>
    /// Only the type sets this apart from WallLengthInputChangeEvent; both carry a Distance.
    /// </summary>
    public class WallLengthChangeKeyboardInputEvent : IEvent, IItemCarrier<Distance>
    {
        public WallLengthChangeKeyboardInputEvent(Distance distance)
        {
            Item = distance;
        }

        public Distance Item { get; private set; }
    }

    public class WallLengthInputChangeEvent : IEvent, IItemCarrier<Distance>
    {
        public WallLengthInputChangeEvent(Distance distance)
        {
            Item = distance;
        }

        public Distance Item { get; private set; }
    }

    public class OrthogonalModeChangeEvent : IEvent, IItemCarrier<bool>
    {
        public OrthogonalModeChangeEvent(bool value)
        {
            Item = value;
        }

        public bool Item { get; private set; }
    }

    public class NextPreviousWallChangeEvent : IEvent, IItemCarrier<WallIterationType>
    {
        public NextPreviousWallChangeEvent(WallIterationType value)
        {
            Item = value;
        }

        public WallIterationType Item { get; private set; }
    }

    public class FreeMovementModeChangeEvent : IEvent, IItemCarrier<bool>
    {
        public FreeMovementModeChangeEvent(bool value)
        {
            Item = value;
        }

        public bool Item { get; private set; }
    }
}
