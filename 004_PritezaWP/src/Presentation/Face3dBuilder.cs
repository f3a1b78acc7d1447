/*
 * Turns the regions of a construction face into triangle meshes with materials and reports each
 * through FaceBuildInfo.OnLoad. Build visits the background region and then each entry of
 * Face.Regions. The visitor handles each region kind in its own way. Empty regions get a mesh with
 * the default material at once. Textured regions get UVs derived from texture size, offset and
 * angle. Tiled regions get a grout mesh plus one merged mesh per tile variant. Textured and tiled
 * meshes wait for the material loader, and its callbacks check a cancel flag set through the
 * returned token. Every result carries a collision hull made from the region's final area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using GalmeRel;
using GalmeRel._2d.Priteza.Geom2D;
using GalmeRel.Measurements;

namespace Priteza.WP.Presentation {
    public class Face3dBuilder {
        /// <summary>
        /// The regions are visited during this call; material callbacks may run after it returns.
        /// </summary>
        public static FaceBuildingCancellationToken BuildFaceGeometry(FaceBuildInfo info) {
            return Implementation.Build(info);
        }

        /// <summary>
        /// Space is used to lift 2D triangulations into 3D and to offset meshes along its normal.
        /// </summary>
        public class FaceBuildInfo {
            public Material DefaultMaterial;
            public ConstructionFace Face;
            public MaterialLoaderHelper MaterialLoader;

            public Action<FaceBuildResult,
                IGeometry> OnLoad;

            public CoordinateSpace2d Space;
        }

        public class FaceBuildResult {
            public TriangleMesh Hull;
            public SurfaceRegion Region;

            public FaceBuildResult(SurfaceRegion region, TriangleMesh hull) {
                Region = region;
                Hull = hull;
            }
        }

        /// <summary>
        /// One instance is created per Build call, so its cancel flag is shared by all callbacks
        /// made for that face.
        /// </summary>
        private class Implementation : ISurfaceRegionVisitor {
            private readonly FaceBuildInfo _info;
            private bool _faceBuildCancelled;

            public Implementation(FaceBuildInfo info) {
                _info = info;
            }

            /// <summary>
            /// UVs are computed per vertex: project the vertex to 2D, then rotate it about the
            /// original area's bounds centre by TexturingAngle. The coordinates are then measured
            /// from origin, which is the texture offset minus half the texture size. Example: size
            /// 100x100, origin (0,0), rotated point (25,50) and zero starting offset give u = 1 -
            /// (0-25)/100 = 1.25 and v = (0-50)/100 = -0.5.
            /// </summary>
            public void Visit(TexturedSurfaceRegion region) {
                var size = region.WorldTextureSize.ToNativeUnits();
                var rings = region.FinalArea.Clone().ShapeToRings(1);
                var indices = Triangulation.Triangulate(rings);
                var mesh = indices.ToMesh3d(_info.Space);
                var origin = region.Transform.Offset.ToWebPlannerVector() - size / 2;

                var uvPoints = new List<Float2>();

                foreach (var meshPoint in mesh.Points) {
                    var projectedMeshPoint = _info.Face.CoordinateSpace.Project(meshPoint);
                    var projectedMeshPointRotatedAroundCenter = projectedMeshPoint.RotateAround(
                        region.OriginalArea.GetBounds().Center.ToWebPlannerPoint(),
                        region.TexturingAngle);

                    uvPoints.Add(new Float2(
                        1f - (origin.X - projectedMeshPointRotatedAroundCenter.X + region.StartingPointOffset.X.ToNativeUnits()) / size.X,
                        (origin.Y - projectedMeshPointRotatedAroundCenter.Y + region.StartingPointOffset.Y.ToNativeUnits()) / size.Y
                        ));
                }

                var foregroundMesh = new TriangleMesh(mesh.Points, mesh.Normals, uvPoints.ToArray(),
                                                      mesh.Indices);

                // A result with an empty mesh and empty material is reported right away, before
                // the material loads, so the region already has its hull; the textured mesh
                // follows in a second result.
                _info.OnLoad(new FaceBuildResult(region, GenerateHullCollision(region.FinalArea)),
                             new MaterialObject(TriangleMesh.Empty, Material.Empty));

                // The hull is rebuilt inside the callback; results after cancellation are
                // discarded.
                Action<Material> callback = material => {
                    if (_faceBuildCancelled) {
                        return;
                    }

                    var geometryOfObject = new MaterialObject(foregroundMesh, material);
                    _info.OnLoad(new FaceBuildResult(region, GenerateHullCollision(region.FinalArea)),
                                 geometryOfObject);
                };

                _info.MaterialLoader.LoadMaterial(region.MaterialInfo.Metadata.BrandID,
                                                  region.MaterialInfo.Id, callback);
            }

            /// <summary>
            /// Empty regions need no loading, so their geometry is reported synchronously with the
            /// default material.
            /// </summary>
            public void Visit(EmptyRegion region) {
                if (_faceBuildCancelled) {
                    return;
                }

                _info.OnLoad(
                    new FaceBuildResult(region, GenerateHullCollision(region.FinalArea)),
                    MakeAreaGeometry(region.FinalArea, _info.Space,
                                     _info.DefaultMaterial, _info.Face.IsReverseIn3D)
                    );
            }

            /// <summary>
            /// Grout covering the whole final area is reported first. Each tile model then has its
            /// placed tiles grouped by TileVariantIndex, one merged mesh per variant, and every
            /// variant loads its own material.
            /// </summary>
            public void Visit(TiledSurfaceRegion region) {
                var baseShape = region.FinalArea.Clone();

                _info.OnLoad(new FaceBuildResult(region, GenerateHullCollision(region.FinalArea)),
                             CreateTilingRegionGrout(baseShape, region.Grout.Color));

                foreach (var tile in region.TilingSchema.Tiles) {
                    var tilesOfSpecificModel = region.TilingSchema.CalculateTiles(tile,
                                                                                  region.FinalArea,
                                                                                  (float)region.Transform.Angle,
                                                                                  region.StartingPointOffset,
                                                                                  Distance2.FromMM((float)region.Transform.OffsetX,
                                                                                                   (float)region.Transform.OffsetY), true);

                    // The bucket count comes from the tile metadata; a TileVariantIndex outside
                    // that count would throw on the lookup below.
                    var tileBuildResults = new TileBuildResult[tile.Metadata.TileVariantsCount];
                    for (var i = 0; i < tileBuildResults.Length; i++) {
                        tileBuildResults[i] = new TileBuildResult();
                    }

                    foreach (var tileOfSpecificDimension in tilesOfSpecificModel) {
                        var tileRegion = tileBuildResults[tileOfSpecificDimension.TileVariantIndex];

                        var rings = tileOfSpecificDimension.Tile.ShapeToRings(1);
                        var indices = Triangulation.Triangulate(rings);
                        var tms = indices.ToMesh3d(_info.Space);

                        var pointsCount = tileRegion.MeshPoints.Count;
                        // Tile vertices are pushed 3 times the space normal off the plane, in
                        // front of the grout at 0 and behind the hull at 6.
                        tileRegion.MeshPoints.AddRange(tms.Points.Select(t =>
                                                                              t + _info.Space.Normal.Scale(3)));
                        tileRegion.MeshNormals.AddRange(tms.Normals);
                        // Tile UVs are rotated about (0.5, 0.5), the centre of the unit UV square,
                        // by the tile's own rotation.
                        tileRegion.MeshUVs.AddRange(tileOfSpecificDimension.UVs.Select(t =>
                                                                                       t.RotateAround(
                                                                                           new Float2(0.5f,
                                                                                                      0.5f),
                                                                                           tileOfSpecificDimension
                                                                                               .TileRotation
                                                                                           )));
                        // The new indices start at 0 for this tile's points, so they are shifted
                        // by the bucket's earlier point count. Example: a bucket with 4 points
                        // receiving triangle (0,1,2) stores (4,5,6).
                        var indicesCount = tileRegion.MeshIndices.Count;
                        tileRegion.MeshIndices.AddRange(tms.Indices);

                        for (var i = indicesCount; i < tileRegion.MeshIndices.Count; i++) {
                            tileRegion.MeshIndices[i] += pointsCount;
                        }
                    }

                    // A mesh is built and a material requested for every variant, including
                    // variants no placed tile used.
                    for (var i = 0; i < tileBuildResults.Length; i++) {
                        var tileRegion = tileBuildResults[i];

                        var indices = new TriangleMesh(tileRegion.MeshPoints.ToArray(),
                                                         tileRegion.MeshNormals.ToArray(),
                                                         tileRegion.MeshUVs.ToArray(),
                                                         tileRegion.MeshIndices.ToArray());

                        // The mesh variable is declared inside the loop, so each callback pairs
                        // its own variant mesh with the material loaded for index i.
                        Action<Material> callback = material => {
                            if (_faceBuildCancelled) {
                                return;
                            }

                            var materialObject = new MaterialObject(indices, material);
                            _info.OnLoad(new FaceBuildResult(region, GenerateHullCollision(region.FinalArea)), materialObject);
                        };

                        _info.MaterialLoader.LoadTileMaterial(tile.Metadata.BrandID, tile.Metadata.ObjectID,
                                                              i, callback);

                    }
                }
            }

            /// <summary>
            /// The grout is the triangulated area with a flat material in the grout colour.
            /// </summary>
            private IGeometry CreateTilingRegionGrout(Area groutArea, Float4 groutColor) {
                var groutRegionRings = groutArea.ShapeToRings(1);
                var indices = Triangulation.Triangulate(groutRegionRings);
                var tms = indices.ToMesh3d(_info.Space);
                var singleMesh = new TriangleMesh(tms.Points, tms.Normals,
                                                  tms.TextureCoordinates, tms.Indices);
                return new MaterialObject(singleMesh, new Material(groutColor));
            }

            /// <summary>
            /// A null area throws, and an area that yields no rings gives an empty mesh with the
            /// material. Reversed faces get the inverted mesh.
            /// </summary>
            private static IGeometry MakeAreaGeometry(Area area, CoordinateSpace2d coordinateSpace,
                                                      Material material, bool reversed) {
                if (area == null) {
                    throw new ArgumentException("face.Area should not be null");
                }

                var clonedArea = area.Clone();
                var rings = clonedArea.ShapeToRings(1);
                if (rings.Count == 0) {
                    return new MaterialObject(new TriangleMesh(), material);
                }

                var indices = Triangulation.Triangulate(rings);
                var mesh = Scene3DBuilder.ToMeshWithUv(indices, coordinateSpace, 500f);
                if (reversed) {
                    mesh = mesh.Invert();
                }

                return new MaterialObject(mesh, material);
            }

            /// <summary>
            /// Every region kind uses this hull: the final area triangulated and moved 6 times the
            /// space normal off the plane.
            /// </summary>
            private TriangleMesh GenerateHullCollision(Area collisionArea) {
                var rings = collisionArea.ShapeToRings(5);
                var indices = Triangulation.Triangulate(rings);
                var tms = indices.ToMesh3d(_info.Space);
                return new TriangleMesh(
                    tms.Points.SelectArray(t => t + _info.Space.Normal.Scale(6))
                    , tms.Normals, tms.TextureCoordinates, tms.Indices);
            }

            /// <summary>
            /// The background region is always visited before the other regions, so its synchronous
            /// results are reported first.
            /// </summary>
            public static FaceBuildingCancellationToken Build(FaceBuildInfo info) {
                var visitor = new Implementation(info);

                info.Face.BackgroundRegion.Accept(visitor);
                foreach (var region in info.Face.Regions) {
                    region.Accept(visitor);
                }

                // The flag only affects callbacks run after cancellation, because every visit has
                // already run by the time this returns.
                return new FaceBuildingCancellationToken(() => { visitor._faceBuildCancelled = true; });
            }

            /// <summary>
            /// Accumulates the merged points, normals, UVs and rebased indices for one tile
            /// variant.
            /// </summary>
            private class TileBuildResult {
                public readonly List<int> MeshIndices = new List<int>();
                public readonly List<Float3> MeshNormals = new List<Float3>();
                public readonly List<Float3> MeshPoints = new List<Float3>();
                public readonly List<Float2> MeshUVs = new List<Float2>();
            }
        }
    }
}
