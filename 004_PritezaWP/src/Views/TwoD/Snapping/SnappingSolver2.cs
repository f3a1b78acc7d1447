/*
 * Picks one movement (delta) that snaps a set of points onto nearby geometry. SnapPoints first
 * drops the primitives that cannot come within twice the snap distance of any point. It then asks
 * the movement provider to snap each point to each remaining primitive and groups the resulting
 * deltas that lie within 0.01 of each other. Pairs of snaps are merged into shared or
 * provider-combined deltas. The group with the highest weight per distance that the constraint
 * does not reject is returned, or null if there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Views.TwoD.Constraints;

namespace Priteza.WP.Views.TwoD.Snapping
{
    public class SnappingSolver2
    {
        public static SnappingResult SnapPoints(
            GalmeRel.Float2[] points,
            ISnapMovementProvider movementProvider,
            IEnumerable<ISnappingPrimitive> primitives,
            IConstraint constraint,
            float distance)
        {
            // 1. Отсеиваем геометрию по возможности пересечения с окружностями вокруг исходных точек
            var filteredPrimitives = new List<ISnappingPrimitive>(256);
            foreach (var p in primitives)
            {
                var isTouching = false;
                for (var i = 0; i < points.Length; ++i)
                {
                    var point = points[i];
                    // The radius is doubled here, so this is only a coarse prefilter; TrySnapPoint
                    // later decides the exact reach using the plain distance.
                    if (!p.MayIntersectNeighbourhood(point, distance * 2))
                        continue;

                    isTouching = true;
                    break;
                }
                if (!isTouching)
                    continue;
                filteredPrimitives.Add(p);
            }

            // One tolerance is shared by the delta map, the set of rejected positions and the
            // delta comparison in step 3.
            const float snappingEps = 0.01f;
            // 2. Пересчитываем дельты для всех пересечений со всех точек, группируем по дельтам
            var snappedPointsByDelta = new GalmeRel.Shapes2.PointsMapN<GalmeRel.Float2, MultiSnapping>(snappingEps);
            // Holds snapped positions, not deltas, that the fast constraint check flagged; a later
            // position within 0.01 of one of them is skipped without being checked again.
            var deltas = new GalmeRel.Shapes2.PointSet<GalmeRel.Float2>(snappingEps);
            var snaps = new List<SnappedPoint>();
            foreach (var vector in points)
            {
                foreach (var prim in filteredPrimitives)
                {
                    if (!movementProvider.TrySnapPoint(vector, prim, distance, out var pos))
                        continue;
                    if (deltas.Contains(pos))
                        continue;

                    // Flagged positions never enter snaps or the map, so they cannot take part in
                    // the pairwise merging below.
                    if (constraint.MayBeConstrainedFastCheck(pos))
                    {
                        deltas.AddPoint(pos);
                        continue;
                    }
                        
                    // The grouping key is the provider's delta for this point, so snaps of
                    // different points that need the same movement end up in one MultiSnapping.
                    var delta = movementProvider.TransformDelta(vector, pos);
                    var snapping = new SnappedPoint(vector, prim, delta, prim.Weight);
                    snaps.Add(snapping);
                    var snapping2 = snappedPointsByDelta.GetOrAdd(delta, () => new MultiSnapping(delta));
                    snapping2.Snappings.Add(snapping);
                }
            }

            // Null means no snap was found at all.
            if (snaps.Count == 0)
                return null;

            // 3. Объединяем попарно привязки с совпадающими или совместимыми дельтами
            for (var index1 = 0; index1 < snaps.Count; ++index1)
            {
                var snap1 = snaps[index1];

                // Each unordered pair is visited once, so the work grows with the square of the
                // number of snaps.
                for (var index2 = index1 + 1; index2 < snaps.Count; ++index2)
                {
                    var snap2 = snaps[index2];
                    var combinedDeltas = new List<GalmeRel.Float2>(4);
                    // When the two deltas match, snap1's delta group already contains snap1, so it
                    // is added a second time here; EliminateSameSnappings removes such repeats
                    // later.
                    if (snap1.Delta.EpsilonEquals(snap2.Delta, snappingEps))
                        combinedDeltas.Add(snap1.Delta);
                    else
                        combinedDeltas.AddRange(movementProvider.TryCombineSnappings(snap1, snap2, distance, snappingEps));

                    foreach (var combined in combinedDeltas)
                    {
                        var snapping3 = snappedPointsByDelta.GetOrAdd(combined, () => new MultiSnapping(combined));
                        snapping3.Snappings.Add(snap1);
                        snapping3.Snappings.Add(snap2);
                    }
                }
            }

            if (snappedPointsByDelta.Any())
            {
                foreach (var pair in snappedPointsByDelta)
                {
                    pair.Value.EliminateSameSnappings();
                }
                // Candidates are tried in falling DistancedWeight order, and the precise
                // constraint check runs only until one delta passes.
                foreach (var sn in snappedPointsByDelta.Select(t => t.Value).OrderByDescending(t => t.DistancedWeight))
                {
                    if (constraint.IsConstrainedPrecise(sn.Delta))
                        continue;
                    return new SnappingResult(sn.Snappings, sn.Delta);
                }
            }
            return null;
        }

        /// <summary>
        /// Groups the snaps that share one delta; the length of that delta serves as the distance
        /// in the ranking.
        /// </summary>
        private class MultiSnapping : IDistanceAndWeight
        {
            public readonly GalmeRel.Float2 Delta;
            public readonly List<SnappedPoint> Snappings;

            public MultiSnapping(GalmeRel.Float2 delta)
            {
                Snappings = new List<SnappedPoint>(10);
                Delta = delta;
            }

            public float Distance => Delta.Length();
            public float Weight => Snappings.Sum(t => t.Weight);
            /// <summary>
            /// Weight is divided by the delta length, with the length floored at 30. Weight 2 at
            /// length 10 gives 2/30 ≈ 0.067, and at length 60 gives 2/60 ≈ 0.033, so below a length
            /// of 30 only weight decides.
            /// </summary>
            public float DistancedWeight
            {
                get
                {
                    var div = Math.Max(Distance, 30);
                    return Weight / div;
                }
            }

            /// <summary>
            /// Keeps one entry per SnappedPoint object, compared by reference, so a snap that was
            /// added twice counts only once in Weight.
            /// </summary>
            public void EliminateSameSnappings()
            {
                var newItems = Snappings.Distinct(ReferenceEqualityComparer<SnappedPoint>.Instance).ToArray();
                Snappings.Clear();
                Snappings.AddRange(newItems);
            }
        }
    }
}
