/*
 * Tests 2D polygons for overlap with the separating axis method and computes a minimum translation
 * vector. Every public method calls PolygonCollision. It projects both polygons onto the normal of
 * each edge of either polygon. A gap on any axis means they do not overlap now, and widening A's
 * interval by its projected velocity gives the test after movement. The smallest overlap, on an
 * axis pointed from B toward A, is the push to apply to A. Polygons are vertex arrays whose last
 * vertex joins the first, and the test assumes convex shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel._2d;
using GalmeRel.Shapes2;

namespace GalmeRel._2d {

    public class PolygonIntersection {

        /// <summary>
        /// Returns the raw Intersect flag, so polygons that only touch (interval distance exactly
        /// zero on an axis) count as colliding.
        /// </summary>
        public static bool CheckPolygonCollision(Float2[] polygonA, Float2[] polygonB) {
           
            var result = PolygonCollision(polygonA, polygonB, default(Float2));
            return result.Intersect;
        }

        public static bool CheckPolygonIntersection (Float2[] polygon, IEnumerable<Float2[]> polygons, float collisionTolerance)
        {
            // The loop keeps checking the remaining polygons after a hit. The flag is only ever
            // set to true, never reset.
            var intersects=false;
            foreach (var polygonB in polygons)
            {
                var result = PolygonCollision(polygon, polygonB, default(Float2));
                if (!result.MinimumTranslationVector.EpsilonEquals(default(Float2), collisionTolerance) && result.Intersect)
                {
                    intersects = true;
                }
            }

            return intersects;
        }
        
        /// <summary>
        /// Intersect is overlap now. WillIntersect is overlap once A's projections are widened by
        /// the velocity. MinimumTranslationVector stays the zero default unless WillIntersect
        /// holds.
        /// </summary>
        private class PolygonCollisionResult {
            public bool Intersect;
            public Float2 MinimumTranslationVector;
            public bool WillIntersect;
        }



        public static bool CheckPolygonIntersection(Float2[] polygonA, Float2[] polygonB) {

            var result = PolygonCollision(polygonA, polygonB, default(Float2));

            // Unlike CheckPolygonCollision, this rejects contacts whose translation vector counts
            // as zero under EpsilonEquals with float.Epsilon, such as exact touching.
            return !result.MinimumTranslationVector.EpsilonEquals(default(Float2), float.Epsilon) && result.Intersect;
        }



        public static bool CheckPolygonIntersection(Float2[] polygonA, Float2[] polygonB, float collisionTolerance) {

            var result = PolygonCollision(polygonA, polygonB, default(Float2));

            return !result.MinimumTranslationVector.EpsilonEquals(default(Float2), collisionTolerance) && result.Intersect;
        }

        public static bool TryAvoidFuturePolygonCollision(Float2[] polygonA, Float2[] polygonB, Float2 delta, out Float2 avoidVector) {
            // avoidVector comes from the velocity-widened intervals. It is the zero vector when
            // the sweep finds a separating axis.
            var result = PolygonCollision(polygonA, polygonB, delta);

            avoidVector = result.MinimumTranslationVector;
            return result.WillIntersect;
        }

        public static bool TryAvoidPolygonCollision(Float2[] polygonA, Float2[] polygonB, out Float2 avoidVector) {

            // With zero velocity the widening adds nothing, so WillIntersect matches Intersect and
            // the vector is the push out of the current overlap.
            var result = PolygonCollision(polygonA, polygonB, default(Float2));

            avoidVector = result.MinimumTranslationVector;
            return result.Intersect;
        }


        /// <summary>
        /// Each edge runs from vertex i to the next, with the last wrapping to vertex 0. For the
        /// square (0,0),(1,0),(1,1),(0,1) the edges are (1,0),(0,1),(-1,0),(0,-1).
        /// </summary>
        private static Float2[] BuildEdges(Float2[] points) {
            Float2[] Edges = new Float2[points.Length];
            for (int i = 0; i < points.Length; i++) {
                Float2 P1 = points[i];
                Float2 P2;
                if (i + 1 >= points.Length) {
                    P2 = points[0];
                }
                else {
                    P2 = points[i + 1];
                }
                Edges[i] = P2 - P1;
            }
            return Edges;
        }

        /// <summary>
        /// Intervals are (min, max) stored in X and Y. A positive result is a gap and a negative
        /// result is the overlap depth. For example, (0,2) against (1,3) gives 1-2 = -1, and (0,1)
        /// against (3,4) gives 3-1 = 2.
        /// </summary>
        private static float IntervalDistance(Float2 aInterval, Float2 bInterval) {
            if (aInterval.X < bInterval.X) {
                return bInterval.X - aInterval.Y;
            }
            return aInterval.X - bInterval.Y;
        }


        private static PolygonCollisionResult PolygonCollision(Float2[] polygonA, Float2[] polygonB, Float2 velocity) {
            PolygonCollisionResult result = new PolygonCollisionResult();
            result.Intersect = true;
            result.WillIntersect = true;

            // The bounding-box centres are used only to orient the translation axis.
            var bounds1 = BoundingBoxN.FromPoints(polygonA);
            var bounds2 = BoundingBoxN.FromPoints(polygonB);

            var centerA = bounds1.GetCenter();
            var centerB = bounds2.GetCenter();

            Float2[] axisA = BuildEdges(polygonA);
            Float2[] axisB = BuildEdges(polygonB);
            int edgeCountA = axisA.Length;
            int edgeCountB = axisB.Length;
            // Starts at infinity so the first axis examined always becomes the candidate.
            float minIntervalDistance = float.PositiveInfinity;
            Float2 translationAxis = new Float2();
            Float2 edge;

            // Walks A's edges and then B's as one index range.
            for (int edgeIndex = 0; edgeIndex < edgeCountA + edgeCountB; edgeIndex++) {
                if (edgeIndex < edgeCountA) {
                    edge = axisA[edgeIndex];
                } else {
                    edge = axisB[edgeIndex - edgeCountA];
                }

                // ===== 1. Find if the polygons are currently intersecting =====
                // Find the axis perpendicular to the current edge
                Float2 axis = new Float2(-edge.Y, edge.X);
                // The axis is normalized so projections are real distances. This makes overlaps
                // comparable across axes and gives the translation vector its correct length.
                axis = axis.Normalize();

                // Find the projection of the polygon on the current axis
                float dot;
                dot = 0.0f;
                // Vertex 0 seeds min and max. The loop then revisits it, which changes nothing.
                dot += polygonA[0][0] * axis[0];
                dot += polygonA[0][1] * axis[1];

                float minA = dot;
                float maxA = dot;
                for (int i = 0; i < polygonA.Length; i++) {
                    dot = 0.0f;
                    dot += polygonA[i][0] * axis[0];
                    dot += polygonA[i][1] * axis[1];

                    // The else-if is enough because min and max start equal, so no value can be
                    // both below min and above max.
                    if (dot < minA) {
                        minA = dot;
                    } else if (dot > maxA) {
                        maxA = dot;
                    }
                }

                var minMaxA = new Float2(minA, maxA);


                dot = 0.0f;
                dot += polygonB[0][0] * axis[0];
                dot += polygonB[0][1] * axis[1];

                float minB = dot;
                float maxB = dot;
                for (int i = 0; i < polygonB.Length; i++) {
                    dot = 0.0f;
                    dot += polygonB[i][0] * axis[0];
                    dot += polygonB[i][1] * axis[1];
                    if (dot < minB) {
                        minB = dot;
                    } else if (dot > maxB) {
                        maxB = dot;
                    }
                }


                var minMaxB = new Float2(minB, maxB);


                // Check if the polygon projections are currentlty intersecting
                if (IntervalDistance(minMaxA, minMaxB) > 0) {
                    // A single separating axis proves there is no current overlap, so the flag is
                    // never set back to true.
                    result.Intersect = false;
                }


                // ===== 2. Now find if the polygons *will* intersect =====
                // Project the velocity on the current axis
                float velocityProjection = VectorExtensions.Dot(axis, velocity);

                // Get the projection of polygon A during the movement
                if (velocityProjection < 0) {
                    // Sweeping A: a negative projected velocity extends the low end and a positive
                    // one extends the high end. For example, (0,2) with -3 becomes (-3,2).
                    minMaxA = new Float2(minMaxA.X + velocityProjection, minMaxA.Y);
                } else {
                    minMaxA = new Float2(minMaxA.X, minMaxA.Y + velocityProjection);
                }

                // Do the same test as above for the new projection
                float intervalDistance = IntervalDistance(minMaxA, minMaxB);
                if (intervalDistance > 0) {
                    result.WillIntersect = false;
                }


                // If the polygons are not intersecting and won't intersect, exit the loop
                if (!result.Intersect && !result.WillIntersect) {
                    // Exits only when both tests fail. If only the current test fails, the loop
                    // continues so the future translation vector is still found.
                    break;
                }

                // Check if the current interval distance is the minimum one. If so store
                // the interval distance and the current distance.
                // This will be used to calculate the minimum translation vector
                intervalDistance = System.Math.Abs(intervalDistance);
                if (intervalDistance < minIntervalDistance) {
                    minIntervalDistance = intervalDistance;
                    translationAxis = axis;

                    // Flips the axis to point from B's centre toward A's, so adding the vector to
                    // A moves it away. For example, centres A (0,0) and B (2,0) with axis (1,0)
                    // give d·axis = -2, so the axis becomes (-1,0).
                    Float2 d = centerA - centerB;
                    if (d.Dot(translationAxis) < 0) {
                        translationAxis = -translationAxis;
                    }
                }
            }

            if (result.WillIntersect) {
                // For unit squares A at x 0..1 and B at x 0.5..1.5 with the same y range, axis
                // (-1,0) gives overlap 0.5. The centres give d = (-0.5,0), whose dot with the axis
                // is positive, so there is no flip, and the vector is (-0.5,0).
                result.MinimumTranslationVector = translationAxis * minIntervalDistance;
            }

            return result;
        }


        

        /// <summary>
        /// Projects every vertex with a dot product and returns (min, max) in X and Y, the interval
        /// form that IntervalDistance expects.
        /// </summary>
        private static Float2 ProjectPolygon(Float2 axis, Float2[] polygon) {

            float dot;
            dot = 0.0f;
            dot += polygon[0][0] * axis[0];
            dot += polygon[0][1] * axis[1];

            float min = dot;
            float max = dot;
            for (int i = 0; i < polygon.Length; i++) {
                dot = 0.0f;
                dot += polygon[i][0] * axis[0];
                dot += polygon[i][1] * axis[1];
                if (dot < min) {
                    min = dot;
                } else if (dot > max) {
                    max = dot;
                }
            }

            return new Float2(min, max);
        }

    }

}
