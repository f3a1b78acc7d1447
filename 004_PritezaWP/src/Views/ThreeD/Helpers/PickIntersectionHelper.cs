using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel.Shapes2;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;

namespace Priteza.WP.Views.ThreeD.Helpers
{
    public static class PickIntersectionHelper
    {
        /// <summary>
        /// Tests the ray against the collision component of every object whose collision is
        /// enabled, in world space, and returns one hit per object hit, nearest first.
        /// </summary>
        public static HitTestResult3D[] TryPickItem(IEnumerable<SceneObject> sceneObjects, Ray<Float3> ray)
        {
            var hits = new List<KeyValuePair<float, HitTestResult3D>>();
            foreach (var sceneObject in sceneObjects)
            {
                var collision = sceneObject.GetComponentOfType<CollisionComponent>();
                if (collision == null || !collision.CollisionEnabled)
                {
                    continue;
                }

                float distance;
                Float3 point;
                if (TryHit(collision, sceneObject.GetGlobalTransformForObject(), ray, out distance, out point))
                {
                    hits.Add(new KeyValuePair<float, HitTestResult3D>(distance, new HitTestResult3D(sceneObject, point)));
                }
            }

            return hits.OrderBy(t => t.Key).Select(t => t.Value).ToArray();
        }

        private static bool TryHit(CollisionComponent collision, GeometryTransform transform, Ray<Float3> ray, out float distance, out Float3 point)
        {
            var box = collision as OrientedBoundingBoxCollisionComponent;
            if (box != null)
            {
                return TryHitBox(box.OBB.GetGlobalLocationBoundingBox(transform), ray, out distance, out point);
            }

            var hull = collision as HullCollisionComponent;
            if (hull != null)
            {
                return TryHitMesh(hull.Hull, transform, ray, out distance, out point);
            }

            distance = 0;
            point = default(Float3);
            return false;
        }

        /// <summary>
        /// The ray is turned into the box's own frame, where the box is axis aligned around the
        /// origin, and the hit is turned back.
        /// </summary>
        private static bool TryHitBox(OrientedBoundingBox box, Ray<Float3> ray, out float distance, out Float3 point)
        {
            var origin = Unrotate(ray.Origin - box.Center, box);
            var direction = Unrotate(ray.Direction, box);
            var localBox = BoundingBoxN.Inflate(new Float3(0f, 0f, 0f), box.Scale);

            Intersect.RayHitResult<Float3> result;
            if (Intersect.s(new Ray<Float3>(origin, direction), localBox, out result))
            {
                var hit = result.HitPoint.RotateAround(Float3.UnitX, box.RotationX);
                hit = hit.RotateAround(Float3.UnitY, box.RotationY);
                hit = hit.RotateAround(Float3.UnitZ, box.RotationZ);
                point = hit + box.Center;
                distance = result.Distance;
                return true;
            }

            distance = 0;
            point = default(Float3);
            return false;
        }

        private static Float3 Unrotate(Float3 vector, OrientedBoundingBox box)
        {
            var result = vector.RotateAround(Float3.UnitZ, -box.RotationZ);
            result = result.RotateAround(Float3.UnitY, -box.RotationY);
            return result.RotateAround(Float3.UnitX, -box.RotationX);
        }

        private static bool TryHitMesh(TriangleMesh mesh, GeometryTransform transform, Ray<Float3> ray, out float distance, out Float3 point)
        {
            var found = false;
            distance = float.MaxValue;
            for (var i = 0; i + 2 < mesh.Indices.Length; i += 3)
            {
                float triangleDistance, u, v;
                if (Intersect.s(ray,
                    transform.Apply(mesh.Points[mesh.Indices[i]]),
                    transform.Apply(mesh.Points[mesh.Indices[i + 1]]),
                    transform.Apply(mesh.Points[mesh.Indices[i + 2]]),
                    out triangleDistance, out u, out v) && triangleDistance >= 0 && triangleDistance < distance)
                {
                    distance = triangleDistance;
                    found = true;
                }
            }

            point = found ? ray.Origin + ray.Direction * distance : default(Float3);
            return found;
        }
    }
}
