/*
 * Builds TriangleMesh geometry as a point array plus a flat triangle index list, three indices per
 * triangle. The shapes are boxes, straight and curved arrows, pyramids, spheres, extruded segments
 * and polygons, and strips laid along or between closed paths. Several builders sweep a ring of
 * four corner points and join each ring to the next with quads of two triangles; the path builders
 * emit a pair of points per path vertex and wire the last pair back to the first, so the path is
 * closed. BuildSectorArrow, BuildCircleSector, BuildPyramide and BuildArrowMesh share the static
 * _objectPool cache. BuildSectorArrow gets its head from BuildPyramide, so that call also fills a
 * pyramid entry. BuildBorder and BuildStrokeOnPath size each vertex from its distance to the
 * camera position passed in.
 */
using System;
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using System.Linq;
using GalmeRel.Shapes2;

namespace Priteza.WP.Shared.Geometry.Triangulation
{
    public class MeshBuilder
    {
        /// <summary>
        /// Corners 0 to 3 are the minZ face in the order (minX,minY), (maxX,minY), (maxX,maxY),
        /// (minX,maxY); corners 4 to 7 repeat that order at maxZ. GetDefaultCubeIndices depends on
        /// this order. Nothing is cached.
        /// </summary>
        public static TriangleMesh BuildCuboid(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
        {
            var triangles = GetDefaultCubeIndices();
            var points = new[]
            {
                new Float3(minX, minY, minZ),
                new Float3(maxX, minY, minZ),
                new Float3(maxX, maxY, minZ),
                new Float3(minX, maxY, minZ),

                new Float3(minX, minY, maxZ),
                new Float3(maxX, minY, maxZ),
                new Float3(maxX, maxY, maxZ),
                new Float3(minX, maxY, maxZ),
            };
            return new TriangleMesh(points, triangles);
        }
        
        /// <summary>
        /// One cache shared by every builder below that checks it. Keys are tuples of the builder's
        /// arguments, so only the same arguments to the same builder share an entry. A hit returns
        /// a clone of the stored mesh; a miss stores the mesh it builds.
        /// </summary>
        private static Dictionary<object, TriangleMesh> _objectPool = new Dictionary<object, TriangleMesh>();

        /// <summary>
        /// Sweeps a small box cross-section around the Z axis in partsCount steps and caps the end
        /// with a pyramid for the head. Every ring has four points, so ring k starts at point 4k,
        /// and its quads join it to ring k+1.
        /// </summary>
        public static TriangleMesh BuildSectorArrow(Angle startAngle, Angle angle, Float3 center, Float3 direction,
            Float3 size, int partsCount)
        {
            // The tuple is boxed as the dictionary key, so a later call with equal components
            // finds the entry and returns a clone of it.
            var key = (startAngle, angle, center, direction, size, partsCount);
            if (_objectPool.ContainsKey(key))
            {
                return _objectPool[key].Clone();
            }

            
            // The tube cross-section is a third of size in X and Y, so a and b are its
            // half-widths. For example, size (3, 6, z) gives a = 0.5 and b = 1, a tube 1 wide and
            // 2 tall, while the pyramid head below uses the full 3 by 6.
            var a = size.X/3*0.5f;
            var b = size.Y/3*0.5f;
            
            
            // Ring centres are direction turned about the Z axis by RotateAround, so the length of
            // direction sets the radius of the sweep; up is only the offset axis for the tube
            // height.
            Float3 up = Float3.UnitZ;
            Float3 vector = direction;
            Angle angleAcc = startAngle;
            var points = new List<Float3>();
            var lines = new List<int>();
            // These six indices close the start of the tube over ring 0 (points 0 to 3), which is
            // added just below.
            lines.Add(0);
            lines.Add(1);
            lines.Add(2);
            lines.Add(0);
            lines.Add(2);
            lines.Add(3);
            // The first ring lies at startAngle, so rings fall at startAngle +
            // k*angle/partsCount for k = 0..partsCount. For example, start 0, angle 90 and
            // partsCount 3 give rings at 0, 30, 60 and 90.
            var tempVector = vector.RotateAround(Float3.UnitZ, angleAcc);
            // Offsets along tempRight move a corner toward or away from the Z axis, so each ring
            // lies in the plane spanned by the radial direction and Z.
            var tempRight = -tempVector.Normalize();
            
            // The four corners go around the ring in a fixed order (−a,−b), (−a,+b), (+a,+b),
            // (+a,−b); the side quads in the loop rely on corner n of one ring matching corner n
            // of the next.
            var New1 = tempVector + tempRight * -a + up * -b;
            var New2 = tempVector + tempRight * -a + up * b;
            var New3 = tempVector + tempRight * a + up * b;
            var New4 = tempVector + tempRight * a + up * -b;
            
            points.Add(New1);
            points.Add(New2);
            points.Add(New3);
            points.Add(New4);
            // Each step adds one ring and 24 indices: four side quads of two triangles. For
            // example, partsCount 2 yields 3 rings, 12 tube points and 6 + 48 = 54 tube indices
            // before the head is appended.
            for (int i = 0; i < partsCount; i++)
            {
                angleAcc += angle / partsCount;
                // c is the first point of the ring added in the previous step, so c..c+3 is that
                // ring and c+4..c+7 the ring whose points are appended at the end of this
                // iteration.
                int c = points.Count - 4;

                tempVector = vector.RotateAround(Float3.UnitZ, angleAcc);
                tempRight = -tempVector.Normalize();
                New1 = tempVector + tempRight * -a + up * -b;
                New2 = tempVector + tempRight * -a + up * b;
                New3 = tempVector + tempRight * a + up * b;
                New4 = tempVector + tempRight * a + up * -b;
                
                //left side
                lines.Add(c);
                lines.Add(c+4);
                lines.Add(c+5);
                
                lines.Add(c);
                lines.Add(c+5);
                lines.Add(c+1);
                
                //bottom side
                lines.Add(c+1);
                lines.Add(c+5);
                lines.Add(c+6);
                lines.Add(c+1);
                lines.Add(c+6);
                lines.Add(c+2);
                
                //right side
                lines.Add(c+2);
                lines.Add(c+6);
                lines.Add(c+7);
                lines.Add(c+2);
                lines.Add(c+7);
                lines.Add(c+3);
                
                //up side
                lines.Add(c+3);
                lines.Add(c+7);
                lines.Add(c+4);
                lines.Add(c+3);
                lines.Add(c+4);
                lines.Add(c);
         
                // Points are added after the indices that refer to them; the indices stay valid
                // because the mesh is only created once all points are in the list.
                points.Add(New1);
                points.Add(New2);
                points.Add(New3);
                points.Add(New4);
            }

            // endRight = Z × endVector is the horizontal tangent of the sweep at its final angle,
            // so the pyramid points along the direction the sweep was heading, and tempRight is
            // again the radial axis.
            var endVector = vector.RotateAround(Float3.UnitZ,angleAcc);
            var endRight = Float3.UnitZ.Cross(endVector).Normalize();
            tempRight = -endVector.Normalize();

            // The pyramid base is centred on the last ring's centre and lies in that ring's plane,
            // three times wider and taller than the tube, with its tip size.Z along the tangent.
            // Because BuildPyramide caches its own result, this call also stores a pyramid entry
            // in _objectPool.
            var pyrIdices = BuildPyramide(endVector, endRight, Float3.UnitZ, tempRight, new Float3(size.X,size.Y,size.Z));
            // The pyramid's indices start at 0 for its own five points, so each is shifted by the
            // number of tube points already in the list.
            var prev = points.Count;
            points.AddRange(pyrIdices.Points);
            foreach (var index in pyrIdices.Indices)
            {
                lines.Add(index + prev);
            }
            
            var result = new TriangleMesh(points.ToArray(), lines.ToArray());
            // The uncloned mesh goes into the cache and the caller receives a clone, so a caller's
            // changes never reach the stored instance.
            _objectPool.Add(key,result);
            return result.Clone();
        }

        /// <summary>
        /// Builds a closed band along a 3D path: each path point becomes a pair of points offset by
        /// ±planeNormal·k, and consecutive pairs are joined by quads. A path of 3 points gives 6
        /// points and 3 quads (18 indices), the last quad running from the final point back to the
        /// first.
        /// </summary>
        public static TriangleMesh BuildBorder(Float3[] path, Float3 cameraPosition, Float3 planeNormal)
        {
            var indices = new List<int>();
            var points = new List<Float3>();
            // k = distance to the camera / 1000, so a point 500 units away is offset by 0.5 on
            // each side (1.0 across for a unit planeNormal). Width grows with distance, which
            // under perspective keeps the band's on-screen width roughly constant.
            var distance = (cameraPosition - path[0]).Length();
            var k = distance / 1000;
            points.Add(path[0] + planeNormal * k);
            points.Add(path[0] - planeNormal * k);
            var j = 0;
            for (var l = 1; l < path.Length; l++)
            {
                // j is the first point of the previous pair; triangles (j, j+1, j+2) and (j+1,
                // j+3, j+2) cover the quad between that pair and the pair added at the end of this
                // iteration.
                j = points.Count - 2;
                indices.Add(j);
                indices.Add(j + 1);
                indices.Add(j + 2);
                indices.Add(j+1);
                indices.Add(j+3);
                indices.Add(j + 2);
                distance = (cameraPosition - path[l]).Length();
                k = distance / 1000;
                points.Add(path[l] + planeNormal * k);
                points.Add(path[l] - planeNormal * k);
            }

            // Closing quad from the last pair back to pair 0 and 1. If the path already repeats
            // its first point at the end, this quad has zero area. An empty path fails at path[0],
            // and a one-point path yields only degenerate triangles.
            j = points.Count - 2;
            indices.Add(j);
            indices.Add(j + 1);
            indices.Add(0);
            indices.Add(j + 1);
            indices.Add(1);
            indices.Add(0);
            return new TriangleMesh(points.ToArray(),  indices.ToArray());
        }
        
        /// <summary>
        /// Builds a closed one-sided strip in 3D along a 2D path lying in plane. Each path point
        /// keeps one vertex on the path and gets a second vertex pushed outward, and the strip
        /// between them is triangulated like BuildBorder.
        /// </summary>
        public static TriangleMesh BuildStrokeOnPath(Float3 cameraPosition, Float2[] path, CoordinateSpace2d plane)
        {
            var indices = new List<int>();
            var points = new List<Float3>();
            // Only the direction from each original point to its scaled counterpart is used, as
            // the outward push for that vertex; scaledPath is indexed in step with path, so it has
            // to be the same length.
            var scaledPath = PolygonTools.ScalePolygon(path, 10);
            var originalBegin = plane.ToGlobalSpace(path[0]);
            var scaledBegin = plane.ToGlobalSpace(scaledPath[0]);
            var direction = (scaledBegin - originalBegin).Normalize();
            var distance = (cameraPosition - originalBegin).Length();
            var k = distance / 1000;
            // The scaled point is replaced by one at distance k = camera distance / 1000 from the
            // path point, so unlike BuildBorder the strip lies entirely on the outward side of the
            // path.
            scaledBegin = originalBegin + direction * k;
            points.Add(originalBegin);
            points.Add(scaledBegin);
            var j = 0;
            for (var l = 1; l < path.Length; l++)
            {
                j = points.Count - 2;
                indices.Add(j);
                indices.Add(j + 1);
                indices.Add(j + 2);
                indices.Add(j+1);
                indices.Add(j+3);
                indices.Add(j + 2);
                originalBegin = plane.ToGlobalSpace(path[l]);
                scaledBegin = plane.ToGlobalSpace(scaledPath[l]);
                direction = (scaledBegin - originalBegin).Normalize();
                distance = (cameraPosition - originalBegin).Length();
                k = distance / 1000;
                scaledBegin = originalBegin + direction * k;
                points.Add(originalBegin);
                points.Add(scaledBegin);
            }

            j = points.Count - 2;
            indices.Add(j);
            indices.Add(j + 1);
            indices.Add(0);
            indices.Add(j + 1);
            indices.Add(1);
            indices.Add(0);
            return new TriangleMesh(points.ToArray(),  indices.ToArray());
        }
        
        /// <summary>
        /// Like BuildSectorArrow, but swept about an arbitrary axis from angleStartPoint to
        /// endAngle and closed at both ends instead of ending in a head. partsCount 4 gives 5
        /// rings, 20 points and 6 + 96 + 6 = 108 indices.
        /// </summary>
        public static TriangleMesh BuildCircleSector(Angle startAngle, Angle endAngle, Float3 center, Float3 axis,
            Float3 angleStartPoint, Float2 radiusXY, int partsCount)
        {
            // A tuple of these seven types never equals the key tuples of the other builders, so
            // entries cannot collide across builders.
            var key = (startAngle, endAngle, center, axis, angleStartPoint, radiusXY, partsCount);
            if (_objectPool.ContainsKey(key))
            {
                return _objectPool[key].Clone();
            }

            // Here radiusXY gives the full cross-section size, so a and b are plain half-widths;
            // the sector arrow instead divides its size by 3.
            var a = radiusXY.X * 0.5f;
            var b = radiusXY.Y * 0.5f;
            
            
            // up is axis as passed, without normalization, so the tube height is radiusXY.Y times
            // the length of axis.
            Float3 up = axis;
            Float3 vector = angleStartPoint;
            Angle angleAcc = startAngle;
            var points = new List<Float3>();
            var lines = new List<int>();
            lines.Add(0);
            lines.Add(1);
            lines.Add(2);
            lines.Add(0);
            lines.Add(2);
            lines.Add(3);

            // The sweep is split into partsCount equal steps. As in the arrow, the first ring
            // lies at startAngle, so the last ring lies at endAngle.
            var endAngleAcc = endAngle - startAngle;
            var tempVector = vector.RotateAround(axis, angleAcc);
            // The radial direction from the rotated point serves as the ring's width axis, so each
            // ring lies in the plane of the radial direction and axis.
            var tempRight = -tempVector.Normalize();
            var New1 = tempVector + tempRight * -a + up * -b;
            var New2 = tempVector + tempRight * -a + up * b;
            var New3 = tempVector + tempRight * a + up * b;
            var New4 = tempVector + tempRight * a + up * -b;
            points.Add(New1);
            points.Add(New2);
            points.Add(New3);
            points.Add(New4);
            // Each step adds one ring and its four side quads, as in BuildSectorArrow, with c
            // pointing at the previous ring's first point.
            for (int i = 0; i < partsCount; i++)
            {
                angleAcc += endAngleAcc / partsCount;
    
                int c = points.Count - 4;
    
                tempVector = vector.RotateAround(axis, angleAcc);
                tempRight = -tempVector.Normalize();
                New1 = tempVector + tempRight * -a + up * -b;
                New2 = tempVector + tempRight * -a + up * b;
                New3 = tempVector + tempRight * a + up * b;
                New4 = tempVector + tempRight * a + up * -b;
               
                //left side
                lines.Add(c);
                lines.Add(c+4);
                lines.Add(c+5);
                
                lines.Add(c);
                lines.Add(c+5);
                lines.Add(c+1);
                
                //bottom side
                lines.Add(c+1);
                lines.Add(c+5);
                lines.Add(c+6);
                lines.Add(c+1);
                lines.Add(c+6);
                lines.Add(c+2);
                
                //right side
                lines.Add(c+2);
                lines.Add(c+6);
                lines.Add(c+7);
                lines.Add(c+2);
                lines.Add(c+7);
                lines.Add(c+3);
                
                //up side
                lines.Add(c+3);
                lines.Add(c+7);
                lines.Add(c+4);
                lines.Add(c+3);
                lines.Add(c+4);
                lines.Add(c);

                // The ring's points are appended after its indices, which reference them as
                // c+4..c+7.
                points.Add(New1);
                points.Add(New2);
                points.Add(New3);
                points.Add(New4);
            }

            // lastIndex is the first point of the final ring. The end cap runs (0,2,1), (0,3,2) in
            // ring terms, the reverse of the start cap's (0,1,2), (0,2,3), so the two caps wind in
            // opposite orders, matching the opposite ends they close.
            var lastIndex = points.Count - 4;
            lines.Add(lastIndex);
            lines.Add(lastIndex+2);
            lines.Add(lastIndex+1);
            
            lines.Add(lastIndex);
            lines.Add(lastIndex+3);
            lines.Add(lastIndex+2);

            var result = new TriangleMesh(points.ToArray(), lines.ToArray());
            // Stored uncloned and handed out as a clone, as in the other cached builders.
            _objectPool.Add(key,result);
            return result.Clone();
        }

        /// <summary>
        /// Builds a square-based pyramid: a base rectangle centred on start, with its apex out
        /// along direction. Results are cached under the five vectors.
        /// </summary>
        public static TriangleMesh BuildPyramide(Float3 start, Float3 direction, Float3 up, Float3 right, Float3 size)
        {
            var key = (start, direction, up, right, size);
            if (_objectPool.ContainsKey(key))
            {
                return _objectPool[key].Clone();
            }
            var points = new List<Float3>();
            var lines = new List<int>();
            var rightSize = size.X;
            var upSize = size.Y;
            // The base spans size.X along right and size.Y along up, centred on start. None of the
            // vectors is normalized, so their lengths scale these extents.
            var v1 = start + right * -rightSize * 0.5f + up * -upSize * 0.5f;
            var v2 = start + right * -rightSize * 0.5f + up * upSize * 0.5f;
            var v3 = start + right * rightSize * 0.5f + up * upSize * 0.5f;
            var v4 = start + right * rightSize * 0.5f + up * -upSize * 0.5f;
            // The apex sits size.Z along direction, so a direction of length 2 doubles the height.
            var v5 = start + direction * size.Z;

            points.Add(v1);
            points.Add(v2);
            points.Add(v3);
            points.Add(v4);
            points.Add(v5);

            // Two base triangles, then four sides (n, 4, n+1) that walk the base corners and wrap
            // from corner 3 back to 0: 6 triangles, 18 indices.
            lines.Add(0);
            lines.Add(1);
            lines.Add(2);
            lines.Add(0);
            lines.Add(2);
            lines.Add(3);
            lines.Add(0);
            lines.Add(4);
            lines.Add(1);
            lines.Add(1);
            lines.Add(4);
            lines.Add(2);
            lines.Add(2);
            lines.Add(4);
            lines.Add(3);
            lines.Add(3);
            lines.Add(4);
            lines.Add(0);
            // The uncloned mesh is stored; the caller gets a clone.
            var result = new TriangleMesh(points.ToArray(), lines.ToArray());
            _objectPool.Add(key,result);
            return result.Clone();
        }
        /// <summary>
        /// Box whose near face is centred on start and whose far face lies size.X along direction.
        /// Note the axis order: size.Y is the width along right and size.Z the height along up,
        /// unlike BuildArrowMesh, where size.Z is the length. Nothing is cached or normalized.
        /// </summary>
        public static TriangleMesh BuildCube(Float3 start, Float3 direction, Float3 right, Float3 up, Float3 size)
        {
            var triangles = new int[36];
            var points = new Float3[8];

            points[0] = start + right * -size.Y * 0.5f + up * -size.Z * 0.5f;
            points[1] = start + right * -size.Y * 0.5f + up * size.Z * 0.5f;
            points[2] = start + right * size.Y * 0.5f + up * size.Z * 0.5f;
            points[3] = start + right * size.Y * 0.5f + up * -size.Z * 0.5f;
            // Points 4 to 7 are points 0 to 3 moved by direction·size.X, so corner n of the far
            // face matches corner n of the near face.
            points[4] = start + right * -size.Y * 0.5f + up * -size.Z * 0.5f + direction * size.X;
            points[5] = start + right * -size.Y * 0.5f + up * size.Z * 0.5f + direction * size.X;
            points[6] = start + right * size.Y * 0.5f + up * size.Z * 0.5f + direction * size.X;
            points[7] = start + right * size.Y * 0.5f + up * -size.Z * 0.5f + direction * size.X;
            var end = 0;
            triangles[end] = 0;
            triangles[end + 1] = 1;
            triangles[end + 2] = 2;
            triangles[end + 3] = 0;
            triangles[end + 4] = 2;
            triangles[end + 5] = 3;
            end += 6;
            triangles[end] = 0;
            triangles[end + 1] = 4;
            triangles[end + 2] = 5;
            triangles[end + 3] = 0;
            triangles[end + 4] = 5;
            triangles[end + 5] = 1;
            end += 6;

            triangles[end] = 1;
            triangles[end + 1] = 5;
            triangles[end + 2] = 6;
            triangles[end + 3] = 1;
            triangles[end + 4] = 6;
            triangles[end + 5] = 2;
            end += 6;
            triangles[end] = 2;
            triangles[end + 1] = 6;
            triangles[end + 2] = 7;
            triangles[end + 3] = 2;
            triangles[end + 4] = 7;
            triangles[end + 5] = 3;
            end += 6;
            triangles[end] = 3;
            triangles[end + 1] = 7;
            triangles[end + 2] = 4;
            triangles[end + 3] = 3;
            triangles[end + 4] = 4;
            triangles[end + 5] = 0;
            end += 6;
            // The far face repeats the near face's quad in reverse order (7,6,5), (7,5,4), so the
            // two end faces wind in opposite orders. The four blocks before it are the side quads.
            triangles[end] = 7;
            triangles[end + 1] = 6;
            triangles[end + 2] = 5;
            triangles[end + 3] = 7;
            triangles[end + 4] = 5;
            triangles[end + 5] = 4;

            return new TriangleMesh(points, triangles);
        }

        /// <summary>
        /// Uses the same index table as the min/max overload, so the box's vertices must come in
        /// that overload's corner order (four corners of one face, then the matching four of the
        /// opposite face) for the faces to be right.
        /// </summary>
        public static TriangleMesh BuildCuboid(OrientedBoundingBox box)
        {
            var indices = GetDefaultCubeIndices();
            
            var points = box.GetVertices();
            return new TriangleMesh(points, indices);
        }

        /// <summary>
        /// Straight arrow: a box shaft of size.X by size.Y running size.Z along vector, then a head
        /// whose base is headSize.X by headSize.Y, with its tip headSize.Z beyond the shaft. 13
        /// points and 22 triangles.
        /// </summary>
        public static TriangleMesh BuildArrowMesh(Float3 start, Float3 vector, Float3 right, Float3 up, Float3 size, Float3 headSize)
        {
            // The key uses the vectors before the normalization below, so equal directions with
            // different lengths get different entries.
            var key = (start, vector, right, up, size, headSize);
            if (_objectPool.ContainsKey(key))
            {
                return _objectPool[key].Clone();
            }
            right = right.Normalize();
            up = up.Normalize();
            vector = vector.Normalize();
            // 66 indices: 2 for the start cap, 8 for the shaft sides, 8 for the ring joining the
            // shaft end to the head base, and 4 for the head sides, each times three.
            var triangles = new int[66];
            var points = new Float3[13];

            // Points 0 to 3 are the shaft start, and points 4 to 7 are the same corners at the
            // shaft's end, size.Z along the now unit vector.
            points[0] = start + right * -size.X * 0.5f + up * -size.Y * 0.5f;
            points[1] = start + right * -size.X * 0.5f + up * size.Y * 0.5f;
            points[2] = start + right * size.X * 0.5f + up * size.Y * 0.5f;
            points[3] = start + right * size.X * 0.5f + up * -size.Y * 0.5f;
            points[4] = start + right * -size.X * 0.5f + up * -size.Y * 0.5f + vector * size.Z;
            points[5] = start + right * -size.X * 0.5f + up * size.Y * 0.5f + vector * size.Z;
            points[6] = start + right * size.X * 0.5f + up * size.Y * 0.5f + vector * size.Z;
            points[7] = start + right * size.X * 0.5f + up * -size.Y * 0.5f + vector * size.Z;
            // Points 8 to 11 are the head base, in the same plane as the shaft end and in the same
            // corner order, only sized by headSize.
            points[8] = start + right * -headSize.X * 0.5f + up * -headSize.Y * 0.5f + vector * size.Z;
            points[9] = start + right * -headSize.X * 0.5f + up * headSize.Y * 0.5f + vector * size.Z;
            points[10] = start + right * headSize.X * 0.5f + up * headSize.Y * 0.5f + vector * size.Z;
            points[11] = start + right * headSize.X * 0.5f + up * -headSize.Y * 0.5f + vector * size.Z;
            // The tip is measured from start, so the total arrow length is size.Z + headSize.Z;
            // for example, 4 and 1 put it 5 units along vector.
            points[12] = start + vector * (size.Z + headSize.Z);
            var end = 0;
            triangles[end] = 0;
            triangles[end + 1] = 1;
            triangles[end + 2] = 2;
            triangles[end + 3] = 0;
            triangles[end + 4] = 2;
            triangles[end + 5] = 3;
            end += 6;
            triangles[end] = 0;
            triangles[end + 1] = 4;
            triangles[end + 2] = 5;
            triangles[end + 3] = 0;
            triangles[end + 4] = 5;
            triangles[end + 5] = 1;
            end += 6;

            triangles[end] = 1;
            triangles[end + 1] = 5;
            triangles[end + 2] = 6;
            triangles[end + 3] = 1;
            triangles[end + 4] = 6;
            triangles[end + 5] = 2;
            end += 6;
            triangles[end] = 2;
            triangles[end + 1] = 6;
            triangles[end + 2] = 7;
            triangles[end + 3] = 2;
            triangles[end + 4] = 7;
            triangles[end + 5] = 3;
            end += 6;
            triangles[end] = 3;
            triangles[end + 1] = 7;
            triangles[end + 2] = 4;
            triangles[end + 3] = 3;
            triangles[end + 4] = 4;
            triangles[end + 5] = 0;
            end += 6;

            // These four quads join shaft-end corner n (4 + n) to head-base corner n (8 + n) and
            // fill the back of the head around the shaft. The shaft end itself gets no separate
            // face.
            triangles[end] = 4;
            triangles[end + 1] = 8;
            triangles[end + 2] = 9;
            triangles[end + 3] = 4;
            triangles[end + 4] = 9;
            triangles[end + 5] = 5;
            end += 6;

            triangles[end] = 5;
            triangles[end + 1] = 9;
            triangles[end + 2] = 10;
            triangles[end + 3] = 5;
            triangles[end + 4] = 10;
            triangles[end + 5] = 6;
            end += 6;

            triangles[end] = 6;
            triangles[end + 1] = 10;
            triangles[end + 2] = 11;
            triangles[end + 3] = 6;
            triangles[end + 4] = 11;
            triangles[end + 5] = 7;
            end += 6;

            triangles[end] = 7;
            triangles[end + 1] = 11;
            triangles[end + 2] = 8;
            triangles[end + 3] = 7;
            triangles[end + 4] = 8;
            triangles[end + 5] = 4;
            end += 6;

            // Head sides: each triangle joins two adjacent head-base corners to the tip 12, going
            // 9–10, 10–11, 11–8 and 8–9.
            triangles[end] = 9;
            triangles[end + 1] = 12;
            triangles[end + 2] = 10;
            triangles[end + 3] = 10;
            triangles[end + 4] = 12;
            triangles[end + 5] = 11;
            end += 6;

            triangles[end] = 11;
            triangles[end + 1] = 12;
            triangles[end + 2] = 8;
            triangles[end + 3] = 8;
            triangles[end + 4] = 12;
            triangles[end + 5] = 9;

            var result = new TriangleMesh(points,  triangles);
            _objectPool.Add(key,result);
            return result.Clone();
        }

        /// <summary>
        /// Quad swept from segment start–end by direction·length; direction is not normalized, so
        /// its length multiplies the distance. Corners go start, offset start, offset end, end, and
        /// two triangles fan from start.
        /// </summary>
        public static TriangleMesh ExtrudeSegment(Float3 start, Float3 end, Float3 direction, float length)
        {
            var X1 = start;
            var Y1 = start + direction * length;
            var Y2 = end + direction * length;
            var X2 = end;
            var vertices = new[] {X1, Y1, Y2, X2};
            var indices = new[] {0, 1, 2, 0, 2, 3};
            return new TriangleMesh(vertices, indices);
        }

        /// <summary>
        /// Builds one extruded quad per polygon edge, including the edge from the last vertex back
        /// to the first, and combines them into one mesh starting from an empty one. Each edge's
        /// quad comes from its own ExtrudeSegment call with its own four vertices.
        /// </summary>
        public static TriangleMesh ExtrudePolygon(Float3[] polygon, Float3 direction, float length)
        {
            var resultingMesh = new TriangleMesh();
            // Each node's Next supplies the edge's end point; for the final node it has to be the
            // first vertex, or the closing edge is lost.
            foreach (var node in polygon.ToCircularList().Nodes)
            {
                resultingMesh = resultingMesh.Combine(ExtrudeSegment(node.Item, node.Next.Item, direction, length));
            }

            return resultingMesh;
        }

        /// <summary>
        /// Vertical wall over a 2D segment, centred on z = 0: height 4 runs from −2 to +2. Vertices
        /// are start-bottom, end-bottom, start-top, end-top.
        /// </summary>
        public static TriangleMesh ExtrudeSegmentZTopDown(LineSegment segment, float height)
        {
            var vertices = new Float3[4];
            var start = segment.Start;
            var end = segment.End;
            vertices[0] = new Float3(start, -height / 2);
            vertices[1] = new Float3(end, -height / 2);
            vertices[2] = new Float3(start, +height / 2);
            vertices[3] = new Float3(end, +height / 2);
            // Triangles (0,3,2) and (0,1,3) split the wall along the start-bottom to end-top
            // diagonal; the ZUp and ZDown variants use the same table with the same vertex layout.
            var indices = new[] {0, 3, 2, 0, 1, 3};
            return new TriangleMesh(vertices, indices);
        }

        /// <summary>
        /// Same wall as the top-down variant, but standing on z = 0 and rising to height.
        /// </summary>
        public static TriangleMesh ExtrudeSegmentZUp(LineSegment segment, float height)
        {
            var vertices = new Float3[4];
            var start = segment.Start;
            var end = segment.End;
            vertices[0] = new Float3(start, 0);
            vertices[1] = new Float3(end, 0);
            vertices[2] = new Float3(start, height);
            vertices[3] = new Float3(end, height);
            var indices = new[] {0, 3, 2, 0, 1, 3};
            return new TriangleMesh(vertices, indices);
        }

        /// <summary>
        /// Hangs from z = 0 down to −height. The index table is unchanged while the wall is
        /// mirrored in z, so its triangles face the opposite side from the ZUp wall.
        /// </summary>
        public static TriangleMesh ExtrudeSegmentZDown(LineSegment segment, float height)
        {
            var vertices = new Float3[4];
            var start = segment.Start;
            var end = segment.End;
            vertices[0] = new Float3(start, 0);
            vertices[1] = new Float3(end, 0);
            vertices[2] = new Float3(start, -height);
            vertices[3] = new Float3(end, -height);
            var indices = new[] {0, 3, 2, 0, 1, 3};
            return new TriangleMesh(vertices, indices);
        }

        /// <summary>
        /// Uses the first four points only: extra points are ignored, and fewer than four throws on
        /// indexing.
        /// </summary>
        public static TriangleMesh MakeQuadrilateral(Float3[] points)
        {
            return MakeQuadrilateral(points[0], points[1], points[2], points[3]);
        }

        public static TriangleMesh MakeQuadrilateral(Float3 point1, Float3 point2, Float3 point3, Float3 point4)
        {
            var vertices = new[] {point1, point2, point3, point4};
            // Fan from point1, so the four points have to go around the quad in order; the quad is
            // split along the point1–point3 diagonal.
            var indices = new[] {0, 1, 2, 0, 2, 3};
            return new TriangleMesh(vertices, indices);
        }

        /// <summary>
        /// Combines one centred top-down wall per segment; an empty sequence returns the initial
        /// mesh, which has no points and no indices.
        /// </summary>
        public static TriangleMesh ExtrudeSegments(IEnumerable<LineSegment> segments, float height, bool close = false)
        {
            var t = new TriangleMesh(new Float3[0], new int[0]);
            t = segments.Aggregate(t,
                (triangleMesh, segment) => triangleMesh.Combine(ExtrudeSegmentZTopDown(segment, height)));
            return t;
        }

        /// <summary>
        /// Takes the four corners in order around the rectangle and throws ArgumentException for
        /// any other count.
        /// </summary>
        public static TriangleMesh Rectangle(Float3[] points)
        {
            if (points.Length != 4)
            {
                throw new ArgumentException();
            }

            // The third and fourth points are swapped because the four-argument overload expects
            // the two corners of the opposite edge in the same direction as p1 to p2, not in order
            // around the rectangle.
            return Rectangle(points[0], points[1], points[3], points[2]);
        }

        /// <summary>
        /// p1–p2 is one edge and p3–p4 the opposite edge, running the same way (the layout of the
        /// extruded walls). Triangles (p1,p4,p3) and (p1,p2,p4) share the p1–p4 diagonal.
        /// </summary>
        public static TriangleMesh Rectangle(Float3 p1, Float3 p2, Float3 p3, Float3 p4)
        {
            var vertices = new[] {p1, p2, p3, p4,};
            var indices = new[] {0, 3, 2, 0, 1, 3};
            return new TriangleMesh(vertices, indices);
        }

        /// <summary>
        /// Box centred on the origin: x = 2 spans −1 to 1 on X, and likewise for y and z.
        /// </summary>
        public static TriangleMesh BuildCuboid(float x, float y, float z)
        {
            return BuildCuboid(-x / 2, -y / 2, -z / 2, x / 2, y / 2, z / 2);
        }

        /// <summary>
        /// A new array is returned on every call. The 12 triangles, two per face, assume the corner
        /// order of BuildCuboid(min, max).
        /// </summary>
        private static int[] GetDefaultCubeIndices()
        {
            // Faces in order: minZ, minX, minY, maxY, maxX, maxZ. With min below max, each
            // triangle's right-hand normal points out of the box; for example, (0,2,1) gives
            // (0,0,−1) on the minZ face.
            var indices = new[]
            {
                0, 2, 1,
                0, 3, 2,
                4, 3, 0,
                4, 7, 3,
                4, 1, 5,
                4, 0, 1,
                3, 6, 2,
                3, 7, 6,
                1, 6, 5,
                1, 2, 6,
                7, 5, 6,
                7, 4, 5
            };
            return indices;
        }

        /// <summary>
        /// Sweeps a 2D cross-section along a path and treats the path as closed whatever close
        /// says. Each path point gets form.Length points, and matching points of neighbouring path
        /// points are joined by quads. A 4-point path with a 4-point form gives 16 points and 4 × 2
        /// quads, 48 indices.
        /// </summary>
        public static TriangleMesh BuildMeshOnPathWithForm(Float2[] form, Float3[] path, bool close)
        {
            var indices = new List<int>();
            var points = new List<Float3>();
            var formLength = form.Length;
            for (var i = 0; i < path.Length; i++)
            {
                // Neighbours wrap around, so point 0 uses the last path point as its previous
                // point. That is what joins the final cross-section back to the first.
                var prevIndex = i - 1;
                if (prevIndex < 0)
                {
                    prevIndex = path.Length - 1;
                }

                var currentIndex = i;
                var nextIndex = i + 1;
                if (nextIndex == path.Length)
                {
                    nextIndex = 0;
                }

                var vectorToPrev = (path[prevIndex] - path[currentIndex]);
                var vectorToNext = (path[nextIndex] - path[currentIndex]);
                // The sum of the vectors to both neighbours points along the bisector of the
                // corner at this point; the cross-section's first axis follows it, so it is mitred
                // at corners.
                var normal = (vectorToPrev + vectorToNext).Normalize();
                // The cross product of the two edge vectors is perpendicular to the plane of the
                // corner and gives the cross-section's second axis.
                Float3 right = vectorToNext.Cross(vectorToPrev);
                right = right.Normalize();
                var up = right.Cross(normal);
                var space = new CoordinateSpace2d(path[currentIndex], normal, right);
                // Cross-section i occupies points i·formLength to i·formLength + formLength − 1,
                // which is what the index arithmetic below assumes.
                points.AddRange(form.Select(t => space.ToGlobalSpace(t)));
                // The form is read as consecutive point pairs (0–1, 2–3, …), each pair a segment
                // swept into a quad between the previous and the current cross-section. With an
                // odd form length, the last point gets no triangles. For i = 0 the previous
                // cross-section is the last one, whose points are added later but exist before the
                // mesh is built.
                for (var j = 0; j < form.Length / 2; j++)
                {
                    var v1 = prevIndex * formLength + j * 2;
                    var v2 = prevIndex * formLength + j * 2 + 1;
                    var v3 = currentIndex * formLength + j * 2;
                    var v4 = currentIndex * formLength + j * 2 + 1;
                    indices.AddRange(new[]
                    {
                        v1, v2, v3, v2, v4, v3,
                    });
                }
            }

            return new TriangleMesh(points.ToArray(), indices.ToArray());
        }

        /// <summary>
        /// Fills the band between two closed outlines: each point of the first is linked to its
        /// nearest point on the second, and the gap between consecutive links is split into
        /// triangles according to how far the link advanced. Either outline with fewer than two
        /// points gives an empty mesh.
        /// </summary>
        public static TriangleMesh FillMeshBetweenTwoPolygons(IList<Float3> firstPath, IList<Float3> secondPath)
        {
            if (firstPath.Count < 2 || secondPath.Count < 2)
            {
                return new TriangleMesh();
            }

            // Finds the second outline's point nearest the first outline's point 0; ties keep the
            // earlier index because the comparison is strict.
            var shortestIndex = 0;
            var shortestDist = firstPath[0].DistanceTo(secondPath[0]);
            for (var i = 1; i < secondPath.Count; i++)
            {
                var distance = firstPath[0].DistanceTo(secondPath[i]);
                if (distance < shortestDist)
                {
                    shortestIndex = i;
                    shortestDist = distance;
                }
            }

            var newFirst1 = firstPath.ToList();
            var newFirst2 = new List<Float3>();

            // Copies the second outline rotated to start at that nearest point, so index 0 of both
            // lists begins the band at the same place. The loop stops after exactly one full turn.
            var point = shortestIndex;
            while (true)
            {
                newFirst2.Add(secondPath[point]);
                point++;
                if (point == secondPath.Count)
                {
                    point = 0;
                }

                if (point == shortestIndex)
                {
                    break;
                }
            }

            // Both lists are closed by repeating their start. At the end, the closing copy of the
            // first outline's start is as close to the second list's last entry (the copy of its
            // start) as to index 0, and that entry wins the tie, so the final link lands on the
            // last index instead of wrapping to 0.
            if (newFirst1.Last() != newFirst1[0])
            {
                newFirst1.Add(newFirst1[0]);
            }

            if (newFirst2.Last() != newFirst2[0])
            {
                newFirst2.Add(newFirst2[0]);
            }

            var points = new List<Float3>();
            points.AddRange(newFirst1);
            points.AddRange(newFirst2);
            var lines = new List<int>();
            // Second-outline points follow the first's in the combined list, so fml is added to
            // every second-list index.
            var fml = newFirst1.Count;
            List<LinkedPoints> lps = new List<LinkedPoints>();
            lps.Add(new LinkedPoints()
            {
                FirstPointIndex = 0,
                SecondPointIndex = 0
            });
            // Point 0 is linked to second-list point 0; every other point starts at 1 and scans
            // from index 1 for its nearest second-list point. The scan covers the whole list, so
            // links are not forced to advance.
            for (var i = 1; i < newFirst1.Count; i++)
            {
                lps.Add(new LinkedPoints()
                {
                    FirstPointIndex = i,
                    SecondPointIndex = 1
                });
                Float3 first = newFirst1[i];
                for (int j = 1; j < newFirst2.Count; j++)
                {
                    var second = newFirst2[j];
                    var distance_to_current = first.DistanceTo(second);
                    var distance_to_closest = first.DistanceTo(newFirst2[lps[i].SecondPointIndex]);
                    // Using <= lets a later point win a tie in distance, which gives the closing
                    // link its last index.
                    if (distance_to_current <= distance_to_closest)
                    {
                        lps[i].SecondPointIndex = j;
                    }
                }
            }

            // For each pair of consecutive links, the step d = later second index − earlier second
            // index chooses the triangles; d is the number of second-outline edges the pair has to
            // cover.
            for (int i = 0; i < lps.Count - 1; i++)
            {
                // Only d = 0, 1, 2 and d > 2 have branches, so a step whose link moves back along
                // the second outline adds no triangle.
                var indexes_update = lps[i + 1].SecondPointIndex - lps[i].SecondPointIndex;
                // Both first points link to the same second point, so a single triangle (i, s,
                // i+1) covers the gap.
                if (indexes_update == 0)
                {

                                lines.Add(lps[i].FirstPointIndex);
                                lines.Add(lps[i].SecondPointIndex + fml); 
                                lines.Add(lps[i+1].FirstPointIndex); 
            }
                // Quad split into (i, s, s+1) and (i, s+1, i+1).
                if (indexes_update == 1)
                {

                    lines.Add(lps[i].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml);
                    lines.Add(lps[i].SecondPointIndex + fml + 1);

                    lines.Add(lps[i].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml + 1);
                    lines.Add(lps[i + 1].FirstPointIndex);
                }
                // For example, s = 3 and a next link at 5 give (i,3,4), (i,4,i+1) and (i+1,4,5),
                // with the second-list indices shifted by fml.
                if (indexes_update == 2)
                {

                    lines.Add(lps[i].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml);
                    lines.Add(lps[i].SecondPointIndex + fml + 1);

                    lines.Add(lps[i].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml + 1);
                    lines.Add(lps[i + 1].FirstPointIndex);

                    lines.Add(lps[i+1].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml + 1);
                    lines.Add(lps[i].SecondPointIndex + fml + 2);
                }
                // Fans from first point i over second points s to s+d−1, then finishes with (i,
                // s+d−1, i+1) and (i+1, s+d−1, s+d). For example, d = 3 and s = 2 give (i,2,3),
                // (i,3,4), (i,4,i+1), (i+1,4,5).
                if (indexes_update > 2)
                {

                    lines.Add(lps[i].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml);
                    lines.Add(lps[i].SecondPointIndex + fml + 1);
                    for (int j = 1; j < indexes_update - 1; j++)
                    {
                        lines.Add(lps[i].FirstPointIndex);
                        lines.Add(lps[i].SecondPointIndex + fml +j);
                        lines.Add(lps[i].SecondPointIndex + fml + j+1);

                    }
                    
                    lines.Add(lps[i].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml + indexes_update -1);
                    lines.Add(lps[i+1].FirstPointIndex);

                    lines.Add(lps[i+1].FirstPointIndex);
                    lines.Add(lps[i].SecondPointIndex + fml + indexes_update -1);
                    lines.Add(lps[i].SecondPointIndex + fml + indexes_update);
                }
            }
            return new TriangleMesh(points.ToArray(), lines.ToArray());
        }

        /// <summary>
        /// One link: FirstPointIndex indexes the closed first list and SecondPointIndex the closed
        /// second list, both without the fml offset.
        /// </summary>
        private class LinkedPoints
        {
            public int FirstPointIndex { get; set; }
            public int SecondPointIndex { get; set; }
        }

        /// <summary>
        /// Builds a closed strip of quads between two outlines. Starting from the second outline's
        /// point nearest polygon1[0], it walks the second outline one point for every point of the
        /// first, wrapping to index 0. Each quad gets its own four vertices, so a 3-point first
        /// outline gives 12 points and 3 quads.
        /// </summary>
        public static TriangleMesh BuildPassBetweenTwoPolygons(IList<Float3> polygon1, IList<Float3> polygon2)
                {
                    if (polygon1.Count < 2 || polygon2.Count < 2)
                    {
                        return new TriangleMesh();
                    }

                    var shortestIndex = 0;
                    var shortestDist = polygon1[0].DistanceTo(polygon2[0]);
                    for (var i = 1; i < polygon2.Count; i++)
                    {
                        var distance = polygon1[0].DistanceTo(polygon2[i]);
                        if (distance < shortestDist)
                        {
                            shortestIndex = i;
                            shortestDist = distance;
                        }
                    }

                    var points = new List<Float3>();
                    var lines = new List<int>();
                    points.Add(polygon1[0]);
                    points.Add(polygon2[shortestIndex]);
                    // The second outline advances in step with the first whatever its length, so
                    // with unequal counts some of its points are skipped or revisited.
                    var secondIndex = shortestIndex+1;
                    for (int i = 1; i < polygon1.Count; i++)
                    {
                        if (secondIndex >= polygon2.Count)
                        {
                            secondIndex = 0;
                        }
                        // Each inner pair is added twice: once as the far edge of the current quad
                        // and once as the near edge of the next.
                        points.Add(polygon1[i]);
                        points.Add(polygon2[secondIndex]);
                        points.Add(polygon1[i]);
                        points.Add(polygon2[secondIndex]);
                        secondIndex++;
                    }
                    // The closing pair repeats the starting pair, so the last quad runs from the
                    // final point pair back to the start.
                    points.Add(polygon1[0]);
                    points.Add(polygon2[shortestIndex]);

                    // Point group i (4i to 4i+3) is one quad: an edge pair, then the next edge
                    // pair. It is split into (4i, 4i+1, 4i+2) and (4i+1, 4i+3, 4i+2).
                    for (int i = 0; i < points.Count/4; i++)
                    {
                        lines.AddRange(new[]{i*4,i*4+1,i*4+2});
                        lines.AddRange(new[]{i*4+1,i*4+3,i*4+2});
                    }
                    
                    return new TriangleMesh(points.ToArray(), lines.ToArray());
                }

        /// <summary>
        /// UV sphere centred on the origin with poles on upVector. It has horizontalSegments rings
        /// between the poles, each with verticalSegments + 1 points, and supplies per-vertex
        /// normals and UVs. The defaults give 25 × 16 + 2 = 402 vertices.
        /// </summary>
        public static TriangleMesh BuildSphere(float radius, Float3 upVector,int verticalSegments = 24, int horizontalSegments= 16)
        {
            var nVerticalSegments = verticalSegments;
            var nHorizontalSegments = horizontalSegments;
            // One slot per ring point plus two poles: the top pole at index 0 and the bottom pole
            // at the last index.
            Float3[] vertices = new Float3[(nVerticalSegments + 1) * nHorizontalSegments + 2];

            float pi = MathF.PI;
            float _2pi = pi * 2f;

            // The top pole uses upVector as given, while the ring points below use its normalized
            // copy.
            vertices[0] = upVector * radius;
            // The rings are laid out in a frame whose polar axis follows upVector.
            var axisUp = upVector.Normalize();
            // The helper axis switches from Z to X when the up axis is within about 25° of Z, so
            // the cross product never has to work on nearly parallel vectors.
            var axisX = axisUp.Cross(MathF.Abs(axisUp.Z) < 0.9f ? Float3.UnitZ : new Float3(1, 0, 0)).Normalize();
            var axisZ = axisX.Cross(axisUp);
            for (int i = 0; i < nHorizontalSegments; i++)
            {
                // theta divides the half-turn into horizontalSegments + 1 steps, so every ring
                // lies strictly between the poles. With 16 rings, ring 0 sits π/17 from the top.
                float theta = pi * (i + 1) / (nHorizontalSegments + 1);
                float sinTheta = MathF.Sin(theta);
                float cosTheta = MathF.Cos(theta);

                for (int j = 0; j <= nVerticalSegments; j++)
                {
                    // The extra point at j = verticalSegments repeats phi = 0, a duplicated seam,
                    // so the u coordinate below can run from 0 to 1 without wrapping.
                    float phi = _2pi * (j == nVerticalSegments ? 0 : j) / nVerticalSegments;
                    float sinPhi = MathF.Sin(phi);
                    float cosPhi = MathF.Cos(phi);

                    // Ring i starts at 1 + i·(verticalSegments + 1); the + 1 skips the top pole.
                    vertices[j + i * (nVerticalSegments + 1) + 1] = (
                        axisX * (sinTheta * cosPhi) +
                        axisUp * cosTheta +
                        axisZ * (sinTheta * sinPhi)) * radius;
                }
            }

            vertices[vertices.Length - 1] = upVector * -radius;


            // Normals are the normalized positions, which point straight out because the sphere is
            // centred on the origin.
            Float3[] normales = new Float3[vertices.Length];
            for (int n = 0; n < vertices.Length; n++)
                normales[n] = vertices[n].Normalize();

            Float2[] uvs = new Float2[vertices.Length];
            uvs[0] = default(Float2);
            uvs[uvs.Length - 1] = Float2.Zero;
            // u runs from 0 to 1 around each ring, seam included. v falls from near 1 at the top
            // ring toward 0 at the bottom, and both poles get (0, 0).
            for (int i = 0; i < nHorizontalSegments; i++)
                for (int j = 0; j <= nVerticalSegments; j++)
                    uvs[j + i * (nVerticalSegments + 1) + 1] = new Float2(
                        (float)j / nVerticalSegments,
                        1f - (float)(i + 1) / (nHorizontalSegments + 1));

            int nbFaces = vertices.Length;
            int nbTriangles = nbFaces * 2;
            int nbIndexes = nbTriangles * 3;
            int[] triangles = new int[nbIndexes];

            //Top Cap
            int i2 = 0;
            // Top cap: triangle (j+2, j+1, 0) joins each edge of ring 0 to the top pole, one per
            // segment.
            for (int j = 0; j < nVerticalSegments; j++)
            {
                triangles[i2++] = j + 2;
                triangles[i2++] = j + 1;
                triangles[i2++] = 0;
            }

            //Middle
            for (int i = 0; i < nHorizontalSegments - 1; i++)
            {
                for (int j = 0; j < nVerticalSegments; j++)
                {
                    // current is a point on ring i and next is the same column on ring i + 1, one
                    // ring length further on. Each pair of columns forms a quad split along
                    // current to next+1.
                    int current = j + i * (nVerticalSegments + 1) + 1;
                    int next = current + nVerticalSegments + 1;

                    triangles[i2++] = current;
                    triangles[i2++] = current + 1;
                    triangles[i2++] = next + 1;

                    triangles[i2++] = current;
                    triangles[i2++] = next + 1;
                    triangles[i2++] = next;
                }
            }

            //Bottom Cap
            for (int j = 0; j < nVerticalSegments; j++)
            {
                // Bottom cap: the last ring occupies the verticalSegments + 1 slots just before
                // the bottom pole, and each triangle joins two adjacent points of it to that pole.
                triangles[i2++] = vertices.Length - 1;
                triangles[i2++] = vertices.Length - (j + 2) - 1;
                triangles[i2++] = vertices.Length - (j + 1) - 1;
            }
            // The mesh is built from positions, normals, UVs and the triangle indices together.
            return new TriangleMesh(vertices, normales, uvs, triangles,false);
        }
    }
}
