/*
 * Keeps the single current pick and relays selection notifications. Each QueueForSelection
 * overload replaces Selection at once and tells the updates manager the selection changed,
 * skipping both steps when that object is already selected; QueueForDeselect clears it.
 * SelectionChanged listeners are not called from those methods but from ChangeSelection, which
 * runs when the updates manager raises its ChangeSelection event.
 */
namespace Priteza.WP.Views
{
    using Priteza.WP.Commands;
    using Alpha;
    using Priteza.WP.Shared.DataModel;

    public class SelectionManager : ISelectionManager, IWeakEventHandleOwner
    {
        private readonly IUpdatesManager _updatesManager;

        public SelectionManager(IUpdatesManager updateManager)
        {
            _updatesManager = updateManager;
            this.Handle = new WeakEventHandle();
            this.SelectionChanged = new WeakEvent<System.Action>();

            this.SubscribeTo(_updatesManager.ChangeSelection, ChangeSelection);
        }

        /// <summary>
        /// Null when nothing is selected; it is set only through the QueueFor methods.
        /// </summary>
        public IPickableItem Selection { get; private set; }
        public WeakEvent<System.Action> SelectionChanged { get; private set; }

        public void QueueForDeselect()
        {
            // There is no sameness check here, so deselecting with nothing selected still notifies
            // the updates manager.
            Selection = null;
            this._updatesManager.SelectionChanged();
        }

        public T GetSelection<T>() where T : class
        {
            // Returns null both when nothing is selected and when the selection is of another
            // type.
            return Selection as T;
        }

        public void QueueForSelection(Wall wall)
        {
            // Reselecting the same wall does nothing and sends no notification.
            if (object.ReferenceEquals(Selection, wall)) return;
            Selection = wall;
            this._updatesManager.SelectionChanged();
        }

        public void QueueForSelection(Mural mural)
        {
            if (object.ReferenceEquals(Selection, mural)) return;
            Selection = mural;
            this._updatesManager.SelectionChanged();
        }

        public void QueueForSelection(Aperture aperture)
        {
            if (object.ReferenceEquals(Selection, aperture)) return;
            Selection = aperture;
            this._updatesManager.SelectionChanged();
        }

        public void QueueForSelection(RoofBevel roofBevel)
        {
            if (object.ReferenceEquals(Selection, roofBevel)) return;
            Selection = roofBevel;
            this._updatesManager.SelectionChanged();
        }

        public void QueueForSelection(RoomObject roomObject)
        {
            if (object.ReferenceEquals(Selection, roomObject)) return;
            Selection = roomObject;
            this._updatesManager.SelectionChanged();
        }

        public void QueueForSelection(SurfaceRegion region)
        {
            if (object.ReferenceEquals(Selection, region)) return;
            Selection = region;
            this._updatesManager.SelectionChanged();
        }

        /// <summary>
        /// Dispatches by runtime type. Types outside this list, and null, are ignored without
        /// changing the selection. An item matching more than one check is selected once; the
        /// later calls find it already selected.
        /// </summary>
        public void QueueForSelection(IPickableItem item)
        {
            if (item is Aperture)
                this.QueueForSelection((Aperture)item);
            if (item is Mural)
                this.QueueForSelection((Mural)item);
            if (item is Wall)
                this.QueueForSelection((Wall)item);
            if (item is RoofBevel)
                this.QueueForSelection((RoofBevel)item);
            if (item is RoomObject)
                this.QueueForSelection((RoomObject)item);
            if (item is SurfaceRegion)
                this.QueueForSelection((SurfaceRegion)item);
        }

        public WeakEventHandle Handle { get; private set; }

        /// <summary>
        /// Subscribers get no arguments; they read Selection or GetSelection themselves.
        /// </summary>
        private void ChangeSelection()
        {
            this.SelectionChanged.Raise(t => t.Invoke());
        }
    }
}
