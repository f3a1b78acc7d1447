using System.Collections.Generic;
using GalmeRel;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.ThreeD.Helpers
{
    /// <summary>
    /// Tells, in the top view, how much of the room's other walls a wall hides from the camera:
    /// sight lines from the camera to points along the other walls are tested against the wall.
    /// Only points in front of the camera count.
    /// </summary>
    public class WallOverlappingHelper
    {
        private const int SamplesPerWall = 8;

        private readonly Float2 _cameraDirection;
        private readonly Float2 _cameraPosition;
        private readonly List<Wall> _walls;

        public WallOverlappingHelper(List<Wall> walls, Camera camera)
        {
            _walls = walls;
            _cameraPosition = new Float2(camera.Location.X, camera.Location.Y);
            var forward = camera.ForwardDirection();
            _cameraDirection = new Float2(forward.X, forward.Y);
        }

        /// <summary>
        /// The share, from 0 to 1, of the sample points on the other walls that the wall covers.
        /// 0 when no other wall lies in front of the camera.
        /// </summary>
        public float GetWallOverlapFactor(Wall wall)
        {
            var start = wall.StartKnot.Location.ToNativeUnits();
            var end = wall.EndKnot.Location.ToNativeUnits();
            var total = 0;
            var covered = 0;
            foreach (var other in _walls)
            {
                if (ReferenceEquals(other, wall))
                {
                    continue;
                }

                var otherStart = other.StartKnot.Location.ToNativeUnits();
                var otherEnd = other.EndKnot.Location.ToNativeUnits();
                for (var i = 0; i < SamplesPerWall; i++)
                {
                    var sample = otherStart + (otherEnd - otherStart) * ((i + 0.5f) / SamplesPerWall);
                    var toSample = sample - _cameraPosition;
                    if (toSample.X * _cameraDirection.X + toSample.Y * _cameraDirection.Y <= 0)
                    {
                        continue;
                    }

                    total++;
                    if (SegmentsCross(_cameraPosition, sample, start, end))
                    {
                        covered++;
                    }
                }
            }

            return total == 0 ? 0f : (float)covered / total;
        }

        private static bool SegmentsCross(Float2 a, Float2 b, Float2 c, Float2 d)
        {
            var d1 = Side(c, d, a);
            var d2 = Side(c, d, b);
            var d3 = Side(a, b, c);
            var d4 = Side(a, b, d);
            return d1 * d2 < 0 && d3 * d4 < 0;
        }

        private static float Side(Float2 from, Float2 to, Float2 point)
        {
            return (to.X - from.X) * (point.Y - from.Y) - (to.Y - from.Y) * (point.X - from.X);
        }
    }
}
