/*
 * Moves the selected aperture along its wall in the 3D view using a box manipulator.
 * `SelectionChanged` reads the selected aperture and its parent wall, builds the wall plane and a
 * constraint helper, and creates a manipulator with X and Z handles rotated like the aperture.
 * Pressing a handle (mouse down or touch start) grabs the aperture: it records the handle's
 * direction in world space and the offset of the press from the aperture, locks selection, and
 * shows a yellow preview cuboid. Each move casts a pick ray onto the wall plane, projects the hit
 * into the wall's front-face 2D space, keeps only the axes the handle moves, and passes the result
 * through the constraint helper. Release commits an `ApertureMoveResizeCommand`; camera changes
 * and aperture invalidation keep the manipulator and preview in step, while removal or an empty
 * selection clears the state.
 */
using System;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.Presentation;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using GalmeRel;
using GalmeRel._2d.Shapes2;
using static GalmeRel.Intersect;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using Material = Priteza.WP.Shared.Geometry.Material;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
	public class ApertureMoveBehavior : ToolBehaviorBase3D
	{
		private RectangularObjectConstraintHelper _constraintHelper;
		private readonly ToolDrawingLayer _drawingLayer;
		/// <summary>
		/// Direction of the grabbed handle in world space, built in `TryGrabObject` from the
		/// tool-space direction and the rotated axes.
		/// </summary>
		private Float3 _currentMovementDirectionInGlobalSpace;
		private BoxObjectPositionInfo _grabPosition;
		private bool _isDragged;
		private View3DBoxObjectManipulator _manipulator;
		/// <summary>
		/// Offset from the aperture location to the wall-plane point under the press; subtracting
		/// it during moves keeps the aperture from jumping so that its origin sits under the
		/// cursor.
		/// </summary>
		private Float3 _manipulatorGrabOffset;
		private Ray<Float3> _mouseRay;
		private BoxObjectPositionInfo _position;
		private SceneObject _previewSceneObject;
		private Aperture _selectedAperture;
		private ApertureTransformHelper3D _transformHelper;
		/// <summary>
		/// `_vecX` and `_vecY` are the world axes rotated about world Z by the aperture rotation;
		/// `_vecZ` stays world Z.
		/// </summary>
		private Float3 _vecX;
		private Float3 _vecY;
		private Float3 _vecZ;
		private Wall _wall;
		private Plane _wallPlane;
		private readonly SimpleDrawingLayer3D _overlay = new SimpleDrawingLayer3D("simple aperture move behavior drawing layer");
		private static readonly Material DefaultLoadingMaterial = new Material(Colors.Yellow);

		/// <summary>
		/// The overlay is placed in slot 0 of the composite layer, and one preview object is
		/// created here and reused for every grab.
		/// </summary>
		public ApertureMoveBehavior()
		{
			DefaultLoadingMaterial.Boolean["core_material"] = true;
			DefaultLoadingMaterial.String["preset"] = "LOADING_DEFAULT";
			_drawingLayer = new ToolDrawingLayer();
			_drawingLayer.SetMainLayer(_overlay);

			CreatePreview();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			this.SubscribeTo(Context.SelectionManager.SelectionChanged, SelectionChanged);
			this.SubscribeTo(Context.View.Camera.OnLocationChanged, v => UpdateManipulator());
			this.SubscribeTo(Context.View.Camera.OnPanChanged, v => UpdateManipulator());
			this.SubscribeTo(Context.View.Camera.OnTiltChanged, v => UpdateManipulator());

			this.SubscribeTo(Context.UpdatesManager.Aperture.Invalidated, UpdatePreview);
			this.SubscribeTo(Context.UpdatesManager.Aperture.Removed, OnApertureRemoved);
			// Called once here so an aperture that is already selected is picked up on activation.
			SelectionChanged();
		}

		/// <summary>
		/// Clears both layer slots and drops the manipulator, helper and selection; the wall, plane
		/// and constraint helper keep their last values.
		/// </summary>
		private void OnDeselect()
		{
			_drawingLayer.RemoveManipulatorLayer();
			_drawingLayer.RemoveMainLayer();
			_manipulator = null;
			_transformHelper = null;
			_selectedAperture = null;
		}

		private void OnApertureRemoved(Aperture aperture)
		{
			if (ReferenceEquals(_selectedAperture, aperture))
				OnDeselect();
		}

		private void UpdateManipulator()
		{
			if (_selectedAperture == null) return;
			Float3 position = _selectedAperture.Position.Location.ToNativeUnits();
			// Position follows the aperture, and the scale is recomputed from the current camera
			// distance.
			_manipulator.SetTransform(position, GetManipulatorScale(position));
		}

		private void SelectionChanged()
		{
			Aperture aperture = Context.SelectionManager.GetSelection<Aperture>();
			if (aperture != null)
			{
				_selectedAperture = aperture;
				if (_selectedAperture.TryGetParentBinding(Context.Room, out var parentWallBinding))
				{
					// If the parent is not a `Wall`, the method returns before the manipulator is
					// built, leaving the previous manipulator and transform helper in place.
					if (!(parentWallBinding.Parent.DataModelParent is Wall _wall)) return;
					this._wall = _wall;
					// Plane through the wall's start knot at zero height, facing along the front
					// face normal; mouse rays are intersected with it.
					_wallPlane = new Plane(new Distance3(this._wall.StartKnot.Location, Distance.Zero).ToNativeUnits(), this._wall.FrontFace.CoordinateSpace.Normal);
					_constraintHelper = new RectangularObjectConstraintHelper(WallDrawer.GetWallViewWallPolygon(this._wall), this._wall.FrontFace.CoordinateSpace);
				}

				UpdatePreview();
				_position = _selectedAperture.Position;
				_transformHelper = new ApertureTransformHelper3D(Context.Room, _selectedAperture);

				Distance3 location = _selectedAperture.Position.Location;
				Angle rotationZ = _selectedAperture.Position.Rotation;
				Float3 v = Float3.Zero;
				// Only the X and Z handles are shown, so moves stay within the wall plane; the
				// handles are rotated to match the aperture.
				_manipulator = new View3DBoxObjectManipulator(View3DBoxObjectManipulator.ManipulatorElement.X | View3DBoxObjectManipulator.ManipulatorElement.Z, rotationZ, v);

				_vecX = Float3.UnitX;
				_vecY = Float3.UnitY;
				_vecZ = Float3.UnitZ;
				// Only X and Y are rotated, since the rotation is about Z.
				_vecX = _vecX.RotateAround(Float3.UnitZ, rotationZ);
				_vecY = _vecY.RotateAround(Float3.UnitZ, rotationZ);

				Float3 manipulatorPosition = location.ToNativeUnits();
				_drawingLayer.SetManipulatorLayer(_manipulator.GetDrawingLayer());
				_manipulator.SetTransform(manipulatorPosition, GetManipulatorScale(manipulatorPosition));
			}
			else
			{
				OnDeselect();
			}
		}

		private Float3 GetManipulatorScale(Float3 manipulatorPosition)
		{
			// The scale is uniform and proportional to camera distance: at 5000 units away it is
			// 0.5, so the manipulator grows as the camera moves further off.
			float div = (Context.View.Camera.Location - manipulatorPosition).Length();
			return new Float3(div / 10000);
		}

		public override void OnMouseDown(ToolMouseEvent e)
		{
			base.OnMouseDown(e);
			if (_transformHelper == null || _selectedAperture == null)
				return;
			TryGrabObject();
			// The grab offset is stored even if no handle was hit; if the ray misses the plane it
			// falls back to zero.
			_mouseRay = PickHelper.CalculatePickRay(e.PixelPosition, Context.View.PixelSize, Context.View.Camera);
			if (RayExtensions.RayPlaneIntersection(_mouseRay, _wallPlane, out var result))
				_manipulatorGrabOffset = result.HitPoint - _selectedAperture.Position.Location.ToNativeUnits();
			else
				_manipulatorGrabOffset = Float3.Zero;
		}

		private void TryGrabObject()
		{
			if (_manipulator == null) return;
			var transformState = _manipulator.GetTransformState(Context.View.HitTestResults3D, out var toolSpaceMovementDirection, out var manipulatorPosition);
			// `None` means the press missed every handle, so no drag starts and nothing is locked.
			if (transformState == TransformState.None)
				return;
			_position = _selectedAperture.Position;

			// Maps the tool-space direction onto the rotated axes; with a rotation of 90° and the
			// X handle, (1,0,0) becomes roughly world (0,1,0).
			_currentMovementDirectionInGlobalSpace = toolSpaceMovementDirection.X * _vecX +
													 toolSpaceMovementDirection.Y * _vecY +
													 toolSpaceMovementDirection.Z * _vecZ;
			Context.IsSelectionLocked = true;
			Context.IsOneFingerOffsetLocked = true;
			_isDragged = true;
			_manipulator.Highlight();
			_overlay.AddItem(_previewSceneObject);
			// A copy of the position taken at grab time; `MoveObject` uses it as the constraint
			// baseline and for the axes that must not change.
			_grabPosition = _position.Clone();
		}

		public override void OnDrag(TouchEvent e)
		{
			base.OnDrag(e);
			if (e.Phase == TouchPhase2.Start)
			{
				TryGrabObject();
				// A touch raises no OnMouseDown, so the grab offset is stored here as it is there.
				if (_isDragged && RayExtensions.RayPlaneIntersection(PickHelper.CalculatePickRay(e.PixelPosition, Context.View.PixelSize, Context.View.Camera), _wallPlane, out var result))
					_manipulatorGrabOffset = result.HitPoint - _selectedAperture.Position.Location.ToNativeUnits();
				else
					_manipulatorGrabOffset = Float3.Zero;
			}
			else if (e.Phase == TouchPhase2.Move)
			{
				// Without a drag, touch moves only update which handle is highlighted.
				if (!_isDragged)
				{
					if (_manipulator != null)
					{
						_manipulator.UpdateManipulatorHighlightElement(Context.View.HitTestResults3D);
						_manipulator.Highlight();
					}
				}
				else
				{
					MoveObject(e.PixelPosition);
				}
			}
			else if (e.Phase == TouchPhase2.End)
			{
				if (_isDragged)
				{
					_isDragged = false;
					PlaceObject();
				}
				// The locks are released on every touch end, even when no drag was in progress.
				Context.IsSelectionLocked = false;
				Context.IsOneFingerOffsetLocked = false;
			}
		}

		private void MoveObject(Float2 pixelPosition)
		{
			_mouseRay = PickHelper.CalculatePickRay(pixelPosition, Context.View.PixelSize, Context.View.Camera);
			// If the ray is parallel to or misses the wall plane, the move is skipped and the last
			// position stays.
			if (!RayExtensions.RayPlaneIntersection(_mouseRay, _wallPlane, out var result))
				return;
			var position = Distance3.FromNativeUnits(result.HitPoint);
			// The grab offset is removed before projecting, so the 2D point is where the aperture
			// origin should go.
			var hit2D = _wall.FrontFace.CoordinateSpace.Project(position - Distance3.FromNativeUnits(_manipulatorGrabOffset));
			var projectedDirection = _wall.FrontFace.CoordinateSpace.ProjectNormal(_currentMovementDirectionInGlobalSpace);
			float directionX = MathF.Abs(projectedDirection.X);
			float directionY = MathF.Abs(projectedDirection.Y);
			var local = _wall.FrontFace.CoordinateSpace.Project(_grabPosition.Location);
			// An axis takes the cursor value only if the handle direction has a nonzero component
			// along it; for a projected direction of (1,0), X follows the cursor and Y keeps the
			// grab value.
			var newPosition = new Distance2(directionX > 0 ? hit2D.X : local.X, directionY > 0 ? hit2D.Y : local.Y);
			// The constraint helper turns the free 2D point into a full position limited by the
			// wall polygon, starting from the grab position.
			var final = _constraintHelper.CalculatePosition(_grabPosition, newPosition, false);
			_position = final;
			var newManipulatorPosition = _position.Location.ToNativeUnits();
			var newManipulatorScale = GetManipulatorScale(newManipulatorPosition);
			// Unit scale, because the preview mesh is already built at the aperture's full size.
			_previewSceneObject.Transform = new GeometryTransform(Angle.Zero, Angle.Zero, _position.Rotation, _position.Location.ToNativeUnits(), new Float3(1f, 1f, 1f));
			_manipulator.SetTransform(newManipulatorPosition, newManipulatorScale);
		}

		private void PlaceObject()
		{
			CompositeCommand command = MakeObjectMoveResizeCommand(_position.Location, _position.Scale, _position.Rotation, _selectedAperture);
			if (command != null)
			{
				Context.CommandsAcceptor.DoAndCommit(command);
			}
			if (_manipulator != null)
				_manipulator.Unhighlight();
			// The preview is shown only between grab and release.
			_overlay.RemoveItem(_previewSceneObject);
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);
			if (!_isDragged) return;
			_isDragged = false;
			Context.IsSelectionLocked = false;
			Context.IsOneFingerOffsetLocked = false;
			PlaceObject();
		}

		private CompositeCommand MakeObjectMoveResizeCommand(Distance3 position, Distance3 scale, Angle zAngle, Aperture item)
		{
			var positionInfo = new BoxObjectPositionInfo
			{
				Location = position,
				Scale = scale,
				Rotation = zAngle
			};

			CompositeCommand compositeCommand = new CompositeCommand();
			// A command is added in both cases; when the position is unchanged it carries the
			// aperture's current `Position`.
			if (positionInfo.Equals(item.Position))
			{
				compositeCommand.Add(new ApertureMoveResizeCommand(Context.Room, item, item.Position));
				return compositeCommand;
			}

			compositeCommand.Add(new ApertureMoveResizeCommand(Context.Room, item, positionInfo));
			return compositeCommand;
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			base.OnMouseMove(e);
			if (!_isDragged)
			{
				if (_manipulator != null)
				{
					_manipulator.UpdateManipulatorHighlightElement(Context.View.HitTestResults3D);
					_manipulator.Highlight();
				}
				return;
			}
			// Moves without the left button held do not continue the drag.
			if ((e.Pressed & MouseButton.Left) == MouseButton.None) return;
			if (_selectedAperture == null) return;
			MoveObject(e.PixelPosition);
		}

		private void CreatePreview()
		{
			_previewSceneObject = new SceneObject();
			var geometryRendererComponent = new GeometryRendererComponent { RenderWithReflection = false, Mode = GeometryRendererComponent.RenderingMode.NoShadows };
			// Starts as a unit cuboid without reflections or shadows; `UpdatePreview` replaces the
			// mesh with the aperture's real size.
			_previewSceneObject.AddComponent(new GeometryFilterComponent(MeshBuilder.BuildCuboid(1f, 1f, 1f)));
			_previewSceneObject.AddComponent(geometryRendererComponent);
			_previewSceneObject.AddComponent(new MaterialComponent(DefaultLoadingMaterial));
		}

		private void UpdatePreview()
		{
			// The ratio times the base scale gives the current scale: a base X of 1000 with a
			// position X of 1200 gives a ratio of 1.2 and a width of 1200. The depth is multiplied
			// by 1.5 as in the creation preview.
			Distance3 scale = _selectedAperture.Position.Scale / _selectedAperture.Data.BaseScale;
			var filter = _previewSceneObject.GetComponentOfType<GeometryFilterComponent>();
			filter.Mesh = MeshBuilder.BuildCuboid((_selectedAperture.Data.BaseScale.X.ToNativeUnits()) * scale.X.ToNativeUnits(), (_selectedAperture.Data.BaseScale.Y.ToNativeUnits()) * scale.Y.ToNativeUnits() * 1.5f, (_selectedAperture.Data.BaseScale.Z.ToNativeUnits()) * scale.Z.ToNativeUnits());
			_previewSceneObject.Transform = new GeometryTransform(Angle.Zero, Angle.Zero, _selectedAperture.Position.Rotation, _selectedAperture.Position.Location.ToNativeUnits(), new Float3(1f, 1f, 1f));
		}

		private void UpdatePreview(Aperture aperture)
		{
			// Invalidation events for other apertures are ignored.
			if (!ReferenceEquals(aperture, _selectedAperture)) return;
			var filter = _previewSceneObject.GetComponentsInChildren<GeometryFilterComponent>().FirstOrDefault();
			if (filter != null)
			{
				Distance3 location = _selectedAperture.Position.Location;
				Angle rotationZ = _selectedAperture.Position.Rotation;
				Distance3 scale = _selectedAperture.Position.Scale / _selectedAperture.Data.BaseScale;
				var transform = new GeometryTransform(Angle.Zero, Angle.Zero, rotationZ, location.ToNativeUnits(), new Float3(1f, 1f, 1f));
				var mesh = MeshBuilder.BuildCuboid((_selectedAperture.Data.BaseScale.X.ToNativeUnits()) * scale.X.ToNativeUnits(), (_selectedAperture.Data.BaseScale.Y.ToNativeUnits()) * scale.Y.ToNativeUnits() * 1.5f, (_selectedAperture.Data.BaseScale.Z.ToNativeUnits()) * scale.Z.ToNativeUnits());
				filter.Mesh = mesh;
				_previewSceneObject.Transform = transform;
			}

			// Runs even when no filter was found, so the manipulator still follows the aperture.
			UpdateManipulator();
		}

		public override IDrawingLayer<SceneObject> GetToolOverlay()
		{
			return _drawingLayer;
		}

		/// <summary>
		/// Slot 0 holds the main overlay with the preview, and slot 1 holds the manipulator's own
		/// layer.
		/// </summary>
		private class ToolDrawingLayer : CompositeDrawingLayer3D
		{
			public ToolDrawingLayer()
			{
			}

			public void SetManipulatorLayer(IDrawingLayer<SceneObject> manipulatorLayer)
			{
				base[1] = manipulatorLayer;
			}

			public void RemoveManipulatorLayer()
			{
				base[1] = null;
			}

			public void SetMainLayer(IDrawingLayer<SceneObject> mainLayer)
			{
				base[0] = mainLayer;
			}

			public void RemoveMainLayer()
			{
				base[0] = null;
			}
		}
	}
}
