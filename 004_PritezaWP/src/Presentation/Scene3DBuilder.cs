/*
 * Builds scene objects for 3D display and picking from planner items: apertures, ceilings, floors,
 * walls and roof bevels. TransformToSceneObjectHierarchy turns an IGeometry tree into nested
 * SceneObjects under a base object that carries the data item, optional collision and extra
 * components. Ceilings and floors get rendered meshes made from extruded outlines plus a
 * triangulated face shifted by the default wall thickness, with shadow receiving turned off. Walls
 * and roof bevels get only collision and item components. ToMesh lifts a 2D triangulation into 3D
 * through a coordinate space.
 */
namespace Priteza.WP.Presentation {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Alpha;
	using Annotations;
	using DataModel.Helpers;
	using Geom2D.Shapes.Tools;
	using Geom2D.Triangulation;
	using Shared.DataModel;
	using Shared.DataModel.Helpers;
	using Shared.Geometry;
	using Shared.Geometry.Triangulation;
	using Views.ThreeD.Scene;
	using Views.ThreeD.Scene.Components;
	using GalmeRel;
	using GalmeRel._2d;
	using GalmeRel.Measurements;
	using GalmeRel.Shapes2;

	public static class Scene3DBuilder {
		/// <summary>
		/// Only the base object is returned; the generated nodes are reached through their Parent
		/// links. The traversal root is the only returned node left without a parent, so it becomes
		/// the base object's child.
		/// </summary>
		public static SceneObject TransformToSceneObjectHierarchy ([NotNull] IGeometry geometry, [CanBeNull] object datamodelItem, [CanBeNull] CollisionComponent collisionComponent, [NotNull] GeometryTransform baseObjectTransform, params IComponent[] additionalComponents) {
			List<SceneObject> list = new List<SceneObject> ();
			SceneObject baseObject = new SceneObject ();
			baseObject.Transform = baseObjectTransform;
			if (datamodelItem != null) {
				// The collision component is attached only when there is an item to carry; with a
				// null item it is dropped, while additionalComponents are always added.
				if (collisionComponent != null) {
					baseObject.AddComponent (collisionComponent);
				}
				baseObject.AddComponent (new ItemCarrierComponent (datamodelItem));
			}
			if (additionalComponents != null) {
				foreach (IComponent c in additionalComponents) {
					baseObject.AddComponent (c);
				}
			}
			list.Add (baseObject);
			foreach (SceneObject sceneObject in TraverseIGeometryHierarchy (geometry)) {
				if (sceneObject.Parent == null) {
					sceneObject.Parent = baseObject;
				}
				list.Add (sceneObject);
			}
			return baseObject;
		}

		/// <summary>
		/// Recursive pre-order walk. A GeometryGroup becomes an empty node whose children's roots
		/// are parented to it, and a MaterialObject becomes a leaf with mesh filter, renderer and
		/// material. A group holding two MaterialObjects yields [group, leaf1, leaf2], with both
		/// leaves parented to the group node. Any other IGeometry type throws
		/// InvalidOperationException.
		/// </summary>
		private static List<SceneObject> TraverseIGeometryHierarchy (IGeometry geometry) {
			List<SceneObject> results = new List<SceneObject> ();
			GeometryGroup geometryGroup = geometry as GeometryGroup;
			if (geometryGroup != null) {
				SceneObject currentSceneObject = new SceneObject ();
				results.Add (currentSceneObject);
				foreach (IGeometry child in geometryGroup.Children) {
					foreach (SceneObject sceneObject in TraverseIGeometryHierarchy (child)) {
						if (sceneObject.Parent == null) {
							sceneObject.Parent = currentSceneObject;
						}
						results.Add (sceneObject);
					}
				}
				return results;
			}
			MaterialObject renderableGeometryObject = geometry as MaterialObject;
			if (renderableGeometryObject != null) {
				SceneObject geometryObject = new SceneObject ();
				geometryObject.AddComponent (new GeometryFilterComponent (renderableGeometryObject.Mesh));
				geometryObject.AddComponent (new GeometryRendererComponent ());
				geometryObject.AddComponent (new MaterialComponent (renderableGeometryObject.Material));
				results.Add (geometryObject);
				return results;
			}
			throw new InvalidOperationException ("What?");
		}

