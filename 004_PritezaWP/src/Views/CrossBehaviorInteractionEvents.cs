/*
 * Defines event messages that carry the object a placement, creation or assignment behavior worked
 * on. Each nested class implements IEvent and IItemCarrier<T> and stores its constructor argument
 * in Item, which only the class itself can set. Subscribers can switch on the event type to learn
 * which behavior sent the message, then read the typed item from it.
 */
using Alpha;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views
{
    public class CrossBehaviorInteractionEvents
    {
        public class RoomObjectPlaceBehaviorDeactivateEvent : IEvent, IItemCarrier<RoomObject>
        {
            public RoomObjectPlaceBehaviorDeactivateEvent(RoomObject placedRoomObject)
            {
                // The argument is stored as given, so a null object yields an event whose Item is
                // null.
                Item = placedRoomObject;
            }

            public RoomObject Item { get; private set; }
        }

        public class AperturePlacedBehaviorDeactivateEvent : IEvent, IItemCarrier<Aperture>
        {
            public AperturePlacedBehaviorDeactivateEvent(Aperture placedAperture)
            {
                Item = placedAperture;
            }

            public Aperture Item { get; private set; }
        }

        public class MuralPlaceBehaviorDeactivateEvent : IEvent, IItemCarrier<Mural>
        {
            public MuralPlaceBehaviorDeactivateEvent(Mural placedMural)
            {
                Item = placedMural;
            }

            public Mural Item { get; private set; }
        }

        public class RoofBevelPlaceBehaviorDeactivateEvent : IEvent, IItemCarrier<RoofBevel>
        {
            public RoofBevelPlaceBehaviorDeactivateEvent(RoofBevel placedRoofBevel)
            {
                Item = placedRoofBevel;
            }

            public RoofBevel Item { get; private set; }
        }

        public class RegionCreateBehaviorDeactivateEvent : IEvent, IItemCarrier<SurfaceRegion>
        {
            public RegionCreateBehaviorDeactivateEvent(SurfaceRegion placedRegion)
            {
                Item = placedRegion;
            }

            public SurfaceRegion Item { get; private set; }
        }

        /// <summary>
        /// Carries the same SurfaceRegion type as RegionCreateBehaviorDeactivateEvent, so handlers
        /// must tell the two apart by event class, not by item type.
        /// </summary>
        public class RegionAssignBehaviorDeactivateEvent : IEvent, IItemCarrier<SurfaceRegion>
        {
            public RegionAssignBehaviorDeactivateEvent(SurfaceRegion placedRegion)
            {
                Item = placedRegion;
            }

            public SurfaceRegion Item { get; private set; }
        }

        /// <summary>
        /// Carries a TiledSurfaceRegion rather than a plain SurfaceRegion.
        /// </summary>
        public class GroutColorAssignBehaviorDeactivateEvent : IEvent, IItemCarrier<TiledSurfaceRegion>
        {
            public GroutColorAssignBehaviorDeactivateEvent(TiledSurfaceRegion placedGrout)
            {
                Item = placedGrout;
            }

            public TiledSurfaceRegion Item { get; private set; }
        }
    }
}
