/*
 * Places a new room object by letting a preview follow the pointer. OnActivate locks selection and
 * one-finger offset, and builds an unplaced preview RoomObject with its geometry loader and
 * transform helper. Each pointer move snaps the preview to a wall hit or to the floor plane, turns
 * it to the nearest wall, and loads the preview geometry on the first valid move. A left-button
 * release after a preview exists, or the end of a touch drag, commits a CreateRoomObjectCommand at
 * the preview's position, pushes a deactivate event carrying the new object and queues it for
 * selection. A right-button release removes the preview and pushes the event with null.
 * OnDeactivate releases both locks.
 */
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Views.Input;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using GalmeRel._2d.Shapes2;
using static GalmeRel.Intersect;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Commands;
using Priteza.WP.Presentation;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
	public class RoomObjectCreateBehavior3D :
		ToolBehaviorBase3D
	{
		#region Fields (9) 

		private readonly RoomObjectData _roomObjectData;
		private readonly SimpleDrawingLayer3D _overlay =
			new SimpleDrawingLayer3D( "RoomObject create drawing layer" );

		/// <summary>
		/// Set once a preview has been requested, which needs a pointer move with a valid hit
		/// point; until then a left click commits nothing.
		/// </summary>
		private bool _isCreated;
		private GeometryLoaderHelper _loaderHelper;
		/// <summary>
		/// Last world position acted on; moves shorter than 1 native unit from it are ignored. It
		/// starts at the default zero.
		/// </summary>
		private Distance2 _mousePrevPosition;
		private RoomObject _newRoomObject;
		private RoomObject _previewRoomObject;
		private SceneObject _previewSceneObject;
		private BoxObjectTransformHelper3D _transformHelper;

		#endregion Fields 

		#region Constructors (1) 

		public RoomObjectCreateBehavior3D( RoomObjectData roomObjectdata )
		{
			_roomObjectData = roomObjectdata;
		}

		#endregion Constructors 

		#region Methods (10) 

		// Protected Methods (1) 

		protected override void OnActivate()
		{
			base.OnActivate();

			// While these locks hold, pointer input moves the preview instead of selecting or
			// offsetting; OnDeactivate clears them.
			Context.IsSelectionLocked = true;
			Context.IsOneFingerOffsetLocked = true;

			_isCreated = false;

			var material = new Material();
			material.Boolean[ "core_material" ] = true;
			material.String[ "preset" ] = "PLACE_PREVIEW";

			// The preview starts at the default location with zero rotation, using the data's
			// dimensions as its scale.
			_previewRoomObject = new RoomObject( _roomObjectData )
			{
				Position = new BoxObjectPositionInfo
				{
					Location = default( Distance3 ),
					Rotation = default( Angle ),
					Scale = _roomObjectData.Dimensions
				}
			};
			_loaderHelper = new GeometryLoaderHelper( Context.Framework.ResourceDownloadManager.MakeResourceProvider(),
				material );
			_transformHelper = new BoxObjectTransformHelper3D( Context.Room );
		}

		private void CreatePreview()
		{
			// Loading is asynchronous; the callback swaps the new scene object in for any previous
			// one. The failure callback does nothing, so the preview just stays absent.
			_loaderHelper.LoadRoomObject( _previewRoomObject,
				geometry =>
				{
					SceneObject sceneObject =
						Scene3DBuilder.TransformToSceneObjectHierarchy( geometry, _previewRoomObject, null,
							_previewRoomObject.GetRoomObjectTransform() );
					if ( _previewSceneObject != null )
					{
						_overlay.RemoveItemWithChildren( _previewSceneObject );
					}
					_previewSceneObject = sceneObject;
					_overlay.AddItemWithChildren( _previewSceneObject );
				}, delegate { } );
		}

		private void CreateRoomObject()
		{
			// Uses the preview's current position, so the object is created exactly where the
			// preview was last shown.
			var createBlockObjectCommand = new CreateRoomObjectCommand( Context.Framework.Room, _previewRoomObject.Position,
				_roomObjectData );
			Context.CommandsAcceptor.DoAndCommit( createBlockObjectCommand );
			// Read only after DoAndCommit, which supplies the created object.
			_newRoomObject = createBlockObjectCommand.NewRoomObject;
		}

		public override void OnDeactivate()
		{
			base.OnDeactivate();

			Context.IsSelectionLocked = false;
			Context.IsOneFingerOffsetLocked = false;
		}



		public override void OnMouseUp( ToolMouseEvent e )
		{
			base.OnMouseUp( e );

			// The right-button and left-button checks are independent; right cancels by removing
			// the preview and reporting null.
			if ( e.ChangedButton.Has( MouseButton.Right ) )
			{
				if ( _previewSceneObject != null )
				{
					_overlay.RemoveItemWithChildren( _previewSceneObject );
					_previewSceneObject = null;
				}
				PushEvent( new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent( null ) );
			}

			if ( e.ChangedButton.Has( MouseButton.Left ) && _isCreated )
			{
				CreateRoomObject();
				PushEvent( new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent( _newRoomObject ) );
				Context.SelectionManager.QueueForSelection( _newRoomObject );
			}
		}



		public override void OnMouseMove( ToolMouseEvent e )
		{
			base.OnMouseMove( e );
			UpdatePreviewObjectPosition( e.World2DPosition, e.PixelPosition );
		}



		public override void OnDrag( TouchEvent e)
		{
			base.OnDrag( e );
			// On touch, End commits without checking _isCreated.
			if( e.Phase == TouchPhase2.Move )
			{
			UpdatePreviewObjectPosition( e.World2DPosition, e.PixelPosition );
			}
			else if ( e.Phase == TouchPhase2.End)
			{
				CreateRoomObject();
				PushEvent( new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent( _newRoomObject ) );
				Context.SelectionManager.QueueForSelection( _newRoomObject );
			}
		}


		private void UpdatePreviewObjectPosition( Distance2 world2DPosition, Float2 pixelPosition )
		{
			//Project room object onto some hull

			Float3 pHit = Float3.NaN;
			// The first 3D hit whose bound object carries a Wall wins; hits on anything else are
			// skipped. pHit stays NaN if no wall is hit.
			foreach ( HitTestResult3D result in Context.View.HitTestResults3D )
			{
				var hitWall = result.BoundObject.GetComponentOfType<ItemCarrierComponent>().DatamodelItem as Wall;
				if ( hitWall != null )
				{
					pHit = result.IntersectionPoint;
					break;
				}
			}

			// The hit test above runs before this check; a move under 1 native unit returns
			// without changing anything.
			if ( ( world2DPosition - _mousePrevPosition ).ToNativeUnits().Length() < 1f )
			{
				return;
			}

			_mousePrevPosition = world2DPosition;

			if ( Float3.IsNaN( pHit ) )
			{
				//  Raycast onto floor
				var floorPlane = new Plane( Float3.Zero, -Float3.UnitZ );
				Ray<Float3> ray = PickHelper.CalculatePickRay( pixelPosition, Context.View.PixelSize, Context.View.Camera );
				RayHitResult<Float3> rayHit;
				if ( !ray.RayPlaneIntersection( floorPlane, out rayHit ) )
				{
					return;
				}
				pHit = rayHit.HitPoint;
			}

			// Geometry is requested once, on the first move that yields a hit point.
			if ( !_isCreated )
			{
				_isCreated = true;
				CreatePreview();
			}

			Angle angle = Angle.Zero;

			Wall wall;
			// The hit is projected into the floor face's 2D space; the nearest wall's angle
			// becomes the preview's rotation, and the rotation stays zero when no wall is found.
			if ( Context.Room.TryGetNearestWall(
				Distance2.FromNativeUnits( Context.Framework.Room.Floor.Face.CoordinateSpace.Project( pHit ) ), out wall ) )
			{
				angle = wall.Angle();
			}

			Distance2 delta;

			// The helper's out delta is a 2D shift of the current location toward the hit point.
			_transformHelper.TryTransform( _previewRoomObject.Position, pHit, angle, true, out delta );

			// The new location is the old location plus delta with Z unchanged, adjusted by the
			// mounting rule for this data; the scale is kept.
			_previewRoomObject.Position = new BoxObjectPositionInfo
				{
					Location = RoomObjectPlacementHelper.GetRoomObjectMountingPosition(
						_previewRoomObject.Position.Location + new Distance3( delta, Distance.Zero ), _roomObjectData ),
					Rotation = angle,
					Scale = _previewRoomObject.Position.Scale
				};

			// The scene object can still be loading. The data position is updated anyway, so the
			// commit and later moves use it.
			if ( _previewSceneObject != null )
			{
				UpdateSceneObjectPosition( _previewSceneObject,
					new GeometryTransform( Angle.Zero, Angle.Zero, angle, _previewRoomObject.Position.Location.ToNativeUnits(),
						new Float3( 1.0f ) ) );
			}
		}

		private void UpdateSceneObjectPosition( SceneObject sceneObject, GeometryTransform transform )
		{
			sceneObject.Transform = transform;
		}

		#endregion Methods 

		public override IDrawingLayer<SceneObject> GetToolOverlay()
		{
			return _overlay;
		}

	}
}