		public static SceneObject MakeAperture (Aperture aperture) {
			// The size and depth changes below are made on a copy, so the caller's aperture is
			// unchanged and is still the item carried at the end.
			Aperture cloned = (Aperture)aperture.Clone ();
			if (cloned.Data.Metadata.OrderNumber == "DIN_DOOR") {
				// For this order number the scale grows by 90 mm in X and 10 mm in Y, and the
				// mounting depth by 5.6 mm.
				cloned.Position.Scale = new Distance3 (cloned.Position.Scale.X + Distance.FromMM (90f), cloned.Position.Scale.Y + Distance.FromMM (10f), cloned.Position.Scale.Z);
				cloned.MountingDepth = cloned.MountingDepth + Distance.FromMM (5.6f);
			}
			IGeometry geometry = new Aperture3dBuilder ().MakeAperture (cloned);
			// The box uses the enlarged copy's position, so picking matches the built geometry.
			OrientedBoundingBox bbox = new OrientedBoundingBox (cloned.Position.Location.ToNativeUnits (), cloned.Position.Scale.ToNativeUnits (), cloned.Position.Rotation);
			SceneObject aperture2 = Scene3DBuilder.TransformToSceneObjectHierarchy (geometry, aperture, new OrientedBoundingBoxCollisionComponent (bbox), new GeometryTransform ());
			return aperture2;
		}

		public static SceneObject MakeCeiling (Room room, Ceiling ceiling) {
			TriangleMesh mesh = new TriangleMesh ();
			RingCollection rings = ceiling.Face.Area.ShapeToRings (5.0);
			for (int i = 0; i < rings.Count; i++) {
				Float2[] pointsPolygon2D = rings[i].Points.ToWebPlannerPointCollection ();
				Float3[] pointsPolygon3d = ceiling.Face.CoordinateSpace.ToGlobalSpace (pointsPolygon2D);
				// Each ring is reversed and extruded along +Z by the wall thickness, converted
				// here with ToMM.
				mesh = mesh.Combine (MeshBuilder.ExtrudePolygon (pointsPolygon3d.ReverseArray (), Float3.UnitZ, Settings.DefaultWallThickness.ToMM ()));
				// Each ring is rebuilt as its own area and triangulated alone, so every ring gets
				// a solid cap.
				Geom2D.Shapes.Area wallArea = AreaBuilder.FromPolygonPoints (pointsPolygon2D).ToArea ();
				IndexedTriangleCollection tessele2d = Triangulation.Triangulate (wallArea.ShapeToRings (5.0));
				// The cap lies in the face's space shifted back by the wall thickness.
				mesh = mesh.Combine (ToMesh (tessele2d, ceiling.Face.CoordinateSpace.Shift (-Settings.DefaultWallThickness)));
			}
			MaterialObject backgroundMaterialObject = new MaterialObject (mesh.Invert (), MaterialManager.GetDefaultMaterialForConstruction (ceiling));
			SceneObject backgroundObject = Scene3DBuilder.TransformToSceneObjectHierarchy (backgroundMaterialObject, ceiling, null, new GeometryTransform ());
			foreach (GeometryRendererComponent geometryRendererComponent in backgroundObject.GetComponentsInChildren<GeometryRendererComponent> ()) {
				geometryRendererComponent.ReceiveShadows = false;
			}
			return backgroundObject;
		}

		public static SceneObject MakeFloor (Room room, Floor floor) {
			Float2[] floorPolygonPoints = Scene3DBuilder.GetFloorPolygonPoints (room);
			// With no walls the outline is empty, and a bare SceneObject with no components is
			// returned.
			if (floorPolygonPoints.Length > 0) {
				TriangleMesh mesh2 = new TriangleMesh ();
				// Every outline segment is extruded downward by the wall thickness, the strips are
				// combined, and the result is inverted.
				mesh2 = PolygonTools.GetSegments (floorPolygonPoints, true).Aggregate (mesh2, (TriangleMesh current, LineSegment floorPolygonSegment) => current.Combine (MeshBuilder.ExtrudeSegmentZDown (floorPolygonSegment, Settings.DefaultWallThickness.ToNativeUnits ()))).Invert ();
				// The top surface comes from the floor's background region, not from the wall
				// outline.
				IndexedTriangleCollection tessele2d = Triangulation.Triangulate (floor.Face.BackgroundRegion.OriginalArea.ShapeToRings (5.0));
				// The top is inverted on its own before joining the already inverted sides.
				mesh2 = mesh2.Combine (ToMesh (tessele2d, floor.Face.CoordinateSpace.Shift (-Settings.DefaultWallThickness)).Invert ());
				MaterialObject materialObject = new MaterialObject (mesh2, MaterialManager.GetDefaultMaterialForConstruction (floor));
				SceneObject floorObject = Scene3DBuilder.TransformToSceneObjectHierarchy (materialObject, floor, null, new GeometryTransform ());
				foreach (GeometryRendererComponent geometryRendererComponent in floorObject.GetComponentsInChildren<GeometryRendererComponent> ()) {
					geometryRendererComponent.ReceiveShadows = false;
				}
				return floorObject;
			}
			return new SceneObject ();
		}

