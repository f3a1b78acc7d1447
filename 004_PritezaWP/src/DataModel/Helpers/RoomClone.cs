/*
 * Builds a copy of a room together with lookup tables that map each original wall, knot, mural,
 * aperture, room object and roof bevel to its clone. The constructor clones every kind of element
 * no matter which flags are given. The flags only choose which clones are added to the new room.
 * Bindings are then rebuilt by two nested visitors, which use the public GetCloned* methods to
 * swap each original element for its clone. Callers read the new room through GetClonedRoom, and
 * can use the other getters to map their own references onto the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.DataModel.Helpers
{
    public class RoomClone
    {
        /// <summary>
        /// Each flag is its own bit so that flags can be combined, e.g. CopyWalls | CopyApertures
        /// is 0x5.
        /// </summary>
        [Flags]
        public enum CopyFlags
        {
            CopyWalls = 0x1,
            CopyMurals = 0x2,
            CopyApertures = 0x4,
            CopyRoomObjects = 0x8,
            CopyBindings = 0x10,
            CopyRoofBevels = 0x20
        }

        /// <summary>
        /// Each of these maps is keyed by an element of the source room, and its value is that
        /// element's clone; the binding visitors and the public getters read from them.
        /// </summary>
        private readonly Dictionary<Aperture, Aperture> _apertures = new Dictionary<Aperture, Aperture>();
        private readonly Dictionary<WallKnot, WallKnot> _knots = new Dictionary<WallKnot, WallKnot>();
        private readonly Dictionary<Mural, Mural> _murals = new Dictionary<Mural, Mural>();
        private readonly Dictionary<RoomObject, RoomObject> _objects = new Dictionary<RoomObject, RoomObject>();
        private readonly Dictionary<RoofBevel, RoofBevel> _roofBevels = new Dictionary<RoofBevel, RoofBevel>();
        private readonly Room _room;
        /// <summary>
        /// This field is not readonly because CopyWalls replaces it with the dictionary built by
        /// ToDictionary.
        /// </summary>
        private Dictionary<Wall, Wall> _walls = new Dictionary<Wall, Wall>();

        public RoomClone(Room room, CopyFlags flags)
        {
            // The new room takes only the wall height from the source; every other part is filled
            // in below.
            _room = new Room(room.WallHeight);
            // All maps are filled before any flag is checked, so a binding can still be resolved
            // when its child or parent was not chosen for copying; such a binding then points to a
            // clone that is not in the new room.
            CopyWalls(room.Walls, room.EnumerateKnots());
            CopyMurals(room.Murals);
            CopyApertures(room.Apertures);
            CopyObjects(room.Objects);
            CopyRoofBevels(room.RoofBevels);

            if (flags.Has(CopyFlags.CopyWalls))
            {
                foreach (var wall in _walls)
                {
                    _room.Walls.Add(wall.Value);
                }
            }
            if (flags.Has(CopyFlags.CopyMurals))
            {
                foreach (var mural in _murals)
                {
                    _room.Murals.Add(mural.Value);
                }
            }
            if (flags.Has(CopyFlags.CopyApertures))
            {
                foreach (var aperture in _apertures)
                {
                    _room.Apertures.Add(aperture.Value);
                }
            }
            if (flags.Has(CopyFlags.CopyRoomObjects))
            {
                foreach (var objs in _objects)
                {
                    _room.Objects.Add(objs.Value);
                }
            }
            if (flags.Has(CopyFlags.CopyRoofBevels))
            {
                foreach (var objs in _roofBevels)
                {
                    _room.RoofBevels.Add(objs.Value);
                }
            }
            if (flags.Has(CopyFlags.CopyBindings))
            {
                // One instance of each visitor serves every binding, so Result must be read right
                // after each Accept call, before the next visit replaces it.
                var copyChildVisitor = new BindingChildCopyVisitor(this);
                var copyParentVisitor = new BindingParentCopyVisitor(this);
                foreach (var binding in room.Bindings)
                {
                    binding.Child.Accept(copyChildVisitor);
                    var newChild = copyChildVisitor.Result;

                    binding.Parent.Accept(copyParentVisitor);
                    var newParent = copyParentVisitor.Result;

                    _room.Bindings.Add(new Binding(newParent, newChild));
                }
            }

            // Wall connections are checked only when walls were added, since a room without them
            // has nothing to check.
            if (flags.Has(CopyFlags.CopyWalls) && !_room.VerifyWallsConnections())
                throw new InvalidOperationException("Copied room is invalid!");
        }

        /// <summary>
        /// The getters throw KeyNotFoundException for any element that did not belong to the room
        /// given to the constructor.
        /// </summary>
        public Mural GetClonedMurals(Mural mural)
        {
            return _murals[mural];
        }

        public Aperture GetClonedAperture(Aperture aperture)
        {
            return _apertures[aperture];
        }

        public RoomObject GetClonedRoomObject(RoomObject roomObject)
        {
            return _objects[roomObject];
        }

        public RoofBevel GetClonedRoofBevel(RoofBevel roofBevel)
        {
            return _roofBevels[roofBevel];
        }

        public WallKnot GetClonedKnot(WallKnot knot)
        {
            return _knots[knot];
        }

        public Room GetClonedRoom()
        {
            return _room;
        }

        public Wall GetClonedWall(Wall wall)
        {
            return _walls[wall];
        }

        private void CopyMurals(IEnumerable<Mural> murals)
        {
            foreach (var mural in murals)
            {
                // Dictionary.Add throws if the source lists the same mural twice; the 'as' cast
                // stores null if Clone returns another type.
                _murals.Add(mural, mural.Clone() as Mural);
            }
        }

        private void CopyApertures(IEnumerable<Aperture> apertures)
        {
            foreach (var aperture in apertures)
            {
                _apertures.Add(aperture, aperture.Clone() as Aperture);
            }
        }

        private void CopyObjects(IEnumerable<RoomObject> objects)
        {
            foreach (var roomObject in objects)
            {
                _objects.Add(roomObject, roomObject.Clone() as RoomObject);
            }
        }

        private void CopyRoofBevels(IEnumerable<RoofBevel> objects)
        {
            foreach (var roomObject in objects)
            {
                _roofBevels.Add(roomObject, roomObject.Clone() as RoofBevel);
            }
        }

        /// <summary>
        /// The steps must run in this order: knots need the wall clones to exist, and walls can
        /// only get their knots once the knot clones exist.
        /// </summary>
        private void CopyWalls(IEnumerable<Wall> walls,
                               IEnumerable<WallKnot> knots)
        {
            // New walls copy only Thickness at first, because their knots are not cloned yet.
            // ToDictionary throws if a wall appears twice.
            _walls = walls.ToDictionary(wall => wall, wall => new Wall { Thickness = wall.Thickness });

            foreach (var knot in knots)
            {
                // Only WallKnot1 and WallKnot2 are cloned; a knot of any other type gets no entry
                // in _knots.
                var knotType = knot as WallKnot1;
                if (knotType != null)
                    _knots.Add(knotType, new WallKnot1 { Location = knotType.Location, Wall = _walls[knotType.Wall] });
                else
                {
                    var knotType2 = knot as WallKnot2;
                    if (knotType2 != null)
                        _knots.Add(knotType2, new WallKnot2
                                                  {
                                                      Location = knotType2.Location,
                                                      NextWall = _walls[knotType2.NextWall],
                                                      PreviousWall = _walls[knotType2.PreviousWall]
                                                  });
                }
            }

            // Every start and end knot of a wall must have been cloned above; otherwise the _knots
            // lookup throws KeyNotFoundException.
            foreach (var wall in _walls)
            {
                wall.Value.StartKnot = _knots[wall.Key.StartKnot];
                wall.Value.EndKnot = _knots[wall.Key.EndKnot];
            }
        }



        /// <summary>
        /// Turns each kind of binding child into an equal child that refers to the cloned item.
        /// Relative angle, relative location and distance values are copied as they are.
        /// </summary>
        private class BindingChildCopyVisitor : IBindingChildVisitor
        {
            private readonly RoomClone _owner;

            public BindingChildCopyVisitor(RoomClone owner)
            {
                _owner = owner;
            }

            public BindingChild Result { get; private set; }

            public void Visit(SanitaryMuralBindingChild child)
            {
                Result = new SanitaryMuralBindingChild(_owner.GetClonedMurals(child.Item))
                {
                    RelativeAngle = child.RelativeAngle,
                    RelativeLocation = child.RelativeLocation
                };
            }

            public void Visit(ApertureBindingChild child)
            {
                Result = new ApertureBindingChild(_owner.GetClonedAperture(child.Item))
                {
                    DistanceToStart = child.DistanceToStart
                };
            }

            public void Visit(RoomObjectBindingChild child)
            {
                Result = new RoomObjectBindingChild(_owner.GetClonedRoomObject(child.Item))
                {
                    RelativeAngle = child.RelativeAngle,
                    RelativeLocation = child.RelativeLocation
                };
            }

            public void Visit(RoomObjectPinBindingChild child)
            {
                var item = _owner.GetClonedRoomObject(child.Item);
                // The pin is taken again from the cloned object's data instead of being copied
                // from the original child.
                Result = new RoomObjectPinBindingChild(item, item.Data.GetPin());
            }

            public void Visit(RoofBevelBindingChild child)
            {
                Result = new RoofBevelBindingChild(_owner.GetClonedRoofBevel(child.Item));
            }
        }

        /// <summary>
        /// Turns each kind of binding parent into an equal parent that refers to the cloned wall or
        /// cloned room object.
        /// </summary>
        private class BindingParentCopyVisitor : IBindingParentVisitor
        {
            private readonly RoomClone _owner;

            public BindingParentCopyVisitor(RoomClone owner)
            {
                _owner = owner;
            }

            public BindingParent Result { get; private set; }

            public void Visit(WallBindingParent wallBindingParent)
            {
                Result = new WallBindingParent(_owner.GetClonedWall(wallBindingParent.Wall));
            }

            public void Visit(RoomObjectSocketBindingParent roomObjectBindingParent)
            {
                var clonedRoomObject = _owner.GetClonedRoomObject(roomObjectBindingParent.RoomObject);

                // The socket is found by location on the clone's own sockets. If several sockets
                // match, the last one wins; if none match, the parent is built with a null socket.
                Punkt equalPoint = null;
                var sockets = clonedRoomObject.Data.GetSockets();
                foreach (var socket in sockets)
                {
                    if (socket.Location.Equals(roomObjectBindingParent.Socket.Location))
                        equalPoint = socket;
                }

                Result = new RoomObjectSocketBindingParent(clonedRoomObject, equalPoint);
            }

            public void Visit(RoomObjectBindingParent roomObjectBindingParent)
            {
                Result = new RoomObjectBindingParent(_owner.GetClonedRoomObject(roomObjectBindingParent.RoomObject));
            }
        }
    }
}
