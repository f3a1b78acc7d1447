/*
 * Finds room object sockets by position and builds a room object's geometry transform. Each socket
 * search walks every object's sockets and finds the object that owns each socket. It turns the
 * socket into a world position through that object, projects it into the given 2D coordinate
 * space, and compares it with the target point within Settings.SocketAttachEpsilon in native
 * units. The first match in enumeration order wins. The object lookups build on this search, so
 * the sequence is enumerated many times over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.DataModel
{
    public static class RoomObjectExtensions
    {
        public static RoomObject GetRoomObjectWithSocketAtPosition(this IEnumerable<RoomObject> objects, Distance3 position, CoordinateSpace2d coordinateSpace)
        {
            // Materialised once because the socket search and the final owner lookup each
            // enumerate the sequence repeatedly, which would otherwise re-run a deferred query on
            // every pass.
            IList<RoomObject> roomObjects = objects as IList<RoomObject> ?? objects.ToList();

            Punkt socketAtLocation = roomObjects.GetSocketAtLocation(position, coordinateSpace);

            // Null when no socket lies within the epsilon of the position.
            return (socketAtLocation != null) ? roomObjects.GetRoomObjectWithSocket(socketAtLocation) : null;
        }

        public static bool TryGetRoomObjectAndSocketAtPosition(this IEnumerable<RoomObject> objects, Distance3 position, CoordinateSpace2d coordinateSpace, out RoomObject ro, out Punkt so)
        {
            // Returns true exactly when a socket matched; on false both out values are null.
            so = objects.GetSocketAtLocation(position, coordinateSpace);
            if (so != null)
            {
                ro = objects.GetRoomObjectWithSocket(so);
                return true;
            }
            ro = null;
            return false;
        }

        /// <summary>
        /// The pin is already a 2D point here, so only the socket is projected before the
        /// comparison; returns the first socket within tolerance, or null.
        /// </summary>
        public static Punkt GetSocketAtLocation(this IEnumerable<RoomObject> objects, Distance2 pinPosition, CoordinateSpace2d coordinateSpace)
        {
            foreach (RoomObject ro in objects)
            {
                var socket = ro.Data.GetSockets();
                foreach (var punkt in socket)
                {
                    // Scans all objects again for the owner of this socket to get the placement
                    // used for its world position, so the work grows with objects times sockets
                    // times objects.
                    var roomObjectOfSocket = objects.GetRoomObjectWithSocket(punkt);
                    var position = punkt.GetWorldSocketPosition(roomObjectOfSocket);
                    Float2 projected = coordinateSpace.Project(position);
                    
                    if (projected.EpsilonEquals(pinPosition.ToNativeUnits(), Settings.SocketAttachEpsilon.ToNativeUnits()))
                    {
                        return punkt;
                    }
                }
            }
            return null;
        }

        public static Punkt GetSocketAtLocation(this IEnumerable<RoomObject> objects, Distance3 pinPosition, CoordinateSpace2d coordinateSpace)
        {
            foreach (RoomObject ro in objects)
            {
                var socket = ro.Data.GetSockets();
                foreach (var punkt in socket)
                {
                    var roomObjectOfSocket = objects.GetRoomObjectWithSocket(punkt);
                    var position = punkt.GetWorldSocketPosition(roomObjectOfSocket);
                    Float2 projected = coordinateSpace.Project(position);
                    
                    // The 3D pin goes through the same projection as the socket, so two points
                    // match whenever their projections fall within the epsilon, even if they
                    // differ in what the projection discards.
                    var projectedPin = coordinateSpace.Project(pinPosition);
                    if (projected.EpsilonEquals(projectedPin.ToNativeUnits(), Settings.SocketAttachEpsilon.ToNativeUnits()))
                    {
                        return punkt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same search as the Distance3 GetSocketAtLocation and returns the matching Punkt
        /// itself, or null.
        /// </summary>
        public static Punkt GetRoomobjectAtLocation(this IEnumerable<RoomObject> objects, Distance3 pinPosition, CoordinateSpace2d coordinateSpace)
        {
            foreach (RoomObject ro in objects)
            {
                var socket = ro.Data.GetSockets();
                foreach (var punkt in socket)
                {
                    var roomObjectOfSocket = objects.GetRoomObjectWithSocket(punkt);
                    var position = punkt.GetWorldSocketPosition(roomObjectOfSocket);
                    Float2 projected = coordinateSpace.Project(position);

                    var projectedPin = coordinateSpace.Project(pinPosition);
                    if (projected.EpsilonEquals(projectedPin.ToNativeUnits(), Settings.SocketAttachEpsilon.ToNativeUnits()))
                    {
                        return punkt;
                    }
                }
            }
            return null;
        }

        public static RoomObject GetRoomObjectWithSocket(this IEnumerable<RoomObject> objects, Punkt punkt)
        {
            foreach (RoomObject ro in objects)
            {
                IEnumerable<Punkt> punkts = ro.Data.GetSockets();

                if (punkts == null)
                {
                    continue;
                }

                // Contains uses Punkt's equality; the first object in enumeration order that lists
                // the socket is returned, and null when none does.
                if (punkts.Contains(punkt))
                {
                    return ro;
                }
            }

            return null;
        }

        public static GeometryTransform GetRoomObjectTransform(this RoomObject roomObject)
        {
            var point = roomObject.Position.Location;
            var rotation = roomObject.Position.Rotation;
            // The scale factor is Position.Scale divided by the model's Dimensions; for example, a
            // Scale of 2 over Dimensions of 0.5 gives a factor of 4.
            var scale = roomObject.Position.Scale / roomObject.Data.Dimensions;
            // Only the object's Rotation is applied, in the third angle slot, while the first two
            // angles stay zero; location and scale are passed in native units.
            var transform = new GeometryTransform(Angle.Zero, Angle.Zero, rotation, point.ToNativeUnits(), scale.ToNativeUnits());
            return transform;
        }
    }
}
