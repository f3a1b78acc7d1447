/*
 * Keeps a 3D scene in step with the room data model: RebuildScene builds scene objects for every
 * aperture, mural, room object, wall, roof bevel, the ceiling and floor, then adds a camera, a
 * room light and a room reflection probe. Events from the updates manager then add, remove or
 * rebuild single items. Each data model item is tied to its scene object by an
 * ItemCarrierComponent, which FindSceneObject matches by reference. Async work is tracked per
 * item: geometry downloads in _downloadTokens and face builds in _faceBuildCancellationTokens,
 * which are released or cancelled before the item's scene object is replaced or removed.
 * _sceneLight and _sceneReflection stay null until the first RebuildScene, so light and probe
 * updates before it skip those objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;

namespace Priteza.WP.Views.ThreeD
{
	public class View3DDrawingLayer : SimpleDrawingLayer3D, IWeakEventHandleOwner
	{
		/// <summary>
		/// Camera wrapped in a CameraComponent on every rebuild; the layer never changes it.
		/// </summary>
		private readonly Camera _currentCamera;

		private readonly Framework _framework;
		private readonly GeometryLoaderHelper _loaderHelper;
		private readonly MaterialLoaderHelper _materialLoaderHelper;
		private readonly View3D _owner;
		/// <summary>
		/// At most one pending geometry download per room object. Dictionary.Add needs the key
		/// absent, which RebuildScene (clear) and OnObjectRemoved (remove) keep true.
		/// </summary>
		private readonly Dictionary<IPickableItem, IDownloadToken> _downloadTokens = new Dictionary<IPickableItem, IDownloadToken>();
		/// <summary>
		/// Face-build tokens keyed by the data model object that owns them (construction, face or
		/// region). DisposeTokens cancels and empties a list but keeps its key, so the Add methods
		/// reuse the existing list after their ContainsKey check.
		/// </summary>
		private readonly Dictionary<object, List<Presentation.FaceBuildingCancellationToken>> _faceBuildCancellationTokens = new Dictionary<object, List<Presentation.FaceBuildingCancellationToken>>();

		/// <summary>
		/// Null until RebuildScene creates them; UpdateRoomLight and UpdateAllReflections test for
		/// null.
		/// </summary>
		private SceneObject _sceneLight;
		private SceneObject _sceneReflection;

		public View3DDrawingLayer(View3D owner, Framework framework, Camera currentCamera, IResourcesProvider geometryLoader)
		{
			Name = "3d view drawing layer";
			_owner = owner;
			_framework = framework;
			_currentCamera = currentCamera;
			var updatesManager = _framework.UpdatesManager;
			// The handle exists before any SubscribeTo call below, and NotifyDeactivated
			// unsubscribes everything through it.
			Handle = new WeakEventHandle();
			_loaderHelper = new GeometryLoaderHelper(geometryLoader, null);
			_materialLoaderHelper = new MaterialLoaderHelper(geometryLoader);
			this.SubscribeTo(updatesManager.RoomInvalidated, RebuildScene);
			this.SubscribeTo(updatesManager.Aperture.Added, AddAperture);
			this.SubscribeTo(updatesManager.Aperture.Removed, OnObjectRemoved);
			this.SubscribeTo(updatesManager.Aperture.Invalidated, OnApertureInvalidated);
			this.SubscribeTo(updatesManager.Mural.Added, AddMural);
			this.SubscribeTo(updatesManager.Mural.Removed, OnObjectRemoved);
			this.SubscribeTo(updatesManager.Mural.Invalidated, OnMuralInvalidated);
			this.SubscribeTo(updatesManager.Wall.Added, AddWall);
			this.SubscribeTo(updatesManager.Wall.Removed, OnWallRemoved);
			this.SubscribeTo(updatesManager.Wall.Invalidated, OnWallInvalidated);
			this.SubscribeTo(updatesManager.RoofBevel.Added, AddRoofBevel);
			this.SubscribeTo(updatesManager.RoofBevel.Removed, OnRoofBevelRemoved);
			this.SubscribeTo(updatesManager.RoofBevel.Invalidated, OnRoofBevelInvalidated);
			this.SubscribeTo(updatesManager.RoomObject.Added, OnRoomObjectAdded);
			this.SubscribeTo(updatesManager.RoomObject.Removed, OnObjectRemoved);
			// An invalidated room object is only moved; its geometry is not downloaded again.
			this.SubscribeTo(updatesManager.RoomObject.Invalidated, UpdateRoomObjectTransform);
			// Floor and ceiling are only invalidated, never added or removed; AddFloor and
			// AddCeiling always read them from the room.
			this.SubscribeTo(updatesManager.Floor.Invalidated, OnFloorInvalidated);
			this.SubscribeTo(updatesManager.Ceiling.Invalidated, OnCeilingInvalidated);
			this.SubscribeTo(updatesManager.Region.Added, OnRegionAdded);
			this.SubscribeTo(updatesManager.Region.Removed, OnRegionRemoved);
			this.SubscribeTo(updatesManager.Region.Invalidated, OnRegionInvalidated);
			this.SubscribeTo(updatesManager.ConstructionFace.Invalidated, OnConstructionFaceInvalidated);
		}

		public WeakEventHandle Handle { get; private set; }

		/// <summary>
		/// Releases pending geometry downloads and drops every event subscription, so after this
		/// the layer gets no further updates.
		/// </summary>
		public void NotifyDeactivated()
		{
			foreach (var roomObjectDownloadToken in _downloadTokens)
			{
				roomObjectDownloadToken.Value.Release();
			}
			_downloadTokens.Clear();
			Handle.UnsubscribeAll();
			Handle.Dispose();
		}

		/// <summary>
		/// Clears the scene and stops all async work started for the old scene before anything is
		/// rebuilt.
		/// </summary>
		public void RebuildScene()
		{
			Clear();
			foreach (var roomObjectDownloadToken in _downloadTokens)
			{
				roomObjectDownloadToken.Value.Release();
			}
			_downloadTokens.Clear();
			foreach (var faceBuildingCancellationToken in _faceBuildCancellationTokens)
			{
				foreach (var token in faceBuildingCancellationToken.Value)
				{
					token.Cancel();
				}
			}
			_faceBuildCancellationTokens.Clear();
			// Constructions are added before the camera, light and probe are made. On the first
			// build, AddWall's light and reflection updates find both fields null and skip them.
			foreach (var aperture in _framework.Room.Apertures)
			{
				AddAperture(aperture);
			}
			foreach (var mural in _framework.Room.Murals)
			{
				AddMural(mural);
			}
			foreach (var roomObject in _framework.Room.Objects)
			{
				AddRoomObject(roomObject);
			}
			foreach (var wall in _framework.Room.Walls)
			{
				AddWall(wall);
			}
			foreach (var roofBevel in _framework.Room.RoofBevels)
			{
				AddRoofBevel(roofBevel);
			}
			AddCeiling();
			AddFloor();
			var camera = new SceneObject();
			camera.AddComponent(new CameraComponent(_currentCamera));
			AddItem(camera);
			_sceneLight = new SceneObject();
			// The light sits at the room's top-view centroid, and its radius is the largest extent
			// of the top-view wall bounds.
			_sceneLight.Transform.Position = _framework.Room.GetTopViewRoomCentroid().ToNativeUnits();
			_sceneLight.AddComponent(new LightComponent(_framework.Room.GetTopViewWallBounds().GetMaxExtent().ToNativeUnits()));
			AddItem(_sceneLight);
			_sceneReflection = new SceneObject();
			_sceneReflection.Transform.Position = _framework.Room.GetTopViewRoomCentroid().ToNativeUnits();
			var reflectionProbeComponent = new ReflectionProbeComponent();
			var reflCenter = _framework.Room.GetTopViewRoomCenter().ToNativeUnits();
			// The probe object sits at the centroid, but its box is centred on the bounds centre.
			// Example: centroid (2,0,3) and centre (2.5,0,3) give an offset of (0.5,0,0).
			reflectionProbeComponent.BoundingBoxOffset = reflCenter - _sceneReflection.Transform.Position;
			reflectionProbeComponent.ProbeType = ReflectionProbeComponent.ReflectionProbeType.Environment;
			// The probe box is built from the wall-bounds footprint dimensions plus the wall
			// height, so it covers the whole room volume.
			reflectionProbeComponent.ReflectionProbeBox = BoundingBoxN.Inflate(default(Float3), new Float3(_framework.Room.GetTopViewWallBounds().GetDimensions().ToNativeUnits(), _framework.Room.WallHeight.ToNativeUnits()));
			_sceneReflection.AddComponent(reflectionProbeComponent);
			AddItem(_sceneReflection);
		}

		/// <summary>
		/// Does nothing for an object that has no tokens.
		/// </summary>
		private void DisposeTokens(object @object)
		{
			if (_faceBuildCancellationTokens.ContainsKey(@object))
			{
				foreach (var token in _faceBuildCancellationTokens[@object])
				{
					token.Cancel();
				}
				_faceBuildCancellationTokens[@object].Clear();
			}
		}

		/// <summary>
		/// Shared removal path for apertures, murals, room objects, walls and roof bevels: release
		/// the download, cancel face builds, then drop the scene subtree.
		/// </summary>
		private void OnObjectRemoved(IPickableItem item)
		{
			if (_downloadTokens.ContainsKey(item))
			{
				_downloadTokens[item].Release();
				_downloadTokens.Remove(item);
			}
			DisposeTokens(item);
			RemoveItemWithChildren(FindSceneObject(item));
		}

		/// <summary>
		/// Linear scan of the top-level items with reference equality, so only the same instance
		/// matches. Returns the first match, or null if none.
		/// </summary>
		public SceneObject FindSceneObject(object obj)
		{
			foreach (var sceneObject in Items)
			{
				var itemCarrierComponent = sceneObject.GetComponentOfType<ItemCarrierComponent>();
				if (itemCarrierComponent != null && ReferenceEquals(itemCarrierComponent.DatamodelItem, obj))
				{
					return sceneObject;
				}
			}
			return null;
		}

		private void AddRoomObject(RoomObject roomObject)
		{
			// The box is in local space at the origin, with no rotation and sized to the object's
			// dimensions; the room object transform places it.
			var customOBB = new OrientedBoundingBox(new Float3(), roomObject.Data.Dimensions.ToNativeUnits(), Angle.Zero);
			Action<IGeometry> processGeometryDownload = geometry =>
			{
				// Any scene object already present for this room object is removed first, so a
				// repeated callback replaces the geometry rather than duplicating it.
				var deletedSceneObject = FindSceneObject(roomObject);
				if (deletedSceneObject != null)
				{
					RemoveItemWithChildren(deletedSceneObject);
				}
				var rootObject = Presentation.Scene3DBuilder.TransformToSceneObjectHierarchy(geometry, roomObject, new OrientedBoundingBoxCollisionComponent(customOBB), roomObject.GetRoomObjectTransform(), null);
				AddReflectionProbeIfNeeded(rootObject);
				AddItemWithChildren(rootObject);
			};
			// The second callback is empty, so nothing is done when loading does not deliver
			// geometry.
			var downloadToken = _loaderHelper.LoadRoomObject(roomObject, processGeometryDownload, () => { });
			_downloadTokens.Add(roomObject, downloadToken);
			UpdateRoomObjectTransform(roomObject);
		}

		private void OnRoomObjectAdded(RoomObject roomObject)
		{
			AddRoomObject(roomObject);
		}

		/// <summary>
		/// Only faces already in the scene are rebuilt. Their tokens are cancelled and their key
		/// removed before the new build starts.
		/// </summary>
		private void OnConstructionFaceInvalidated(ConstructionFace face)
		{
			var faceSceneObject = FindSceneObject(face);
			if (faceSceneObject == null)
			{
				return;
			}
			DisposeTokens(face);
			_faceBuildCancellationTokens.Remove(face);
			RemoveItemWithChildren(faceSceneObject);

			// The face is rebuilt under its parent's scene object, using the parent construction's
			// default material.
			var parentSceneObject = FindSceneObject(face.Parent);
			var cancellationToken = Presentation.Construction3DBuilder.BuildConstructionFace(
				face, parentSceneObject, 
				Presentation.MaterialManager.GetDefaultMaterialForConstruction(face.Parent), 
				_materialLoaderHelper,
				so =>
				{
					AddItemWithChildren(so);
					// A face built while its parent is hidden is hidden again, so rebuilding does
					// not reveal it.
					if (_owner.IsCurrentlyHidden(face.Parent))
					{
						_owner.ChangeObjectVisibility(face.Parent, false);
					}
					// Probes are refreshed so they see the new face geometry.
					UpdateAllReflections();
				});
			if (!_faceBuildCancellationTokens.ContainsKey(face))
			{
				_faceBuildCancellationTokens.Add(face, new List<Presentation.FaceBuildingCancellationToken>());
			}
			_faceBuildCancellationTokens[face].Add(cancellationToken);
		}

		private void OnRegionAdded(SurfaceRegion region)
		{
			AddSurfaceRegion(region);
		}

		private void OnRegionRemoved(SurfaceRegion region)
		{
			RemoveSurfaceRegion(region);
		}

		/// <summary>
		/// Invalidation is removal followed by a fresh add.
		/// </summary>
		private void OnRegionInvalidated(SurfaceRegion region)
		{
			RemoveSurfaceRegion(region);
			AddSurfaceRegion(region);
		}
		
		private void UpdateRoomObjectTransform(RoomObject roomObject)
		{
			var sceneObject = FindSceneObject(roomObject);
			sceneObject.Transform = roomObject.GetRoomObjectTransform();
			// The global transform is read after the new transform is set, so the probe boxes
			// below follow the object to its new place.
			var globalTransform = sceneObject.GetGlobalTransformForObject();
			sceneObject.GetComponentsInChildren<ReflectionProbeComponent>().ForEach(probe =>
			{
				// Takes the collision box that Max2 selects by Scale, converts it to world space,
				// then takes the axis-aligned box around its vertices. Example: a 1×1 footprint
				// rotated 45° about the vertical gives an axis-aligned box about 1.41 wide.
				var obbBox =
					sceneObject.GetComponentsInChildren<OrientedBoundingBoxCollisionComponent>()
						.Select(t => t.OBB)
						.Max2(obb => obb.Scale)
						.GetGlobalLocationBoundingBox(globalTransform);
				var boundingBox = BoundingBoxN.FromPoints(obbBox.GetVertices());
				probe.ReflectionProbeBox = boundingBox;
			});
		}

		private void AddAperture(Aperture aperture)
		{
			// MakeAperture supplies the root; BuildConstruction then builds faces under it and
			// hands each finished face to AddItemWithChildren.
			var apertureRoot = Presentation.Scene3DBuilder.MakeAperture(aperture);
			AddItemWithChildren(apertureRoot);
			if (!_faceBuildCancellationTokens.ContainsKey(aperture))
			{
				_faceBuildCancellationTokens.Add(aperture, new List<Presentation.FaceBuildingCancellationToken>());
			}
			var cancellationTokens = Presentation.Construction3DBuilder.BuildConstruction(
				aperture, apertureRoot, Presentation.MaterialManager.GetDefaultMaterialForConstruction(aperture), 
				_materialLoaderHelper, AddItemWithChildren);
			// Every returned token is stored under the aperture, so DisposeTokens can cancel all
			// of its pending faces.
			foreach (var cancellationToken in cancellationTokens)
			{
				_faceBuildCancellationTokens[aperture].Add(cancellationToken);
			}
		}

		private void OnApertureInvalidated(Aperture aperture)
		{
			DisposeTokens(aperture);
			Binding binding;
			// The parent wall is rebuilt first, and only if it is already in the scene. Any parent
			// that is not a wall throws NotImplementedException.
			if (aperture.TryGetParentBinding(_framework.Room, out binding))
			{
				if (binding.Parent.DataModelParent is Wall)
				{
					var wall = (Wall)binding.Parent.DataModelParent;
					if (FindSceneObject(wall) != null)
					{
						OnWallInvalidated(wall);
					}
				}
				else
				{
					throw new NotImplementedException("Support for this binding is not implemented");
				}
			}
			// The aperture itself is then removed and rebuilt, after any wall rebuild.
			RemoveItemWithChildren(FindSceneObject(aperture));
			AddAperture(aperture);
		}

		private void AddMural(Mural mural)
		{
			// The mural root is built here rather than by Scene3DBuilder. Its collision box comes
			// from the mural's position, scale and rotation. The ItemCarrierComponent lets
			// FindSceneObject find it later.
			var muralRoot = new SceneObject();
			var obb = new OrientedBoundingBox(mural.Position.Location.ToNativeUnits(),
				mural.Position.Scale.ToNativeUnits(), mural.Position.Rotation);
			muralRoot.AddComponent(new OrientedBoundingBoxCollisionComponent(obb));
			muralRoot.AddComponent(new ItemCarrierComponent(mural));
			AddItemWithChildren(muralRoot);
			if (!_faceBuildCancellationTokens.ContainsKey(mural))
			{
				_faceBuildCancellationTokens.Add(mural, new List<Presentation.FaceBuildingCancellationToken>());
			}
			var cancellationTokens = Presentation.Construction3DBuilder.BuildConstruction(mural, muralRoot,
				Presentation.MaterialManager.GetDefaultMaterialForConstruction(mural), 
				_materialLoaderHelper, AddItemWithChildren);
			foreach (var cancellationToken in cancellationTokens)
			{
				_faceBuildCancellationTokens[mural].Add(cancellationToken);
			}
		}

		private void AddSurfaceRegion(SurfaceRegion region)
		{
			// Regions are drawn as part of the face that owns them, so adding a region rebuilds
			// that owning face.
			var faces = _framework.Room.GetAllConstructions().GetAllFaces();
			var owner = faces.GetRegionOwner(region);
			OnConstructionFaceInvalidated(owner);
		}

		private void RemoveSurfaceRegion(SurfaceRegion region)
		{
			// Tokens stored under the region key itself are cancelled, and its scene object is
			// removed only if it exists.
			DisposeTokens(region);
			var theSceneObject = FindSceneObject(region);
			if (theSceneObject != null)
			{
				RemoveItemWithChildren(theSceneObject);
			}
		}

		/// <summary>
		/// Same remove-then-add pattern as regions and walls.
		/// </summary>
		private void OnMuralInvalidated(Mural mural)
		{
			RemoveMural(mural);
			AddMural(mural);
		}

		private void RemoveMural(Mural mural)
		{
			DisposeTokens(mural);
			RemoveItemWithChildren(FindSceneObject(mural));	
		}

		private void AddWall(Wall wall)
		{
			var wallRoot = Presentation.Scene3DBuilder.MakeWall(_framework.Room, wall);
			AddItemWithChildren(wallRoot);
			if (!_faceBuildCancellationTokens.ContainsKey(wall))
			{
				_faceBuildCancellationTokens.Add(wall, new List<Presentation.FaceBuildingCancellationToken>());
			}
			var cancellationTokens = Presentation.Construction3DBuilder.BuildConstruction(
				wall, wallRoot, Presentation.MaterialManager.GetDefaultMaterialForConstruction(wall), 
				_materialLoaderHelper, AddItemWithChildren);
			foreach (var cancellationToken in cancellationTokens)
			{
				_faceBuildCancellationTokens[wall].Add(cancellationToken);
			}
			// Wall bounds set the light radius and the room probe box, so both are recomputed
			// after each wall change.
			UpdateRoomLight();
			UpdateAllReflections();
		}

		private void AddRoofBevel(RoofBevel roofBevel)
		{
			var roofBevelRoot = Presentation.Scene3DBuilder.MakeRoofBevel(_framework.Room, roofBevel);
			AddItemWithChildren(roofBevelRoot);
			if (!_faceBuildCancellationTokens.ContainsKey(roofBevel))
			{
				_faceBuildCancellationTokens.Add(roofBevel, new List<Presentation.FaceBuildingCancellationToken>());
			}
			var cancellationTokens = Presentation.Construction3DBuilder.BuildConstruction(
				roofBevel, roofBevelRoot, Presentation.MaterialManager.GetDefaultMaterialForConstruction(roofBevel), 
				_materialLoaderHelper, AddItemWithChildren);
			foreach (var cancellationToken in cancellationTokens)
			{
				_faceBuildCancellationTokens[roofBevel].Add(cancellationToken);
			}
			// A roof bevel affects reflections but not the light, so only probes are refreshed.
			UpdateAllReflections();
		}

		private void AddFloor()
		{
			// The token key is the Room.Floor instance, the same one OnFloorInvalidated looks up.
			var floorRoot = Presentation.Scene3DBuilder.MakeFloor(_framework.Room, _framework.Room.Floor);
			AddItemWithChildren(floorRoot);
			if (!_faceBuildCancellationTokens.ContainsKey(_framework.Room.Floor))
			{
				_faceBuildCancellationTokens.Add(_framework.Room.Floor, new List<Presentation.FaceBuildingCancellationToken>());
			}
			var cancellationTokens = Presentation.Construction3DBuilder.BuildConstruction(_framework.Room.Floor, floorRoot, 
				Presentation.MaterialManager.GetDefaultMaterialForConstruction(_framework.Room.Floor),
				_materialLoaderHelper, AddItemWithChildren);
			foreach (var cancellationToken in cancellationTokens)
			{
				_faceBuildCancellationTokens[_framework.Room.Floor].Add(cancellationToken);
			}
		}

		private void AddCeiling()
		{
			var ceilingRoot = Presentation.Scene3DBuilder.MakeCeiling(_framework.Room, _framework.Room.Ceiling);
			AddItemWithChildren(ceilingRoot);
			if (!_faceBuildCancellationTokens.ContainsKey(_framework.Room.Ceiling))
			{
				_faceBuildCancellationTokens.Add(_framework.Room.Ceiling, new List<Presentation.FaceBuildingCancellationToken>());
			}
			var cancellationTokens = Presentation.Construction3DBuilder.BuildConstruction(_framework.Room.Ceiling, ceilingRoot, 
				Presentation.MaterialManager.GetDefaultMaterialForConstruction(_framework.Room.Ceiling),
				_materialLoaderHelper, AddItemWithChildren);
			foreach (var cancellationToken in cancellationTokens)
			{
				_faceBuildCancellationTokens[_framework.Room.Ceiling].Add(cancellationToken);
			}
		}

		/// <summary>
		/// Cancel, remove, rebuild. AddWall then refreshes the light and reflections.
		/// </summary>
		private void OnWallInvalidated(Wall wall)
		{
			DisposeTokens(wall);
			RemoveItemWithChildren(FindSceneObject(wall));
			AddWall(wall);
		}

		private void OnRoofBevelInvalidated(RoofBevel roofBevel)
		{
			DisposeTokens(roofBevel);
			RemoveItemWithChildren(FindSceneObject(roofBevel));
			AddRoofBevel(roofBevel);
		}

		/// <summary>
		/// The light and reflections are recomputed after the wall is gone, so the bounds no longer
		/// include it.
		/// </summary>
		private void OnWallRemoved(Wall wall)
		{
			OnObjectRemoved(wall);
			UpdateRoomLight();
			UpdateAllReflections();
		}

		private void OnRoofBevelRemoved(RoofBevel roofBevel)
		{
			OnObjectRemoved(roofBevel);
			UpdateAllReflections();
		}

		/// <summary>
		/// The null check covers an invalidation before the floor is in the scene, such as before
		/// the first rebuild.
		/// </summary>
		private void OnFloorInvalidated(Floor floor)
		{
			DisposeTokens(floor);
			var sceneFloor = FindSceneObject(floor);
			if (sceneFloor != null)
			{
				RemoveItemWithChildren(sceneFloor);
			}
			AddFloor();
		}

		private void OnCeilingInvalidated(Ceiling ceiling)
		{
			DisposeTokens(ceiling);
			var sceneCeiling = FindSceneObject(ceiling);
			if (sceneCeiling != null)
			{
				RemoveItemWithChildren(sceneCeiling);
			}
			AddCeiling();
		}

		/// <summary>
		/// No-op until RebuildScene has created the light. Otherwise it applies the same centroid
		/// and radius rules as RebuildScene.
		/// </summary>
		private void UpdateRoomLight()
		{
			if (_sceneLight == null)
			{
				return;
			}
			_sceneLight.Transform.Position = _framework.Room.GetTopViewRoomCentroid().ToNativeUnits();
			_sceneLight.GetComponentOfType<LightComponent>().Radius = _framework.Room.GetTopViewWallBounds().GetMaxExtent().ToNativeUnits();
			_sceneLight.Touch();
		}

		/// <summary>
		/// Recomputes the room probe with the same rules as RebuildScene. It then touches every
		/// probe in every item, including the per-object mirror and chrome probes.
		/// </summary>
		private void UpdateAllReflections()
		{
			if (_sceneReflection != null)
			{
				_sceneReflection.Transform.Position = _framework.Room.GetTopViewRoomCentroid().ToNativeUnits();
				var probe = _sceneReflection.GetComponentOfType<ReflectionProbeComponent>();
				var reflCenter = _framework.Room.GetTopViewRoomCenter().ToNativeUnits();
				probe.BoundingBoxOffset = reflCenter - _sceneReflection.Transform.Position;
				probe.ReflectionProbeBox = BoundingBoxN.Inflate(default(Float3), new Float3(_framework.Room.GetTopViewWallBounds().GetDimensions().ToNativeUnits(), 
					_framework.Room.WallHeight.ToNativeUnits()));
			}
			foreach (var sceneObject in Items)
			{
				sceneObject.GetComponentsInChildren<ReflectionProbeComponent>().ForEach(rp =>
				{
					rp.Touch();
				});
			}
		}

		private void AddReflectionProbeIfNeeded(SceneObject sceneObject)
		{
			// A probe is added only when some material's "preset" string is exactly "MIRROR" or
			// "CHROME". The comparison is ordinal, so "mirror" does not match.
			if (sceneObject.GetComponentsInChildren<MaterialComponent>().Any(mat =>
			{
				if (mat.Material.String.HasValue("preset"))
				{
					var str = mat.Material.String["preset"];
					return str == "MIRROR" || str == "CHROME";
				}
				return false;
			}))
			{
				var globalTransform = sceneObject.GetGlobalTransformForObject();
				// The box is derived the same way as in UpdateRoomObjectTransform, so a later move
				// recomputes a matching box.
				var obbBox = sceneObject.GetComponentsInChildren<OrientedBoundingBoxCollisionComponent>()
														.Select(t => t.OBB).Max2(obb => obb.Scale)
														.GetGlobalLocationBoundingBox(globalTransform);
				var reflectionProbe = new ReflectionProbeComponent();
				var box = BoundingBoxN.FromPoints(obbBox.GetVertices());
				reflectionProbe.ReflectionProbeBox = box;
				// Every id in the object's own hierarchy is ignored, so the probe does not capture
				// the reflective object itself.
				foreach (var x in sceneObject.GetFlatHierarchyIds())
				{
					reflectionProbe.AddIgnoredObject(x);
				}

				// The probe lives on a new child, so it moves with the object and
				// GetComponentsInChildren finds it in UpdateRoomObjectTransform and
				// UpdateAllReflections.
				var sceneObjectWithReflection = new SceneObject();
				sceneObjectWithReflection.AddComponent(reflectionProbe);
				sceneObject.AddChild(sceneObjectWithReflection);
			}
		}
	}
}
