/*
 * Builds the scene objects for the faces of a construction, with geometry arriving through
 * callbacks. BuildConstruction lazily yields one cancellation token per face.
 * BuildConstructionFace first creates a parent scene object for the face and reports it. It then
 * asks Face3dBuilder for the region geometry and attaches each result under that parent as it
 * arrives. With the first region result it also adds a mesh of the face's overlap area. The
 * returned token sets a local flag that drops later results, then cancels the region build.
 */
using System;
using System.Collections.Generic;
using Alpha;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;
using GalmeRel._2d.Priteza.Geom2D;
using GalmeRel.Measurements;

namespace Priteza.WP.Presentation {
    public class Construction3DBuilder {
        /// <summary>
        /// This is an iterator, so no face is built until the caller enumerates it, and each step
        /// of the enumeration builds exactly one face.
        /// </summary>
        public static IEnumerable<FaceBuildingCancellationToken> BuildConstruction(Construction construction, SceneObject parent, Material defaultConstructionMaterial, MaterialLoaderHelper materialLoaderhelper, Action<SceneObject> onLoad) {
            foreach (var face in construction.AllFaces) {
                var onLoad1 = onLoad;
                yield return BuildConstructionFace(face,
                                                   parent,
                                                   defaultConstructionMaterial,
                                                   materialLoaderhelper,
                                                   (onLoad1.Invoke));
            }
        }

        public static FaceBuildingCancellationToken BuildConstructionFace(ConstructionFace face,
                                                                          SceneObject parent,
                                                                          Material defaultConstructionMaterial,
                                                                          MaterialLoaderHelper materialLoaderhelper,
                                                                          Action<SceneObject> onEndLoad) {
            // Both flags are captured by the result callback below, so they are the state shared
            // by every result reported for this one face.
            var isCancelled = false;
            var overlapMeshAdded = false;
            // The face's parent object gets an empty mesh, a fresh Material and no collision or
            // carrier component; every region result of the face is attached beneath it.
            var faceParent = Scene3DBuilder.TransformToSceneObjectHierarchy(
                new MaterialObject(new TriangleMesh(), new Material()),
                face,
                null,
                new GeometryTransform(),
                null
                );
            faceParent.Parent = parent;
            // The parent is reported before any region geometry, so callers see it before its
            // children.
            onEndLoad(faceParent);

            var token = MakeFaceGeometry(face,
                                         defaultConstructionMaterial,
                                         materialLoaderhelper,
                                         (result, geometry) => {
                                             // Results can arrive after cancellation because
                                             // material loads complete later; once cancelled, they
                                             // are ignored and nothing is attached.
                                             if (isCancelled) {
                                                 return;
                                             }
                                             // Each region object gets its result's hull for
                                             // collision and carries the face, so a hit on it can
                                             // be traced back to the face.
                                             var faceSceneObject = Scene3DBuilder.TransformToSceneObjectHierarchy(
                                                 geometry, result.Region, new HullCollisionComponent(result.Hull),
                                                 new GeometryTransform(), new ItemCarrierComponent(face));
                                             faceSceneObject.Parent = faceParent;
                                             onEndLoad(faceSceneObject);

                                             // This extra mesh covers the face's overlap area with
                                             // the construction's default material and is added
                                             // only for the first region result of the face.
                                             if (overlapMeshAdded) {
                                                 return;
                                             }
                                             overlapMeshAdded = true;
                                             var surface = face.OverlapArea;
                                             var indices = Triangulation.Triangulate(surface.ShapeToRings(5));
                                             var halfTms = Scene3DBuilder.ToMesh(indices,
                                                 face.CoordinateSpace);

                                             // The material comes from the construction's type
                                             // through MaterialManager, not from the
                                             // defaultConstructionMaterial argument.
                                             var halfMesh = new MaterialObject(halfTms,
                                                 MaterialManager.GetDefaultMaterialForConstruction(face.Parent));
                                             // The face goes in the second carrier only, since a
                                             // face's root is looked up by its first carrier.
                                             var halfMaterialObject = Scene3DBuilder.TransformToSceneObjectHierarchy(
                                                 halfMesh, parent,
                                                 new HullCollisionComponent(result.Hull),
                                                 new GeometryTransform(),
                                                 new ItemCarrierComponent(face));

                                             halfMaterialObject.Parent = faceParent;
                                             onEndLoad(halfMaterialObject);

                                         });

            // The flag stops this method's callback, and token.Cancel stops the material callbacks
            // inside Face3dBuilder; both are needed to silence every late result.
            return new FaceBuildingCancellationToken(() => {
                isCancelled = true;
                token.Cancel();
            });
        }

        /// <summary>
        /// Packs the arguments into a FaceBuildInfo whose coordinate space is taken from the face
        /// itself.
        /// </summary>
        private static FaceBuildingCancellationToken MakeFaceGeometry(
            ConstructionFace constructionFace,
            Material defaultMaterial,
            MaterialLoaderHelper materialLoaderHelper,
            Action<Face3dBuilder.FaceBuildResult, IGeometry> onLoad) {
            return Face3dBuilder.BuildFaceGeometry(new Face3dBuilder.FaceBuildInfo {
                DefaultMaterial = defaultMaterial,
                Space = constructionFace.CoordinateSpace,
                Face = constructionFace,
                OnLoad = onLoad,
                MaterialLoader = materialLoaderHelper,
            });
        }
    }

    /// <summary>
    /// Wraps one action; each call to Cancel runs that action again.
    /// </summary>
    public class FaceBuildingCancellationToken {
        public readonly Action Cancel;

        public FaceBuildingCancellationToken(Action cancelAction) {
            Cancel = cancelAction;
        }
    }
}
