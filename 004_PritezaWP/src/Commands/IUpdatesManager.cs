/*
 * Declares how data model changes are announced: one ICollectionUpdates channel per element type,
 * each with added, invalidated and removed events, plus parameterless room and selection events
 * and the methods that trigger or spread updates.
 */
using System;
using Alpha;
using Priteza.WP.Annotations;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Views;

namespace Priteza.WP.Commands
{
    /// <summary>
    ///     Defines an interface for the manager of data model updates
    /// </summary>
    public interface IUpdatesManager
    {
        /// <summary>
        /// Write-only through this interface: callers can set the commit flag but cannot read it
        /// back.
        /// </summary>
        bool ChangesCommited
        {
            set;
        }

        ICollectionUpdates<WallKnot> WallKnot
        {
            get;
        }

        ICollectionUpdates<Mural> Mural
        {
            get;
        }

        ICollectionUpdates<RoofBevel> RoofBevel
        {
            get;
        }

        ICollectionUpdates<RoomObject> RoomObject
        {
            get;
        }

        ICollectionUpdates<ConstructionFace> ConstructionFace
        {
            get;
        }

        ICollectionUpdates<Wall> Wall
        {
            get;
        }

        ICollectionUpdates<Aperture> Aperture
        {
            get;
        }

        /// <summary>
        /// Parameterless, unlike the typed channels, because it carries no item.
        /// </summary>
        IWeakEventOut<Action> RoomInvalidated
        {
            get;
        }

        ICollectionUpdates<Floor> Floor
        {
            get;
        }

        ICollectionUpdates<Ceiling> Ceiling
        {
            get;
        }

        ICollectionUpdates<SurfaceRegion> Region
        {
            get;
        }

        IWeakEventOut<Action> ChangeSelection
        {
            get;
        }

        void InvalidateRoom();
        void InvalidateRoomImmidiate();
        void SelectionChanged();

        void UpdateConnectorsAndRaiseEvents(Room room);

        void ReplaceBehaviors(Action toolSwap);

        /// <summary>
        /// Accepts any object instead of going through one of the typed channels above.
        /// </summary>
        void InvalidateObject(object o);
    }
}
