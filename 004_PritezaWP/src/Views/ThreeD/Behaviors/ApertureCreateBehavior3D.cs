/*
 * Lets the user place a new aperture on a wall in the 3D view. On activation it builds a preview
 * aperture and a transform helper, then snaps the preview to a wall from the origin so `_position`
 * and `_wall` hold valid values before any input arrives. Mouse moves and touch drags re-run wall
 * placement from the 3D hit results and clamp the height to the wall; the first successful
 * placement creates a yellow cuboid preview. A left click (once a preview exists) or the end of a
 * drag commits a `CreateApertureCommand`, queues the new aperture for selection and pushes a
 * deactivate event; a right click removes the preview and deactivates with no aperture.
 */
using System;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.Presentation;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;
using static GalmeRel.Intersect;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using Material = Priteza.WP.Shared.Geometry.Material;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
	public class ApertureCreateBehavior3D : ToolBehaviorBase3D
	{
		private readonly ConstructiveAperture _apertureData;
		private bool _isCreated;
		private readonly SimpleDrawingLayer3D _overlay = new SimpleDrawingLayer3D("Aperture create drawing layer");
		/// <summary>
		/// Static, so every construction rewrites the same flags on this one shared `Material`
		/// instance.
		/// </summary>
		private static readonly Material DefaultLoadingMaterial = new Material(Colors.Yellow);
		private Distance3 _baseScale;
		private Distance2 _mousePrevPosition;
		private Aperture _newAperture;
		private BoxObjectPositionInfo _position;
		private Aperture _previewAperture;
		private SceneObject _previewSceneObject;
		private ApertureTransformHelper3D _transformHelper;
		private Wall _wall;

		public ApertureCreateBehavior3D(ConstructiveAperture apertureData, Distance3 scale)
		{
			_apertureData = apertureData;
			DefaultLoadingMaterial.Boolean["core_material"] = true;
			DefaultLoadingMaterial.String["preset"] = "PLACE_PREVIEW";
			_baseScale = scale;
			// Starts with zero location and rotation and the given scale; `OnActivate` replaces it
			// with the first wall placement.
			_position = new BoxObjectPositionInfo
			{
				Location = default(Distance3),
				Rotation = default(Angle),
				Scale = scale
			};
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Both locks stay on for the whole placement and are released in `OnDeactivate`.
			Context.IsSelectionLocked = true;
			Context.IsOneFingerOffsetLocked = true;
			_previewAperture = new Aperture(_apertureData) { Position = _position };
			_transformHelper = new ApertureTransformHelper3D(Context.Room, _previewAperture);
			// Placement from the origin must succeed, because `_wall` and `_position` are read by
			// every later commit and preview update.
			if (!_transformHelper.TryPlaceAperture(Float3.Zero, out BoxObjectPositionInfo newPosition, out Wall wall)) throw new InvalidOperationException("How did this happen?");
			UpdateAperturePlacementData(wall, newPosition);
		}

		public override void OnDeactivate()
		{
			base.OnDeactivate();
			Context.IsSelectionLocked = false;
			Context.IsOneFingerOffsetLocked = false;
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);
			// A right click cancels: the preview is removed and the deactivate event carries null
			// instead of an aperture.
			if (e.ChangedButton.Has(MouseButton.Right))
			{
				if (_previewSceneObject != null)
				{
					_overlay.RemoveItemWithChildren(_previewSceneObject);
					_previewSceneObject = null;
				}
				PushEvent(new CrossBehaviorInteractionEvents.AperturePlacedBehaviorDeactivateEvent(null));
			}
			// `_isCreated` becomes true only after a move placed the preview, so a left click
			// before that commits nothing.
			if (e.ChangedButton.Has(MouseButton.Left) && _isCreated)
			{
				if (_previewSceneObject != null)
				{
					_overlay.RemoveItemWithChildren(_previewSceneObject);
					_previewSceneObject = null;
				}
				CreateAperture();
				PushEvent(new CrossBehaviorInteractionEvents.AperturePlacedBehaviorDeactivateEvent(_newAperture));
				Context.SelectionManager.QueueForSelection(_newAperture);
			}
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			base.OnMouseMove(e);
			UpdatePreviewApertureToMousePosition(e.World2DPosition);
		}

		public override void OnDrag(TouchEvent e)
		{
			base.OnDrag(e);
			if (e.Phase == TouchPhase2.Move) UpdatePreviewApertureToMousePosition(e.World2DPosition);
			else if (e.Phase == TouchPhase2.End)
			{
				// Commits from the current `_position`, which still holds the activation placement
				// if no move has succeeded.
				CreateAperture();
				PushEvent(new CrossBehaviorInteractionEvents.AperturePlacedBehaviorDeactivateEvent(_newAperture));
				Context.SelectionManager.QueueForSelection(_newAperture);
			}
		}

		private void UpdatePreviewApertureToMousePosition(Distance2 world2DPosition)
		{
			// Moves under 1 native unit since the last processed point are ignored; from (0,0) to
			// (0.5,0.5) the length is about 0.71, so nothing is recomputed.
			if ((world2DPosition - _mousePrevPosition).ToNativeUnits().Length() < 1f) return;
			_mousePrevPosition = world2DPosition;
			// A failed placement leaves the preview, `_position` and `_wall` as they were.
			if (!_transformHelper.TryPlaceAperture(Context.View.HitTestResults3D, out BoxObjectPositionInfo newPosition, out Wall wall)) return;
			if (!_isCreated)
			{
				_isCreated = true;
				CreatePreview();
			}
			UpdateAperturePlacementData(wall, newPosition);
			// Location comes from the height-clamped `_position`; X is scaled relative to the base
			// width, so a base X of 1000 with a new X of 800 gives 0.8, while Y and Z stay 1
			// because the mesh already has the base size.
			_previewSceneObject.Transform = new GeometryTransform(Angle.Zero, Angle.Zero, newPosition.Rotation, _position.Location.ToNativeUnits(), new Float3(_position.Scale.X / _baseScale.X, 1f, 1f));
		}

		private void UpdateAperturePlacementData(Wall wall, BoxObjectPositionInfo newPosition)
		{
			_wall = wall;
			var _heightLimit = Views.TwoD.Universal.WallFloor.Helpers.AperturePlacementHelper.GetMaximumAperturePlacementHeightForWall(Context.Framework.Room, _wall);
			var _apertureHeight = _baseScale.Z;
			// With base Z 2100, top offset 100 and limit 2000, 2100 + 100 exceeds 2000, so the
			// height becomes 1900.
			if (_baseScale.Z + Settings.DefaultApertureMountingHeightTopOffset > _heightLimit) _apertureHeight = _heightLimit - Settings.DefaultApertureMountingHeightTopOffset;
			// XY is kept from the wall placement; Z is the mounting height chosen for the opening
			// type, clamped height and wall limit.
			newPosition.Location = new Distance3(newPosition.Location.XY(), Views.TwoD.Universal.WallFloor.Helpers.AperturePlacementHelper.GetApertureMountingHeightPoint(_previewAperture.Data.OpeningType, _apertureHeight, _heightLimit));
			newPosition.Scale = new Distance3(newPosition.Scale.X, newPosition.Scale.Y, _apertureHeight);
			_position = newPosition;
		}

		private void CreateAperture()
		{
			var command = new CreateApertureCommand(Context.Framework.Room, _position.Location, _position.Scale, _apertureData, _position.Rotation, _wall);
			Context.CommandsAcceptor.DoAndCommit(command);
			// `NewAperture` is read only after `DoAndCommit` has run the command.
			_newAperture = command.NewAperture;
		}

		private void CreatePreview()
		{
			var location = _position.Location;
			var rotation = _position.Rotation;
			var transform = new GeometryTransform(Angle.Zero, Angle.Zero, rotation, location.ToNativeUnits(), new Float3(1f, 1f, 1f));
			// Built once at base size with the depth (Y) multiplied by 1.5; later size changes go
			// through the transform only.
			_previewSceneObject = Scene3DBuilder.TransformToSceneObjectHierarchy(new MaterialObject(MeshBuilder.BuildCuboid(_baseScale.X.ToNativeUnits(), (_baseScale.Y.ToNativeUnits()) * 1.5f, (_baseScale.Z).ToNativeUnits()), DefaultLoadingMaterial), _previewAperture, null, transform);
			_overlay.AddItemWithChildren(_previewSceneObject);
		}

		public override IDrawingLayer<SceneObject> GetToolOverlay()
		{
			return _overlay;
		}
	}
}