		/// <summary>
		/// Takes the start and end of each wall's external segment in walking order, then drops
		/// points within float.Epsilon of each other. With walls (0,0)-(4,0) and (4,0)-(4,3), the
		/// corner (4,0) is collected twice, and EliminateClose can merge the two copies.
		/// </summary>
		private static Float2[] GetFloorPolygonPoints (Room room) {
			List<Float2> pointCollection = new List<Float2> ();
			Wall[] wallsInOrder = room.EnumerateWallsInDirectOrder ().ToArray ();
			if (wallsInOrder.Length < 1) {
				return new Float2[0];
			}
			foreach (Wall wall in wallsInOrder) {
				LineSegment externalLineSegment = wall.GetExternalSegmentInNativeUnits ();
				pointCollection.Add (externalLineSegment.Start);
				pointCollection.Add (externalLineSegment.End);
			}
			pointCollection = pointCollection.EliminateClose ((Float2 float2) => float2, float.Epsilon).ToList ();
			return pointCollection.ToArray ();
		}

		public static SceneObject MakeWall (Room room, Wall wall) {
			float wallHeight = room.WallHeight.ToNativeUnits ();
			Float2 centerNative = wall.GetCenterInNativeUnits ();
			// Only the first bound roof bevel lowers the wall; others are ignored.
			RoofBevel fitting = wall.GetBoundChildren<RoofBevel>(room).FirstOrDefault<RoofBevel> ();
			if (fitting != null) {
				wallHeight = room.WallHeight.ToNativeUnits () - fitting.DistanceFromWallTop.ToNativeUnits ();
			}
			// With a wall height of 250 and a bevel DistanceFromWallTop of 50, the box is 200 high
			// and centred at z = 100. Length and thickness give its other sizes, and the wall
			// angle rotates it.
			OrientedBoundingBox bbox = new OrientedBoundingBox (new Float3 (centerNative, wallHeight / 2f), new Float3 (wall.Length ().ToNativeUnits (), wall.Thickness.ToNativeUnits (), wallHeight), wall.Angle ());
			SceneObject wallObject = new SceneObject ();
			wallObject.AddComponent (new OrientedBoundingBoxCollisionComponent (bbox));
			wallObject.AddComponent (new ItemCarrierComponent (wall));
			// The wall has no renderer here; this object serves only for collision and item
			// lookup.
			return wallObject;
		}

		public static SceneObject MakeRoofBevel (Room room, RoofBevel roofBevel) {
			// The area is cloned before ringing, and this shape uses a ring tolerance of 1.0
			// instead of the 5.0 used above.
			RingCollection rings = ((Geom2D.Shapes.Shape)roofBevel.FrontFace.Area.Clone ()).ShapeToRings (1.0);
			IndexedTriangleCollection indexedTriangleCollection = Triangulation.Triangulate (rings);
			TriangleMesh triangleMesh = indexedTriangleCollection.ToMesh3d (roofBevel.FrontFace.CoordinateSpace);
			SceneObject bevelObject = new SceneObject ();
			bevelObject.AddComponent (new HullCollisionComponent (triangleMesh));
			bevelObject.AddComponent (new ItemCarrierComponent (roofBevel));
			return bevelObject;
		}

		/// <summary>
		/// Vertices keep the order of triangles2d.Points, so the triangle indices stay valid. Each
		/// coordinate is cast from double to float before mapping. Triangle i fills indices 3i to
		/// 3i+2, so two triangles give six indices.
		/// </summary>
		public static TriangleMesh ToMesh (IndexedTriangleCollection triangles2d, CoordinateSpace2d space) {
			Float3[] vertices = triangles2d.Points.SelectArray (delegate (Geom2D.Point2D t) {
				Float2 float2 = new Float2 ((float)t.X, (float)t.Y);
				return space.ToGlobalSpace (float2);
			});
			int[] indices = new int[triangles2d.Count * 3];
			for (int i = 0; i < triangles2d.Count; i++) {
				IndexedTriangle indexedTriangle = triangles2d[i];
				indices[3 * i] = indexedTriangle.P1;
				indices[3 * i + 1] = indexedTriangle.P2;
				indices[3 * i + 2] = indexedTriangle.P3;
			}
			return new TriangleMesh (vertices, indices);
		}

		public static TriangleMesh ToMeshWithUv (IndexedTriangleCollection triangles2d, CoordinateSpace2d space, float uvScale) {
			TriangleMesh mesh = Scene3DBuilder.ToMesh (triangles2d, space);
			// Texture coordinates are added by box mapping the plain mesh with uvScale.
			return TextureCoordinateBuilder.ApplyBoxMapping (mesh, uvScale);
		}
	}
}
