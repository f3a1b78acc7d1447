/*
 * Extension helpers for rooms, their constructions and lists of indicators. The room's top-view
 * bounds and centroid both start from the wall polygons gathered by GetTopViewWallBoundPoints.
 * When there are not enough points, they fall back to a fixed position of 100 cm, 100 cm. Checks
 * for binding duplicates, for room membership and for an indicator's ends compare by reference.
 * The indicator queries are lazy filters over a List<IIndicator>, and the proximity lookups are
 * built on top of them.
 */
namespace Priteza.WP.DataModel.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using Alpha;
    using Shared.DataModel;
    using Shared.DataModel.Bindings;
    using Shared.DataModel.Helpers;
    using Shared.DataModel.Indicators;
    using GalmeRel;
    using GalmeRel.Measurements;
    using Priteza.WP.Drawing.Measurements;
    using Priteza.WP.Views.TwoD.Helpers;

    public static class RoomExtensions
    {

        /// <summary>
        /// Rejects a binding whose Child is the very same instance as an existing binding's Child
        /// and throws InvalidOperationException, leaving room.Bindings unchanged; distinct but
        /// equal children are still accepted.
        /// </summary>
        public static void AddBinding(this Room room, Binding newBinding)
        {


            if (room.Bindings.Any(binding => ReferenceEquals(binding.Child, newBinding.Child)))
            {
                throw new System.InvalidOperationException("Can't add multiple binding of the same object!");
            }

            
            room.Bindings.Add(newBinding);
        }
        

        /// <summary>
        /// With no wall polygon points, returns a 100 by 100 cm rectangle anchored at the origin;
        /// otherwise the rectangle is built from every polygon point of every wall.
        /// </summary>
        public static Distance2Rectangle GetTopViewWallBounds(this Room room)
        {
            var points = GetTopViewWallBoundPoints(room);

            if (points.Length == 0)
            {
                return new Distance2Rectangle(new Distance2(Distance.Zero, Distance.Zero), new Distance2(Distance.FromCM(100), Distance.FromCM(100)));
            }

            return Distance2Rectangle.FromPoints(points);
        }

        /// <summary>
        /// The height coordinate is half the wall height, e.g. a 250 cm wall gives a center at 125
        /// cm above the floor plane.
        /// </summary>
        public static Distance3 GetTopViewRoomCenter(this Room room)
        {
            var box = GetTopViewWallBounds(room);

            if (box != null)
            {
                return new Distance3(box.GetCenter(), room.WallHeight / 2);
            }

            return Distance3.FromCM(100, 100, (room.WallHeight / 2).ToCM());
        }

        /// <summary>
        /// Gets all faces of all constructions
        /// </summary>
        public static ConstructionFace[] GetAllFaces(this Construction[] constructions)
        {
            // Faces come out grouped per construction, in the order of the input array.
            return constructions.SelectMany(c => c.AllFaces).ToArray();
        }

        /// <summary>
        /// Returns the first face, in array order, whose ContainsRegion accepts the region, or null
        /// when none does.
        /// </summary>
        public static ConstructionFace GetRegionOwner(this ConstructionFace[] faces, SurfaceRegion region)
        {
            return faces.FirstOrDefault(t => t.ContainsRegion(region));
        }

        /// <summary>
        /// Gets all room peaces as array
        /// </summary>
        public static Construction[] GetAllConstructions(this Room room)
        {
            var all = new List<Construction>();
            all.AddRange(room.Walls.Cast<Construction>());
            all.AddRange(room.Murals.Cast<Construction>());
            all.AddRange(room.RoofBevels.Cast<Construction>());
            all.AddRange(room.Apertures.Cast<Construction>());

            all.AddRange(new[] { room.Floor });
            all.AddRange(new[] { room.Ceiling });

            return all.ToArray();
        }

        /// <summary>
        /// Floor and ceiling are matched by reference; the other kinds use their collection's
        /// Contains, and only after the object is of the matching type.
        /// </summary>
        public static bool Contains(this Room room, object roomObject)
        {
            if (ReferenceEquals(room.Floor, roomObject))
            {
                return true;
            }

            if (ReferenceEquals(room.Ceiling, roomObject))
            {
                return true;
            }

            if (roomObject is Wall wall && room.Walls.Contains(wall))
            {
                return true;
            }

            if (roomObject is Mural mural && room.Murals.Contains(mural))
            {
                return true;
            }

            if (roomObject is Aperture aperture && room.Apertures.Contains(aperture))
            {
                return true;
            }

            if (roomObject is RoomObject obj && room.Objects.Contains(obj))
            {
                return true;
            }

            if (roomObject is RoofBevel bevel && room.RoofBevels.Contains(bevel))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Points are converted to native units for PolygonTools and the centroid is converted
        /// back; five or more points are required, fewer give the fixed 100 cm, 100 cm position at
        /// half wall height.
        /// </summary>
        public static Distance3 GetTopViewRoomCentroid(this Room room)
        {
            var points = Distance2.ToNativeArray(GetTopViewWallBoundPoints(room));

            if (points.Length > 4)
            {
                var center = Distance2.FromNativeUnits(PolygonTools.ComputeCentroid(points));

                return new Distance3(center, room.WallHeight / 2);
            }

            return Distance3.FromCM(100, 100, (room.WallHeight / 2).ToCM());
        }

        /// <summary>
        /// Floor, ceiling and roof bevels are not considered, so a room holding only these still
        /// counts as empty.
        /// </summary>
        public static bool IsEmpty(this Room room)
        {
            return room.Walls.Count == 0 && room.Murals.Count == 0 && room.Objects.Count == 0 && room.Apertures.Count == 0;
        }

        /// <summary>
        /// A room counts as closed when it has at least one wall and EnumerateKnots yields no
        /// WallKnot1.
        /// </summary>
        public static bool IsClosed(this Room room)
        {
            if (room.Walls.Count < 1)
            {
                return false;
            }

            return (!room.EnumerateKnots().OfType<WallKnot1>().Any());
        }

        /// <summary>
        /// Fewer than two walls are treated as clockwise; otherwise the endpoints of the internal
        /// and external wall segments are bounded separately.
        /// </summary>
        public static bool IsClockwiseWindingOrder(this Room room)
        {
            if (room.Walls.Count < 2)
            {
                return true;
            }

            var in_pts = new List<Float2>();

            var out_pts = new List<Float2>();

            var segments_internal = room.Walls.Select(WallExtensions.GetInternalSegmentInNativeUnits);
            
            var segments_external = room.Walls.Select(WallExtensions.GetExternalSegmentInNativeUnits);
            
            foreach (var segment in segments_external)
            {
                in_pts.Add(segment.Start);
                in_pts.Add(segment.End);
            }

            foreach (var segment in segments_internal)
            {
                out_pts.Add(segment.Start);
                out_pts.Add(segment.End);
            }

            // in_bbox bounds the internal segment endpoints (held in out_pts) and out_bbox the
            // external ones (held in in_pts); the result is true when the internal box area is not
            // larger than the external one.
            var in_bbox = BoundingBoxN.FromPoints(out_pts);
            var out_bbox = BoundingBoxN.FromPoints(in_pts);

            return in_bbox.Area() <= out_bbox.Area();
        }

        /// <summary>
        /// With no walls, returns false and sets wall to default(Wall); otherwise Min2 picks the
        /// wall using each wall's DistanceTo the given position.
        /// </summary>
        public static bool TryGetNearestWall(this Room room, Distance2 position, out Wall wall)
        {
            if (room.Walls.Count == 0)
            {
                wall = default(Wall);
                return false;
            }

            wall = room.Walls.Min2(t => t.DistanceTo(position));

            return true;
        }

        /// <summary>
        /// Same as the Distance2 overload, but distance is measured to a box object's position
        /// info.
        /// </summary>
        public static bool TryGetNearestWall(this Room room, BoxObjectPositionInfo position, out Wall wall)
        {
            if (room.Walls.Count == 0)
            {
                wall = default(Wall);
                return false;
            }

            wall = room.Walls.Min2(t => t.DistanceTo(position));

            return true;
        }

        /// <summary>
        /// Concatenates the top-view polygon of each wall in the order given by
        /// EnumerateWallsInDirectOrder; returns an empty array for a room without walls.
        /// </summary>
        private static Distance2[] GetTopViewWallBoundPoints(Room room)
        {
            var list = new List<Distance2>();

            foreach (var wall in room.EnumerateWallsInDirectOrder())
            {
                list.AddRange(WallDrawer.GetTopViewWallPolygon(wall));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Evaluated lazily on enumeration; an indicator whose both ends are the object is still
        /// yielded once.
        /// </summary>
        public static IEnumerable<IIndicator> GetIndicatorsForObject(this List<IIndicator> indicators, object @object)
        {
            foreach (var indicator in indicators)
            {
                if (ReferenceEquals(indicator.Object1, @object) || ReferenceEquals(indicator.Object2, @object))
                {
                    yield return indicator;
                }
            }
        }

        /// <summary>
        /// Filters first by type T, then by whether the object is either end of the indicator, by
        /// reference.
        /// </summary>
        public static IEnumerable<T> GetIndicatorsOfTypeForObject<T>(this List<IIndicator> indicators, object @object) where T : class, IIndicator
        {
            foreach (var indicator in indicators)
            {
                if (indicator is T)
                {
                    if (ReferenceEquals(indicator.Object1, @object) || ReferenceEquals(indicator.Object2, @object))
                    {
                        yield return indicator as T;
                    }
                }
            }
        }

        /// <summary>
        /// Only the type filter applies; order follows the list.
        /// </summary>
        public static IEnumerable<T> GetIndicatorsOfType<T>(this List<IIndicator> indicators) where T : class, IIndicator
        {
            foreach (var indicator in indicators)
            {
                if (indicator is T)
                {
                    yield return indicator as T;
                }
            }
        }

        /// <summary>
        /// True when some proximity indicator touching the object also has with as one of its ends;
        /// passing the same instance for both arguments matches any proximity indicator of that
        /// object.
        /// </summary>
        public static bool IsObjectInProximityWith(this List<IIndicator> indicators, object @object, object with)
        {
            var indicatorsForObject = indicators.GetIndicatorsOfTypeForObject<ProximityIndicator>(@object);

            foreach (var i in indicatorsForObject)
            {
                if (ReferenceEquals(i.Object1, with) || ReferenceEquals(i.Object2, with))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The match is on the exact runtime type, so subclasses of T are not returned; Object1 is
        /// checked before Object2, and null is returned when nothing matches.
        /// </summary>
        public static T GetProximityObjectOfType<T>(this List<IIndicator> indicators, object @object) where T : class
        {
            var indicatorsForObject = indicators.GetIndicatorsOfTypeForObject<ProximityIndicator>(@object);

            foreach (var indicator in indicatorsForObject)
            {
                if (indicator.Object1.GetType() == typeof(T))
                {
                    return (T)indicator.Object1;
                }

                if (indicator.Object2.GetType() == typeof(T))
                {
                    return (T)indicator.Object2;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the single-result version, both ends of one indicator can be yielded, including
        /// the queried object itself when its exact type is T.
        /// </summary>
        public static IEnumerable<T> GetProximityObjectsOfType<T>(this List<IIndicator> indicators, object @object) where T : class
        {
            var proximityIndicators = indicators.GetIndicatorsOfTypeForObject<ProximityIndicator>(@object);

            foreach (var indicator in proximityIndicators)
            {
                if (indicator.Object1.GetType() == typeof(T))
                {
                    yield return (T) indicator.Object1;
                }

                if (indicator.Object2.GetType() == typeof(T))
                {
                    yield return (T)indicator.Object2;
                }
            }
        }

    }
}
