/*
 * Collects the adds, invalidations and removals that commands report for each room element type,
 * then runs one update pass over them. Commands notify the typed listeners exposed as properties,
 * or call InvalidateObject, InvalidateRoom, SelectionChanged or ReplaceBehaviors, which only set
 * flags. UpdateConnectorsAndRaiseEvents then reads those changes. It refreshes the room's bindings
 * and, when anything changed and changes are committed, rebuilds construction faces and
 * indicators. Last it flushes every listener's events and raises the tool-swap, room-invalidated
 * and selection notifications. When changes are not committed, the heavy rebuild is only flagged
 * and runs on a later pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Commands.Updates;

namespace Priteza.WP.Commands
{
    public class UpdatesManager : IUpdatesManager
    {
        #region Fields

        /// <summary>
        /// Subscribers are held through WeakEvent, so registering here does not by itself keep a
        /// subscriber alive; the same holds for _roomInvalidatedEvent.
        /// </summary>
        private readonly WeakEvent<Action> _changeSelectionEvent = new WeakEvent<Action>();
        private readonly CollectionUpdatesListener<Aperture> _apertureUpdatesListener;
        private readonly CollectionUpdatesListener<Ceiling> _ceilingUpdatesListener;
        private readonly CollectionUpdatesListener<ConstructionFace> _constructionFaceUpdatesListener;
        /// <summary>
        /// Shared across passes; CreateOrUpdateFaces and ApplyFaces are called on it in that order,
        /// with the indicator update between them.
        /// </summary>
        private readonly ConstructionFacesUpdater _currentConstructionFacesUpdater;
        private readonly CollectionUpdatesListener<Floor> _floorUpdatesListener;
        private readonly CollectionUpdatesListener<Mural> _muralUpdatesListener;
        private readonly CollectionUpdatesListener<SurfaceRegion> _regionUpdatesListener;
        private readonly CollectionUpdatesListener<RoofBevel> _roofBevelsUpdatesListener;
        private readonly CollectionUpdatesListener<RoomObject> _roomObjectUpdatesListener;
        private readonly WeakEvent<Action> _roomInvalidatedEvent = new WeakEvent<Action>();

        private readonly CollectionUpdatesListener<WallKnot> _wallKnotUpdatesListener;
        private readonly CollectionUpdatesListener<Wall> _wallUpdatesListener;
        private readonly IndicatorUpdater _indicatorUpdater;

        /// <summary>
        /// Starts true, so heavy updates run from the first pass until a caller sets
        /// ChangesCommited to false.
        /// </summary>
        private bool _changesCommited = true;
        /// <summary>
        /// Set when a pass saw changes while ChangesCommited was false, or by
        /// InvalidateRoomImmidiate. It makes a later pass run the heavy rebuild even though the
        /// listeners were already flushed and report nothing new.
        /// </summary>
        private bool _heavyUpdatePending;
        private bool _roomInvalidated;
        private bool _selectionChanged;
        private bool _toolChangeRequested;
        /// <summary>
        /// Stored by ReplaceBehaviors and invoked once in RaiseEvents; a later ReplaceBehaviors
        /// before that pass replaces the earlier callback.
        /// </summary>
        private Action _toolSwapCallback;

        #endregion Fields

        #region Constructors

        public UpdatesManager()
        {
            _muralUpdatesListener = new CollectionUpdatesListener<Mural>();
            _roomObjectUpdatesListener = new CollectionUpdatesListener<RoomObject>();
            _wallKnotUpdatesListener = new CollectionUpdatesListener<WallKnot>();
            _wallUpdatesListener = new CollectionUpdatesListener<Wall>();
            _apertureUpdatesListener = new CollectionUpdatesListener<Aperture>();
            _regionUpdatesListener = new CollectionUpdatesListener<SurfaceRegion>();
            _constructionFaceUpdatesListener = new CollectionUpdatesListener<ConstructionFace>();
            _floorUpdatesListener = new CollectionUpdatesListener<Floor>();
            _ceilingUpdatesListener = new CollectionUpdatesListener<Ceiling>();
            _roofBevelsUpdatesListener = new CollectionUpdatesListener<RoofBevel>();
            _currentConstructionFacesUpdater = new ConstructionFacesUpdater();
            _indicatorUpdater = new IndicatorUpdater();

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The getter is private, so outside code can only switch committing on or off; the value
        /// is read only inside UpdateConnectorsAndRaiseEvents.
        /// </summary>
        public bool ChangesCommited
        {
            private get { return _changesCommited; }
            set { _changesCommited = value; }
        }
        public ICollectionUpdates<Wall> Wall
        {
            get { return _wallUpdatesListener; }
        }

        public ICollectionUpdates<WallKnot> WallKnot
        {
            get { return _wallKnotUpdatesListener; }
        }

        public ICollectionUpdates<Mural> Mural
        {
            get { return _muralUpdatesListener; }
        }

        public ICollectionUpdates<RoomObject> RoomObject
        {
            get { return _roomObjectUpdatesListener; }
        }

        public ICollectionUpdates<Aperture> Aperture
        {
            get { return _apertureUpdatesListener; }
        }

        public IWeakEventOut<Action> RoomInvalidated
        {
            get { return _roomInvalidatedEvent; }
        }

        public ICollectionUpdates<ConstructionFace> ConstructionFace
        {
            get { return _constructionFaceUpdatesListener; }
        }

        public ICollectionUpdates<SurfaceRegion> Region
        {
            get { return _regionUpdatesListener; }
        }

        public IWeakEventOut<Action> ChangeSelection
        {
            get { return _changeSelectionEvent; }
        }

        public ICollectionUpdates<Floor> Floor
        {
            get { return _floorUpdatesListener; }
        }

        public ICollectionUpdates<Ceiling> Ceiling
        {
            get { return _ceilingUpdatesListener; }
        }

        public ICollectionUpdates<RoofBevel> RoofBevel
        {
            get { return _roofBevelsUpdatesListener; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs one update pass for the room. Pending changes are read, bindings are brought up to
        /// date, heavy geometry work runs or is deferred, and queued events fire. The three change
        /// lists are turned into reference-equality sets, so two distinct objects that compare
        /// equal by value are both kept and looked up by identity. If the pass runs with
        /// ChangesCommited false and, say, one wall invalidated, faces are not rebuilt and
        /// _heavyUpdatePending becomes true. The listeners are still flushed, so a following
        /// committed pass rebuilds faces with empty change sets.
        /// </summary>
        public void UpdateConnectorsAndRaiseEvents(Room room)
        {
            var addedObjectsList = GetAddedObjects();
            var addedObjects = addedObjectsList.ToHashSet(ReferenceEqualityComparer<object>.Instance, false);

            var invalidatedObjectsList = GetInvalidatedObjects();
            var invalidatedObjects = invalidatedObjectsList.ToHashSet(ReferenceEqualityComparer<object>.Instance, false);

            var removedObjectsList = GetRemovedObjects();
            var removedObjects = removedObjectsList.ToHashSet(ReferenceEqualityComparer<object>.Instance, false);

            // Bindings are refreshed before faces and indicators, so the geometry rebuild sees
            // targets already moved to follow their parents.
            UpdateBindings(room, addedObjects, invalidatedObjects);

            if (_roomInvalidated || addedObjects.Count != 0 || invalidatedObjects.Count != 0 || removedObjects.Count != 0 || _heavyUpdatePending)
            {
                if (ChangesCommited)
                {
                    _currentConstructionFacesUpdater.CreateOrUpdateFaces(room);
                    // Added and invalidated objects are merged into one set of changed objects;
                    // removed objects are passed separately.
                    _indicatorUpdater.UpdateIndicators(room, this, addedObjects.Concat(invalidatedObjects).ToHashSet(ReferenceEqualityComparer<object>.Instance, true), removedObjects);
                    _currentConstructionFacesUpdater.ApplyFaces(room);

                    _heavyUpdatePending = false;
                }
                else
                {
                    _heavyUpdatePending = true;
                }
            }

            // Runs whether or not the heavy work ran, so listener events are flushed on every
            // pass.
            RaiseEvents();
        }

        /// <summary>
        /// Drops every pending per-object change from all ten listeners and marks the whole room as
        /// invalidated, which forces the heavy rebuild and the RoomInvalidated event on the next
        /// pass.
        /// </summary>
        public void InvalidateRoom()
        {
            _roomInvalidated = true;
            _apertureUpdatesListener.ClearEvents();
            _muralUpdatesListener.ClearEvents();
            _roomObjectUpdatesListener.ClearEvents();
            _wallKnotUpdatesListener.ClearEvents();
            _wallUpdatesListener.ClearEvents();
            _ceilingUpdatesListener.ClearEvents();
            _floorUpdatesListener.ClearEvents();
            _regionUpdatesListener.ClearEvents();
            _constructionFaceUpdatesListener.ClearEvents();
            _roofBevelsUpdatesListener.ClearEvents();
        }

        /// <summary>
        /// Raises the room event now instead of on the next update and clears the flag so it is not
        /// raised again; the faces and indicators of the dropped objects are refreshed on the next
        /// update.
        /// </summary>
        public void InvalidateRoomImmidiate()
        {
            InvalidateRoom();
            _roomInvalidatedEvent.Raise(t => t());
            _roomInvalidated = false;
            _heavyUpdatePending = true;
        }

        public void SelectionChanged()
        {
            _selectionChanged = true;
        }

        /// <summary>
        /// Defers the tool swap to the end of the next pass, after listener events have been
        /// raised.
        /// </summary>
        public void ReplaceBehaviors(Action toolSwap)
        {
            _toolSwapCallback = toolSwap;
            _toolChangeRequested = true;
        }

        /// <summary>
        /// Routes the object to the listener for the first type it matches, checked in the order
        /// written, with RoomObject checked last. An object matching none of the ten types, or
        /// null, is ignored.
        /// </summary>
        public void InvalidateObject(object o)
        {
            var wall = o as Wall;
            if (wall != null)
            {
                _wallUpdatesListener.NotifyInvalidated(wall);
                return;
            }
            var mural = o as Mural;
            if (mural != null)
            {
                _muralUpdatesListener.NotifyInvalidated(mural);
                return;
            }
            var aperture = o as Aperture;
            if (aperture != null)
            {
                _apertureUpdatesListener.NotifyInvalidated(aperture);
                return;
            }
            var region = o as SurfaceRegion;
            if (region != null)
            {
                _regionUpdatesListener.NotifyInvalidated(region);
                return;
            }
            var constructionFace = o as ConstructionFace;
            if (constructionFace != null)
            {
                _constructionFaceUpdatesListener.NotifyInvalidated(constructionFace);
                return;
            }
            var floor = o as Floor;
            if (floor != null)
            {
                _floorUpdatesListener.NotifyInvalidated(floor);
                return;
            }
            var ceiling = o as Ceiling;
            if (ceiling != null)
            {
                _ceilingUpdatesListener.NotifyInvalidated(ceiling);
                return;
            }
            var ceilingOutline = o as RoofBevel;
            if (ceilingOutline != null)
            {
                _roofBevelsUpdatesListener.NotifyInvalidated(ceilingOutline);
                return;
            }
            var wallKnot = o as WallKnot;
            if (wallKnot != null)
            {
                _wallKnotUpdatesListener.NotifyInvalidated(wallKnot);
                return;
            }
            var roomObject = o as RoomObject;
            if (roomObject != null)
            {
                _roomObjectUpdatesListener.NotifyInvalidated(roomObject);
                return;
            }
        }

        /// <summary>
        /// Listener events are flushed in a fixed order with construction faces last. Then the
        /// deferred tool swap runs, followed by RoomInvalidated and ChangeSelection. Each flag is
        /// cleared after its callback or event has run.
        /// </summary>
        private void RaiseEvents()
        {
            _muralUpdatesListener.RaiseAndFlushEvents();
            _roomObjectUpdatesListener.RaiseAndFlushEvents();
            _apertureUpdatesListener.RaiseAndFlushEvents();
            _wallKnotUpdatesListener.RaiseAndFlushEvents();
            _wallUpdatesListener.RaiseAndFlushEvents();
            _ceilingUpdatesListener.RaiseAndFlushEvents();
            _floorUpdatesListener.RaiseAndFlushEvents();
            _regionUpdatesListener.RaiseAndFlushEvents();
            _roofBevelsUpdatesListener.RaiseAndFlushEvents();
            _constructionFaceUpdatesListener.RaiseAndFlushEvents();

            if (_toolChangeRequested)
            {
                _toolSwapCallback();
                _toolChangeRequested = false;
            }
            if (_roomInvalidated)
            {
                _roomInvalidatedEvent.Raise(t => t());
                _roomInvalidated = false;
            }

            if (_selectionChanged)
            {
                _changeSelectionEvent.Raise(t => t());
                _selectionChanged = false;
            }
        }

        /// <summary>
        /// Bindings are updated in three passes over one snapshot array of room.Bindings. Bindings
        /// whose child target was added are re-bound from their parent. Bindings whose child target
        /// was invalidated are re-bound in the same way. For bindings whose parent object was
        /// invalidated, the chain of bindings downstream of them is collected and their targets are
        /// updated in dependency order.
        /// </summary>
        private void UpdateBindings(Room room, HashSet<object> addedObjects, HashSet<object> invalidatedObjects)
        {
            var bindings = room.Bindings.ToArray();

            foreach (var binding in bindings)
            {
                var bindingParentUpdater = BindingParentUpdaterFactory.Make(binding.Parent);
                var bindingChildUpdater = BindingChildUpdaterFactory.Make(binding.Child);

                if (addedObjects.Contains(bindingChildUpdater.DataModelTarget))
                {
                    var info = bindingParentUpdater.GetUpdateInfo();
                    bindingChildUpdater.UpdateBinding(info, this);
                }

            }

            var dagBindingTrees = new List<DAGBindingTree>();

            foreach (var binding in bindings)
            {
                var bindingParentUpdater = BindingParentUpdaterFactory.Make(binding.Parent);
                var bindingChildUpdater = BindingChildUpdaterFactory.Make(binding.Child);

                if (invalidatedObjects.Contains(bindingChildUpdater.DataModelTarget))
                {
                    var info = bindingParentUpdater.GetUpdateInfo();
                    bindingChildUpdater.UpdateBinding(info, this);
                }

                // Takes in every binding hanging off this binding's child, recursively, so a
                // change to a parent can reach bindings several links away.
                if (invalidatedObjects.Contains(binding.Parent.DataModelParent))
                {
                    dagBindingTrees.Add(GetBindingChildren(binding, bindings));
                }
            }

            var dag = new Dag<DAGBindingTree>(dagBindingTrees);

            // GetDependees returns a tree's downstream bindings, so dependees-to-dependers yields
            // downstream bindings first, and Reverse puts upstream ones first. Example: binding A
            // binds X to P, and binding B binds Y to X. If P is invalidated, A's tree has B as its
            // dependee. The enumeration gives B then A, and after reversing A updates X before B
            // reads X to update Y.
            foreach (var tree in dag.EnumerateDependeesToDependers().ToArray().Reverse())
            {
                var bindingParentUpdater = BindingParentUpdaterFactory.Make(tree.BoundBinding.Parent);
                var bindingChildUpdater = BindingChildUpdaterFactory.Make(tree.BoundBinding.Child);

                var info = bindingParentUpdater.GetUpdateInfo();
                bindingChildUpdater.UpdateTarget(info, this);
            }
        }

        /// <summary>
        /// Builds the tree of bindings whose parent object is, by reference, this binding's child
        /// object, recursing through each. The bindings must not form a cycle through these links,
        /// since the recursion keeps no visited set.
        /// </summary>
        private DAGBindingTree GetBindingChildren(Binding binding, IEnumerable<Binding> bindings)
        {
            var children = new List<DAGBindingTree>();
            foreach (var b in bindings)
            {
                if (ReferenceEquals(b.Parent.DataModelParent, binding.Child.DataModelChild))
                {
                    children.Add(GetBindingChildren(b, bindings));
                }
            }
            var dagBindingTree = new DAGBindingTree(binding, children.ToArray());
            return dagBindingTree;
        }

        /// <summary>
        /// The sequence is a lazy LINQ chain, so the listeners are read when it is enumerated, not
        /// when this method returns. Objects come grouped by type in the order written;
        /// GetAddedObjects and GetRemovedObjects follow the same order.
        /// </summary>
        public IEnumerable<object> GetInvalidatedObjects()
        {
            return _wallUpdatesListener.GetInvalidated().Cast<object>()
                .Concat(_wallKnotUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_muralUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_roomObjectUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_floorUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_ceilingUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_regionUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_apertureUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_constructionFaceUpdatesListener.GetInvalidated().Cast<object>())
                .Concat(_roofBevelsUpdatesListener.GetInvalidated().Cast<object>());
        }

        public IEnumerable<object> GetAddedObjects()
        {
            return _wallUpdatesListener.GetAdded().Cast<object>()
                .Concat(_wallKnotUpdatesListener.GetAdded().Cast<object>())
                .Concat(_muralUpdatesListener.GetAdded().Cast<object>())
                .Concat(_roomObjectUpdatesListener.GetAdded().Cast<object>())
                .Concat(_floorUpdatesListener.GetAdded().Cast<object>())
                .Concat(_ceilingUpdatesListener.GetAdded().Cast<object>())
                .Concat(_regionUpdatesListener.GetAdded().Cast<object>())
                .Concat(_apertureUpdatesListener.GetAdded().Cast<object>()).Concat(_constructionFaceUpdatesListener.GetAdded().Cast<object>())
                .Concat(_roofBevelsUpdatesListener.GetAdded().Cast<object>());
        }

        public IEnumerable<object> GetRemovedObjects()
        {
            return _wallUpdatesListener.GetRemoved().Cast<object>()
                .Concat(_wallKnotUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_muralUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_roomObjectUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_floorUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_ceilingUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_regionUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_apertureUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_constructionFaceUpdatesListener.GetRemoved().Cast<object>())
                .Concat(_roofBevelsUpdatesListener.GetRemoved().Cast<object>());
        }

        #endregion Methods

        #region Nested types

        /// <summary>
        /// A node for Dag: it holds one binding and, as its dependees, the trees for the bindings
        /// whose parent is that binding's child.
        /// </summary>
        private class DAGBindingTree : IWithDependencies<DAGBindingTree>
        {
            #region Fields

            private readonly DAGBindingTree[] _depencies;

            public readonly Binding BoundBinding;

            #endregion Fields

            #region Constructors

            public DAGBindingTree(Binding binding, DAGBindingTree[] depencies)
            {
                BoundBinding = binding;
                _depencies = depencies;
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Returns the array given to the constructor itself, not a copy.
            /// </summary>
            public DAGBindingTree[] GetDependees()
            {
                return _depencies;
            }

            #endregion Methods
        }

        #endregion Nested types
    }
}
