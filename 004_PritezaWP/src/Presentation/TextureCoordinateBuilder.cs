/*
 * Builds box-projected texture coordinates for a triangle mesh: each triangle is assigned to one
 * of six axis-aligned projection planes based on its face normal, and its vertices get UVs from
 * the two coordinates that lie in that plane. ApplyBoxMapping runs a fixed pipeline. It rotates
 * the points by the given angles, splits vertices shared by triangles on different planes,
 * computes UVs against the bounding box of the rotated points, and then rotates the points back
 * with the inverse rotation. Each stage returns a new TriangleMesh, and the helpers pass the
 * partly built lists and the vertex-to-plane dictionary between them. The plane choice is worked
 * out the same way in two places, once for splitting and once for UVs, so both agree on which
 * plane a triangle belongs to.
 */
using System;
using System.Collections.Generic;
using GalmeRel;
using GalmeRel.Shapes2;
using System.Linq;

namespace Priteza.WP.Presentation
{
    /// <summary>
    /// Stateless helper. Every method takes a TriangleMesh and returns a new one, and all shared
    /// state lives in locals passed between the private methods.
    /// </summary>
    public static class TextureCoordinateBuilder
    {
        #region Box Mapping
        /// <summary>
        /// Gives each vertex a single projection plane. A vertex index used by triangles on
        /// different planes gets extra copies, because UVs are stored per vertex and one vertex
        /// cannot hold two plane projections. Texture coordinates are passed through untouched, so
        /// their length may no longer match the grown point list; CalculateBoxMapping replaces them
        /// afterwards.
        /// </summary>
        private static TriangleMesh SeparateLogicallyTrianglesForBoxMapping(TriangleMesh geometry)
        {
            // Copies of indices, points and normals are edited and appended to. The input mesh's
            // arrays are only read.
            List<int> updatedIndexes = new List<int>();
            updatedIndexes.AddRange(geometry.Indices);

            List<Float3> updatedCoordinates = new List<Float3>();
            updatedCoordinates.AddRange(geometry.Points);

            List<Float3> updatedNormals = new List<Float3>();
            updatedNormals.AddRange(geometry.Normals);

            // Maps an original vertex index to the plane number (1 to 6) of the first triangle
            // that used it. Duplicated vertices are never added here.
            Dictionary<int/*Index*/, int/*ProjectionPlaneNumber*/> processedIndexes = new Dictionary<int, int>();

            // Walks whole triangles only. If the index count is not a multiple of three, the
            // leftover indices are skipped.
            for (int cursor = 0; cursor + 3 <= geometry.Indices.Length; cursor += 3)
            {
                int index1 = geometry.Indices[cursor];
                int index2 = geometry.Indices[cursor + 1];
                int index3 = geometry.Indices[cursor + 2];

                Float3 coord1 = geometry.Points[index1];
                Float3 coord2 = geometry.Points[index2];
                Float3 coord3 = geometry.Points[index3];

                Float3 normal1 = geometry.Normals[index1];
                Float3 normal2 = geometry.Normals[index2];
                Float3 normal3 = geometry.Normals[index3];

                // Only the direction of this vector matters. All six values below are scaled by
                // the same length, so the smallest one picks the same axis either way.
                Float3 planeNormal = CalculateNormalOfTriangle(coord1, coord2, coord3);

                // Each value is the dot product with one signed axis. For a normal (0, 1, 0) the
                // six values are 0, 0, 1, -1, 0, 0 for +X, -X, +Y, -Y, +Z, -Z.
                float cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfXPlane = planeNormal.Dot(Float3.UnitX);
                float cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfXPlane = 
                    -planeNormal.Dot(Float3.UnitX);
                float cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfZPlane = 
                    -planeNormal.Dot(Float3.UnitZ);
                float cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfZPlane = planeNormal.Dot(Float3.UnitZ);
                float cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfYPlane = 
                    -planeNormal.Dot(Float3.UnitY);
                float cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfYPlane = planeNormal.Dot(Float3.UnitY);

                // Sorted only so that element 0 is the minimum. The branch taken is the axis the
                // normal points most away from, so a triangle facing +Y (minimum -1 on the -Y
                // entry) gets plane 2.
                List<float> cosinesInAscendingOrder = new List<float> 
                { cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfXPlane, 
                    cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfXPlane, 
                    cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfYPlane, 
                    cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfYPlane, 
                    cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfZPlane,
                    cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfZPlane 
                };

                // When two axes share the minimum, for example a normal exactly between -X and -Z,
                // the order of the if-chain below decides. The Y entries are tested first, then X,
                // then Z.
                cosinesInAscendingOrder.Sort();

                if (cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfYPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    // Plane 1 is reached when the +Y entry is smallest, meaning the normal points
                    // mostly toward -Y. The numbers are only compared for equality in
                    // ReorganizeCoordinateAndIndex.
                    ReorganizeCoordinatesAndIndexes(
                        cursor, 
                        processedIndexes, 
                        updatedCoordinates, 
                        updatedIndexes, 
                        updatedNormals,
                        index1,
                        index2,
                        index3,
                        coord1,
                        coord2,
                        coord3,
                        normal1,
                        normal2,
                        normal3,
                        1
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfYPlane.Equals(
                    cosinesInAscendingOrder[0]))
                {
                    // Plane 2 covers triangles whose normal points mostly toward +Y.
                    ReorganizeCoordinatesAndIndexes(
                        cursor, 
                        processedIndexes, 
                        updatedCoordinates, 
                        updatedIndexes, 
                        updatedNormals,
                        index1,
                        index2,
                        index3,
                        coord1,
                        coord2,
                        coord3,
                        normal1,
                        normal2,
                        normal3,
                        2
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfXPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    // Plane 3 covers normals pointing mostly toward -X.
                    ReorganizeCoordinatesAndIndexes(
                        cursor, 
                        processedIndexes, 
                        updatedCoordinates, 
                        updatedIndexes, 
                        updatedNormals,
                        index1,
                        index2,
                        index3,
                        coord1,
                        coord2,
                        coord3,
                        normal1,
                        normal2,
                        normal3,
                        3
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfXPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    // Plane 4 covers normals pointing mostly toward +X.
                    ReorganizeCoordinatesAndIndexes(
                        cursor, 
                        processedIndexes, 
                        updatedCoordinates, 
                        updatedIndexes, 
                        updatedNormals,
                        index1,
                        index2,
                        index3,
                        coord1,
                        coord2,
                        coord3,
                        normal1,
                        normal2,
                        normal3,
                        4
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfZPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    // Plane 5 covers normals pointing mostly toward -Z.
                    ReorganizeCoordinatesAndIndexes(
                        cursor, 
                        processedIndexes, 
                        updatedCoordinates, 
                        updatedIndexes, 
                        updatedNormals,
                        index1,
                        index2,
                        index3,
                        coord1,
                        coord2,
                        coord3,
                        normal1,
                        normal2,
                        normal3,
                        5
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfZPlane.Equals(
                    cosinesInAscendingOrder[0]))
                {
                    // Plane 6 covers normals pointing mostly toward +Z.
                    ReorganizeCoordinatesAndIndexes(
                        cursor, 
                        processedIndexes, 
                        updatedCoordinates, 
                        updatedIndexes, 
                        updatedNormals,
                        index1,
                        index2,
                        index3,
                        coord1,
                        coord2,
                        coord3,
                        normal1,
                        normal2,
                        normal3,
                        6
                        );
                }
            }
            // Points and normals grow by one entry per split vertex, and the indices keep their
            // length with some slots redirected to the new copies.
            return new TriangleMesh(
                updatedCoordinates.ToArray(), 
                updatedNormals.ToArray(),
                geometry.TextureCoordinates,
                updatedIndexes.ToArray()
                );
        }

        /// <summary>
        /// Undoes RotateCoordinates when given the negated angles. It applies Z, then Y, then X,
        /// the reverse of the forward order, so each point returns to its original place. Normals,
        /// UVs and indices are passed through unchanged.
        /// </summary>
        private static TriangleMesh RotateCoordinatesInBackwardsOrder(
            TriangleMesh geometry, 
            float rotationAngleX, 
            float rotationAngleY, 
            float rotationAngleZ
            )
        {
            // A new array is filled, so the incoming mesh's Points are only read.
            Float3[] updatedCoordinates = new Float3[geometry.Points.Length];
            // Z goes first here because the forward rotation applied it last.
            Float4x4 rotation = Float4x4.RotationZ(rotationAngleZ);
            for (int i = 0; i < geometry.Points.Length; i++)
            {
                updatedCoordinates[i] = geometry.Points[i].TransformCoordinate(rotation);
            }
            rotation = Float4x4.RotationY(rotationAngleY);
            for (int i = 0; i < geometry.Points.Length; i++)
            {
                updatedCoordinates[i] = updatedCoordinates[i].TransformCoordinate(rotation);
            }
            rotation = Float4x4.RotationX(rotationAngleX);
            for (int i = 0; i < geometry.Points.Length; i++)
            {
                updatedCoordinates[i] = updatedCoordinates[i].TransformCoordinate(rotation);
            }
            // Only positions change. The UVs computed in the rotated frame stay attached to their
            // vertices.
            return new TriangleMesh(
                updatedCoordinates, 
                geometry.Normals, 
                geometry.TextureCoordinates,
                geometry.Indices
                );
        }
        /// <summary>
        /// Rotates every point about X, then Y, then Z, with each angle in whatever unit Float4x4's
        /// rotation factories expect. Normals are passed through unchanged. Later stages derive
        /// face normals from the rotated positions instead.
        /// </summary>
        private static TriangleMesh RotateCoordinates(
            TriangleMesh geometry,
            float rotationAngleX, 
            float rotationAngleY, 
            float rotationAngleZ
            )
        {
            Float3[] updatedCoordinates = new Float3[geometry.Points.Length];
            // X is applied first; RotateCoordinatesInBackwardsOrder relies on this order to invert
            // the rotation.
            Float4x4 rotation = Float4x4.RotationX(rotationAngleX);
            for (int i = 0; i < geometry.Points.Length; i++)
            {
                updatedCoordinates[i] = geometry.Points[i].TransformCoordinate(rotation);
            }
            rotation = Float4x4.RotationY(rotationAngleY);
            for (int i = 0; i < geometry.Points.Length; i++)
            {
                updatedCoordinates[i] = updatedCoordinates[i].TransformCoordinate(rotation);
            }
            rotation = Float4x4.RotationZ(rotationAngleZ);
            for (int i = 0; i < geometry.Points.Length; i++)
            {
                updatedCoordinates[i] = updatedCoordinates[i].TransformCoordinate(rotation);
            }
            // Shares the Normals, TextureCoordinates and Indices instances with the input mesh.
            return new TriangleMesh(
                updatedCoordinates, 
                geometry.Normals, 
                geometry.TextureCoordinates,
                geometry.Indices
                );
        }

        /// <summary>
        /// Applies the per-vertex split to the three corners of one triangle. Corner k is handled
        /// at index slot cursor + k, so a redirected index lands in the right slot of the index
        /// list.
        /// </summary>
        private static void ReorganizeCoordinatesAndIndexes(
            int currentCursorPosition, 
            Dictionary<int, int> processedIndexes, 
            List<Float3> updatedCoordinates, 
            List<int> updatedIndexes, 
            List<Float3> updatedNormals,
            int index1, 
            int index2, 
            int index3, 
            Float3 coord1, 
            Float3 coord2, 
            Float3 coord3, 
            Float3 normal1,
            Float3 normal2, 
            Float3 normal3, 
            int projectionPlaneNumber
            )
        {
            // Corners are handled in order. If corner 1 is a vertex not yet recorded, it claims
            // that vertex for this plane before corners 2 and 3 are checked.
            ReorganizeCoordinateAndIndex(
                    currentCursorPosition, 
                    processedIndexes, 
                    updatedCoordinates, 
                    updatedIndexes, 
                    updatedNormals,
                    index1, 
                    coord1, 
                    normal1,
                    projectionPlaneNumber
                    );
            ReorganizeCoordinateAndIndex(
                    currentCursorPosition + 1, 
                    processedIndexes, 
                    updatedCoordinates, 
                    updatedIndexes, 
                    updatedNormals,
                    index2, 
                    coord2, 
                    normal2,
                    projectionPlaneNumber
                    );
            ReorganizeCoordinateAndIndex(
                    currentCursorPosition + 2, 
                    processedIndexes, 
                    updatedCoordinates, 
                    updatedIndexes, 
                    updatedNormals,
                    index3, 
                    coord3, 
                    normal3,
                    projectionPlaneNumber
                    );
        }

        /// <summary>
        /// Decides whether one triangle corner can keep its vertex. The first triangle to use a
        /// vertex records its plane. A later triangle on the same plane shares the vertex. A later
        /// triangle on a different plane gets a freshly appended copy of the point and normal, and
        /// its index slot points at the copy.
        /// </summary>
        private static void ReorganizeCoordinateAndIndex(
            int currentCursorPosition, 
            Dictionary<int, int> processedIndexes, 
            List<Float3> updatedCoordinates, 
            List<int> updatedIndexes, 
            List<Float3> updatedNormals,
            int index, 
            Float3 coordinate, 
            Float3 normal,
            int projectionPlane
            )
        {
            // The copies are not recorded in the dictionary. So if two more triangles on another
            // plane both use the same original vertex, each one appends its own copy.
            if (processedIndexes.Keys.Contains(index))
            {
                int projectionType = processedIndexes[index];
                // Equal plane numbers mean the projection formula is the same, so sharing the
                // vertex gives the same UV for both triangles.
                if (projectionType != projectionPlane)
                {
                    updatedCoordinates.Add(coordinate);
                    updatedNormals.Add(normal);
                    // The copy's position is Count - 1 after the append. For example, a mesh with
                    // 8 points gets 8 as the index of its first copy.
                    updatedIndexes[currentCursorPosition] = updatedCoordinates.Count - 1;
                }
            }
            else
            {
                // The first use of a vertex keeps the original index in place and only records its
                // plane.
                processedIndexes.Add(index, projectionPlane);
            }
        }

        /// <summary>
        /// Uses one cube size for all three map dimensions and applies no translation; otherwise it
        /// behaves like the full overload.
        /// </summary>
        public static TriangleMesh ApplyBoxMapping(
            TriangleMesh geometry,
            float cubeMapSize,
            float rotationAngleX,
            float rotationAngleY,
            float rotationAngleZ)
        {
            return ApplyBoxMapping(
                geometry, 
                cubeMapSize, 
                cubeMapSize, 
                cubeMapSize, 
                rotationAngleX, 
                rotationAngleY, 
                rotationAngleZ, 
                0, 
                0, 
                0
                );
        }

        /// <summary>
        /// Box mapping with no rotation and no translation, using cubeMapSize as the divisor on
        /// every axis.
        /// </summary>
        public static TriangleMesh ApplyBoxMapping(TriangleMesh geometry, float cubeMapSize)
        {
            return ApplyBoxMapping(
                geometry, 
                cubeMapSize, 
                cubeMapSize, 
                cubeMapSize, 
                0, 
                0, 
                0, 
                0, 
                0, 
                0
                );
        }

        /// <summary>
        /// Default cube size of 100, with no rotation and no translation. A point 50 units past the
        /// bounding-box minimum on a mapped axis gets a coordinate of 0.5.
        /// </summary>
        public static TriangleMesh ApplyBoxMapping(TriangleMesh geometry)
        {
            return ApplyBoxMapping(geometry, 100, 100, 100, 0, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Full pipeline. It returns null for a mesh with no points, and otherwise a new mesh that
        /// may hold more vertices than the input because of splitting. mapLenght divides Y-derived
        /// coordinates, mapWidght divides X-derived ones and mapHeight divides Z-derived ones. The
        /// transform values shift the bounding box the UVs are measured against.
        /// </summary>
        public static TriangleMesh ApplyBoxMapping(
            TriangleMesh geometry, 
            float mapLenght,
            float mapWidght, 
            float mapHeight, 
            float rotationAngleX, 
            float rotationAngleY,
            float rotationAngleZ, 
            float transformX, 
            float transformY, 
            float transformZ
            )
        {
            // Only the point count is checked. A null geometry throws when Points is read.
            if (!IsInputBoxMappingParametersValid(geometry))
            {
                return null;
            }

            // Rotating first means plane choice, splitting and UVs are all computed in the rotated
            // frame, which turns the projection box relative to the mesh.
            TriangleMesh updatedGeometry = RotateCoordinates(
                geometry, 
                rotationAngleX, 
                rotationAngleY, 
                rotationAngleZ
                );
            // Must run before CalculateBoxMapping, which writes one UV per vertex index. Without
            // the split, a corner shared by faces on different planes would keep only the UV of
            // the last triangle processed.
            updatedGeometry = SeparateLogicallyTrianglesForBoxMapping(updatedGeometry);
            // The bounding box is computed from the rotated points, including any copies appended
            // by the split.
            updatedGeometry = CalculateBoxMapping(
                updatedGeometry, 
                mapLenght, 
                mapWidght, 
                mapHeight,
                transformX, 
                transformY, 
                transformZ
                );
            // The negated angles, applied in reverse axis order, bring the points back to the
            // input orientation while the new UVs stay with their vertices.
            updatedGeometry = RotateCoordinatesInBackwardsOrder(
                updatedGeometry, 
                -rotationAngleX, 
                -rotationAngleY, 
                -rotationAngleZ
                );
            return updatedGeometry;
        }

        /// <summary>
        /// Rejects only meshes with zero points. Index and normal array sizes are not checked.
        /// </summary>
        private static bool IsInputBoxMappingParametersValid(TriangleMesh geometry)
        {
            if (geometry.Points.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computes one UV per point. It uses the same plane selection as
        /// SeparateLogicallyTrianglesForBoxMapping, so after the split every vertex is written only
        /// with its own plane's formula.
        /// </summary>
        private static TriangleMesh CalculateBoxMapping(
            TriangleMesh geometry, 
            float mapLenght,
            float mapWidght,
            float mapHeight, 
            float transformX,
            float transformY, 
            float transformZ
            )
        {
            // Sized to the point count. A point that no triangle references keeps the default UV.
            Float2[] UVs = new Float2[geometry.Points.Length];

            Float3 minimumCoordinates, maximumCoordinates;
            // The translation is added to both bounding-box corners inside
            // CalculateMinimumAndMaximumCoordinates and is not applied to the points themselves.
            Float3 translateVector = new Float3(transformX, transformY, transformZ);
            CalculateMinimumAndMaximumCoordinates(
                geometry.Points,
                translateVector,  
                out minimumCoordinates, 
                out maximumCoordinates
                );
            // Processes whole triangles only, the same way as the splitting pass, so a trailing
            // partial triangle gets no UVs.
            for (int cursor = 0; cursor + 3 <= geometry.Indices.Length; cursor += 3)
            {
                float u1 = 0f, u2 = 0f, u3 = 0f, v1 = 0f, v2 = 0f, v3 = 0f;

                int index1 = geometry.Indices[cursor];
                int index2 = geometry.Indices[cursor + 1];
                int index3 = geometry.Indices[cursor + 2];

                Float3 coord1 = geometry.Points[index1];
                Float3 coord2 = geometry.Points[index2];
                Float3 coord3 = geometry.Points[index3];
                
                // Recomputed from positions here, because the mesh's stored normals were never
                // rotated.
                Float3 surfaceNormal = CalculateNormalOfTriangle(coord1, coord2, coord3);

                float cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfXPlane = 
                    surfaceNormal.Dot(Float3.UnitX);
                float cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfXPlane =
                    -surfaceNormal.Dot(Float3.UnitX);
                float cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfZPlane = 
                    -surfaceNormal.Dot(Float3.UnitZ);
                float cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfZPlane = 
                    surfaceNormal.Dot(Float3.UnitZ);
                float cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfYPlane =
                    -surfaceNormal.Dot(Float3.UnitY);
                float cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfYPlane = 
                    surfaceNormal.Dot(Float3.UnitY);

                // Same six signed-axis values as in the splitting pass. The minimum selects the
                // mapping plane, which is the axis opposite to where the face normal mostly
                // points.
                List<float> cosinesInAscendingOrder = new List<float> 
                { 
                    cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfXPlane, 
                    cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfXPlane,
                    cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfYPlane, 
                    cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfYPlane,
                    cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfZPlane,
                    cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfZPlane 
                };

                // Ties are broken by the if-chain order (Y, then X, then Z), which matches the
                // splitting pass.
                cosinesInAscendingOrder.Sort();

                // The plane vector passed down is the axis whose value is smallest. So a triangle
                // facing mostly -Y uses the UnitY formulas, and one facing +Y uses the -UnitY
                // formulas.
                if (cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfYPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    CalculateTextureCoordinatesForTriangle(
                        Float3.UnitY,
                        maximumCoordinates,
                        minimumCoordinates,
                        coord1,
                        coord2, 
                        coord3,
                        out u1,
                        out v1,
                        out u2,
                        out v2,
                        out u3,
                        out v3,
                        mapLenght,
                        mapWidght,
                        mapHeight
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfYPlane.Equals(
                    cosinesInAscendingOrder[0]))
                {
                    CalculateTextureCoordinatesForTriangle(
                        -Float3.UnitY,
                        maximumCoordinates,
                        minimumCoordinates,
                        coord1,
                        coord2, 
                        coord3,
                        out u1,
                        out v1,
                        out u2,
                        out v2,
                        out u3,
                        out v3,
                        mapLenght,
                        mapWidght,
                        mapHeight
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfXPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    CalculateTextureCoordinatesForTriangle(
                        Float3.UnitX,
                        maximumCoordinates,
                        minimumCoordinates,
                        coord1,
                        coord2, 
                        coord3,
                        out u1,
                        out v1,
                        out u2,
                        out v2,
                        out u3,
                        out v3,
                        mapLenght,
                        mapWidght,
                        mapHeight
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfXPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    CalculateTextureCoordinatesForTriangle(
                        -Float3.UnitX,
                        maximumCoordinates,
                        minimumCoordinates,
                        coord1,
                        coord2, 
                        coord3,
                        out u1,
                        out v1,
                        out u2,
                        out v2,
                        out u3,
                        out v3,
                        mapLenght,
                        mapWidght,
                        mapHeight
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndPositiveNormalOfZPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    CalculateTextureCoordinatesForTriangle(
                        Float3.UnitZ,
                        maximumCoordinates,
                        minimumCoordinates,
                        coord1,
                        coord2, 
                        coord3,
                        out u1,
                        out v1,
                        out u2,
                        out v2,
                        out u3,
                        out v3,
                        mapLenght,
                        mapWidght,
                        mapHeight
                        );
                }
                else if (cosineDistanceBetweenNormalOfTriangleAndNegativeNormalOfZPlane.Equals(cosinesInAscendingOrder[0]))
                {
                    CalculateTextureCoordinatesForTriangle(
                        -Float3.UnitZ,
                        maximumCoordinates,
                        minimumCoordinates,
                        coord1,
                        coord2, 
                        coord3,
                        out u1,
                        out v1,
                        out u2,
                        out v2,
                        out u3,
                        out v3,
                        mapLenght,
                        mapWidght,
                        mapHeight
                        );
                }
                // A vertex used by several triangles is written once per triangle. After the split
                // these writes share a plane and give the same values.
                UVs[index1] = new Float2(u1, v1);
                UVs[index2] = new Float2(u2, v2);
                UVs[index3] = new Float2(u3, v3);
            }
            // The list copy only converts back to an array; the values are those in UVs.
            List<Float2> updatedCoordinates = new List<Float2>();
            updatedCoordinates.AddRange(UVs);
            return new TriangleMesh(
                geometry.Points, 
                geometry.Normals, 
                updatedCoordinates.ToArray(),
                geometry.Indices
                );
        }

        /// <summary>
        /// Projects three corners onto the plane chosen by mappingPlaneVector. The three outputs
        /// are measured from the bounding-box minimum and divided by the map size for that axis.
        /// Some planes mirror an axis by measuring it as max minus the offset from min.
        /// </summary>
        private static void CalculateTextureCoordinatesForTriangle(
            Float3 mappingPlaneVector, 
            Float3 maxCoordinate, 
            Float3 minCoordinate,
            Float3 coord1, 
            Float3 coord2, 
            Float3 coord3, 
            out float u1, 
            out float v1, 
            out float u2,
            out float v2, 
            out float u3, 
            out float v3, 
            float mapLenght, 
            float mapWidght, 
            float mapHeight
            )
        {
            // Out parameters must be assigned on every path. A vector matching none of the six
            // axes leaves all six at zero.
            u1 = 0;
            v1 = 0;
            u2 = 0;
            v2 = 0;
            u3 = 0;
            v3 = 0;

            // The exact equality holds because callers pass exactly Float3.UnitY, -Float3.UnitY
            // and so on, not computed normals.
            if (mappingPlaneVector == Float3.UnitY)
            {
                // The UnitY plane uses X mirrored for u and Z mirrored for v. With min (0,0,0),
                // max (100,10,100) and size 100, the point x=25, z=40 gives u = (100-25)/100 =
                // 0.75 and v = (100-40)/100 = 0.6.
                u1 = (maxCoordinate.X - (coord1.X - minCoordinate.X)) / mapWidght;
                v1 = (maxCoordinate.Z - (coord1.Z - minCoordinate.Z)) / mapHeight;
                u2 = (maxCoordinate.X - (coord2.X - minCoordinate.X)) / mapWidght;
                v2 = (maxCoordinate.Z - (coord2.Z - minCoordinate.Z)) / mapHeight;
                u3 = (maxCoordinate.X - (coord3.X - minCoordinate.X)) / mapWidght;
                v3 = (maxCoordinate.Z - (coord3.Z - minCoordinate.Z)) / mapHeight;
            }
            else if (mappingPlaneVector == -Float3.UnitY)
            {
                // The -UnitY plane uses X directly for u and the same mirrored Z for v. With the
                // box above, x=25 gives u = 0.25.
                u1 = (coord1.X - minCoordinate.X) / mapWidght;
                v1 = (maxCoordinate.Z - (coord1.Z - minCoordinate.Z)) / mapHeight;
                u2 = (coord2.X - minCoordinate.X) / mapWidght; 
                v2 = (maxCoordinate.Z - (coord2.Z - minCoordinate.Z)) / mapHeight;
                u3 = (coord3.X - minCoordinate.X) / mapWidght;
                v3 = (maxCoordinate.Z - (coord3.Z - minCoordinate.Z)) / mapHeight;
            }
            else if(mappingPlaneVector == Float3.UnitX)
            {
                // The UnitX plane maps Y directly to u, divided by mapLenght, with the mirrored Z
                // form for v.
                u1 = (coord1.Y - minCoordinate.Y) / mapLenght;
                v1 = (maxCoordinate.Z - (coord1.Z - minCoordinate.Z)) / mapHeight;
                u2 = (coord2.Y - minCoordinate.Y) / mapLenght;
                v2 = (maxCoordinate.Z - (coord2.Z - minCoordinate.Z)) / mapHeight;
                u3 = (coord3.Y - minCoordinate.Y) / mapLenght;
                v3 = (maxCoordinate.Z - (coord3.Z - minCoordinate.Z)) / mapHeight;
            }
            else if (mappingPlaneVector == -Float3.UnitX)
            {
                // The -UnitX plane mirrors Y for u: u = (maxY - (y - minY)) / mapLenght, with the
                // same Z form for v.
                u1 = (maxCoordinate.Y - (coord1.Y - minCoordinate.Y)) / mapLenght;
                v1 = (maxCoordinate.Z - (coord1.Z - minCoordinate.Z)) / mapHeight;
                u2 = (maxCoordinate.Y - (coord2.Y - minCoordinate.Y)) / mapLenght;
                v2 = (maxCoordinate.Z - (coord2.Z - minCoordinate.Z)) / mapHeight;
                u3 = (maxCoordinate.Y - (coord3.Y - minCoordinate.Y)) / mapLenght;
                v3 = (maxCoordinate.Z - (coord3.Z - minCoordinate.Z)) / mapHeight;
            }
            else if (mappingPlaneVector == Float3.UnitZ)
            {
                // The UnitZ plane maps X directly to u and mirrored Y to v, dividing by mapLenght.
                u1 = (coord1.X - minCoordinate.X) / mapWidght;
                v1 = (maxCoordinate.Y - (coord1.Y - minCoordinate.Y)) / mapLenght;
                u2 = (coord2.X - minCoordinate.X) / mapWidght;
                v2 = (maxCoordinate.Y - (coord2.Y - minCoordinate.Y)) / mapLenght;
                u3 = (coord3.X - minCoordinate.X) / mapWidght;
                v3 = (maxCoordinate.Y - (coord3.Y - minCoordinate.Y)) / mapLenght;
            }
            else if (mappingPlaneVector == -Float3.UnitZ)
            {
                // The -UnitZ plane is the only one where both u and v use direct offsets from the
                // minimum, with no mirroring.
                u1 = (coord1.X - minCoordinate.X) / mapWidght;
                v1 = (coord1.Y - minCoordinate.Y) / mapLenght;
                u2 = (coord2.X - minCoordinate.X) / mapWidght;
                v2 = (coord2.Y - minCoordinate.Y) / mapLenght;
                u3 = (coord3.X - minCoordinate.X) / mapWidght;
                v3 = (coord3.Y - minCoordinate.Y) / mapLenght;
            }
        }

        /// <summary>
        /// Cross product of the two edges leaving coord1, each normalized first. The winding order
        /// of the three corners decides which way the result points.
        /// </summary>
        private static Float3 CalculateNormalOfTriangle(Float3 coord1, Float3 coord2, Float3 coord3)
        {
            Float3 firstVector = coord2 - coord1;
            firstVector = firstVector.Normalize();
            Float3 normalizdFirstVector = firstVector;
            Float3 secondVector = coord3 - coord1;
            secondVector = secondVector.Normalize();
            Float3 normalizdSecondVector = secondVector;
            // Not normalized. Its length is the sine of the angle at coord1, for example 1 for a
            // right angle there, and callers only compare its dot products with one another.
            Float3 normalOfSurface = normalizdFirstVector.Cross(normalizdSecondVector);
            return normalOfSurface;
        }

        /// <summary>
        /// Finds the axis-aligned bounds of the points, then shifts both corners by
        /// translateVector.
        /// </summary>
        private static void CalculateMinimumAndMaximumCoordinates(
            Float3[] coords,
            Float3 translateVector,
            out Float3 minimumCoordinates, 
            out Float3 maximumCoordinates
            )
        {
            // The bounds start at zero rather than at the first point, so they always include the
            // origin. For example, points with X from 10 to 20 give minX = 0 and maxX = 20.
            float minX = 0, minY = 0, minZ = 0, maxX = 0, maxY = 0, maxZ = 0;
            for (int i = 0; i < coords.Length; i++)
            {
                Float3 coord = coords[i];
                if (minX > coord.X)
                {
                    minX = coord.X;
                }
                if (minY > coord.Y)
                {
                    minY = coord.Y;
                }
                if (minZ > coord.Z)
                {
                    minZ = coord.Z;
                }
                if (maxX < coord.X)
                {
                    maxX = coord.X;
                }
                if (maxY < coord.Y)
                {
                    maxY = coord.Y;
                }
                if (maxZ < coord.Z)
                {
                    maxZ = coord.Z;
                }
            }
            Float3 minimumCoords = new Float3(minX, minY, minZ);
            Float3 maximumCoords = new Float3(maxX, maxY, maxZ);
            /*Because this function is pure calculation of minimum and maximum coordinates,then translate vector 
                * should be concatinated here.*/
            minimumCoordinates = minimumCoords + translateVector;
            // Both corners move by the same vector, so the box size is unchanged. Only the
            // reference point for the UV offsets moves.
            maximumCoordinates = maximumCoords + translateVector;
        }
        #endregion
    }
}
