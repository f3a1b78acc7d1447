/*
 * Shows a ring-shaped offset gizmo at the starting point of the selected surface region, when that
 * region belongs to a wall's front face or to a floor face, and keeps the gizmo placed and scaled
 * as the region or camera changes. OnActivate subscribes to selection, camera and
 * region-invalidation events, puts the private layer into the overlay composite, then runs
 * SelectionChanged once. SelectionChanged drops any old gizmo, finds the face that owns the
 * region, builds a ring oriented to that face, and calls UpdateManipulator. UpdateManipulator is
 * also the handler for every camera and region event, and uses the shared _region, _face and
 * _offsetObject state.
 */
using System;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD.Behaviors;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.ThreeD;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
	public class RegionEditBehavior3D :
		ToolBehaviorBase3D
	{
		#region Fields (6) 

		/// <summary>
		/// Composite returned by GetToolOverlay; the visible gizmo lives in _layer, which
		/// OnActivate places inside it.
		/// </summary>
		private readonly ToolDrawingLayer _drawingLayer = new ToolDrawingLayer();

		private readonly SimpleDrawingLayer3D _layer =
			new SimpleDrawingLayer3D( "region 3d edit drawing layer" );

		/// <summary>
		/// Face that owns _region; its coordinate space maps region-local 2D offsets to global 3D
		/// positions.
		/// </summary>
		private ConstructionFace _face;
		/// <summary>
		/// Current gizmo, or null when no gizmo is shown; UpdateManipulator does nothing while it
		/// is null.
		/// </summary>
		private SceneObject _offsetObject;
		private Float3 _offsetPosition;
		private SurfaceRegion _region;

		#endregion Fields 

		#region Constructors (1) 

		public RegionEditBehavior3D()
		{
			_offsetPosition = Float3.Zero;
			_offsetObject = null;
		}

		#endregion Constructors 

		#region Methods (5) 

		// Private Methods (5) 

		private void CreatePreview(Float3 point, Float3 axis)
		{
			// Unlit overlay colour with no shadows or reflection, so the gizmo draws as a flat
			// marker.
			var gComponent =
				new GeometryRendererComponent
					{ RenderWithReflection = false, Mode = GeometryRendererComponent.RenderingMode.NoShadows };

			var material = new Material();
			material.String[ "shader" ] = "Unlit/Color Overlay";
			material.Color[ "diffuse" ] = Settings.RegionOffsetGizmoColor;

			// Full turn from 0 to 2π around axis, starting from point scaled by 60; the ring's
			// orientation is baked into the mesh, so the transform later carries no rotation.
			TriangleMesh mesh = MeshBuilder.BuildCircleSector( Angle.Zero, Angle.PI * 2.0f, Float3.Zero, axis,
				point * 60.0f, new Float2( 10.0f, 10.0f ), 90 );

			// Sphere with the same 60 size as the ring, used only as the collision hull, so hit
			// tests cover the ring's whole area and not just its thin band.
			TriangleMesh hull = MeshBuilder.BuildSphere( 60.0f, Float3.UnitZ, 24, 16 );

			var mComponent = new MaterialComponent( material );

			_offsetObject = new SceneObject();
			_offsetObject.AddComponent( new GeometryFilterComponent( mesh ) );
			_offsetObject.AddComponent( gComponent );
			_offsetObject.AddComponent( mComponent );
			_offsetObject.AddComponent( new HullCollisionComponent( hull ) );
			_layer.AddItemWithChildren( _offsetObject );
		}

		private void SelectionChanged()
		{
			// Removed first so that at most one gizmo exists, whatever the new selection is.
			if ( _offsetObject != null )
			{
				_layer.RemoveItemWithChildren( _offsetObject );
				_offsetObject = null;
			}

			var face = Context.SelectionManager.GetSelection<SurfaceRegion>();
			if ( face != null )
			{
				_region = face;

				// Region offset read from its transform in native units; every position below adds
				// the region's starting-point offset to this.
				Distance2 regionTranslation =
					Distance2.FromNativeUnits( (float) _region.Transform.OffsetX, (float) _region.Transform.OffsetY );
				_face = Context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner( _region );
				if ( _face == null )
				{
					_region = null;
					return;
				}

				var wall = _face.Parent as Wall;
				var floor = _face.Parent as Floor;

				// Only the wall's front face gets a gizmo. Example: at wall angle 0 the axis is
				// UnitY and the ring starts along UnitX, so it lies in the vertical XZ plane; a
				// nonzero wall angle turns both vectors about Z.
				if ( ( wall != null ) && ReferenceEquals( wall.FrontFace, _face ) )
				{
					Distance3 position = _face.CoordinateSpace.ToGlobalSpace( regionTranslation + _region.StartingPointOffset );
					Float3 pOption1 = Float3Extensions.RotateAround( Float3.UnitY, Float3.UnitZ, wall.Angle() );
					Float3 pOption2 = Float3Extensions.RotateAround( Float3.UnitX, Float3.UnitZ, wall.Angle() );
					CreatePreview( pOption2, pOption1 );
					_offsetPosition = position.ToNativeUnits();
				}
				else if ( ( floor != null ) && ReferenceEquals( floor.Face, _face ) )
				{
					Distance3 position = _face.CoordinateSpace.ToGlobalSpace( regionTranslation + _region.StartingPointOffset );
					// On a floor the axis is UnitZ, so the ring lies flat in the XY plane.
					CreatePreview( Float3.UnitX, Float3.UnitZ );
					_offsetPosition = position.ToNativeUnits();
				}
				else
				{
					// Any other face, such as a wall's back face, gets no gizmo, although _region
					// and _face stay set.
					return;
				}

				if ( _offsetObject == null )
				{
					_face = Context.Room.Floor.Face;
					Distance3 position =
						Context.Room.Floor.Face.CoordinateSpace.ToGlobalSpace( regionTranslation + _region.StartingPointOffset );
					_offsetPosition = position.ToNativeUnits();
					CreatePreview( Float3.UnitX, Float3.UnitZ );
				}

				// Recomputes _offsetPosition with the region's rotation applied, replacing the
				// unrotated position set above, and gives the gizmo its scale.
				UpdateManipulator();
			}
			else
			{
				// A null selection lands here; any old gizmo has already been removed above.
				OnDeselected();
			}
		}

		private void UpdateManipulator()
		{
			if ( _offsetObject == null )
			{
				return;
			}

			Distance2 regionTranslation =
				Distance2.FromNativeUnits( (float) _region.Transform.OffsetX, (float) _region.Transform.OffsetY );
			// The starting-point offset is rotated by the region's angle about the region origin,
			// then added to the translation, then mapped from face space to global native units.
			_offsetPosition =
				_face.CoordinateSpace.ToGlobalSpace(
					regionTranslation +
					_region.StartingPointOffset.RotateAround( Distance2.Zero, Angle.FromRadians( (float) _region.Transform.Angle ) ) )
					.ToNativeUnits();
			// Zero rotation because the orientation is already in the mesh; the scale depends on
			// camera distance.
			var transform = new GeometryTransform( Angle.Zero, Angle.Zero, Angle.Zero, _offsetPosition,
				GetManipulatorScale( _offsetPosition ) );
			_offsetObject.Transform = transform;
		}

		private Float3 GetManipulatorScale( Float3 manipulatorPosition )
		{
			// Scale grows with camera distance: a camera 5000 units away gives 5000 / 10000 = 0.5
			// on every axis, so the gizmo's size on screen stays about the same.
			float scale = ( Context.View.Camera.Location - manipulatorPosition ).Length();
			return new Float3( scale / 10000.0f );
		}

		private void OnDeselected()
		{
		}

		#endregion Methods 

		#region ToolDrawingLayer class

		private class ToolDrawingLayer :
			CompositeDrawingLayer3D
		{
			#region Constructors (1) 

			public ToolDrawingLayer()
			{
			}

			#endregion Constructors 

			#region Methods (1)

			// Public Methods (1) 

			public void SetToolLayer( IDrawingLayer<SceneObject> drawingLayer )
			{
				// The tool's layer goes into child slot 2 of the composite's indexer.
				this[ 2 ] = drawingLayer;
			}

			#endregion Methods
		}

		#endregion

		#region Methods (4) 

		// Protected Methods (1) 

		protected override void OnActivate()
		{
			base.OnActivate();

			// Camera moves, pans and tilts only rescale and reposition; a region invalidation
			// repositions the gizmo after the region's transform changes.
			this.SubscribeTo( Context.Framework.SelectionManager.SelectionChanged, SelectionChanged );
			this.SubscribeTo( Context.View.Camera.OnLocationChanged, t => UpdateManipulator() );
			this.SubscribeTo( Context.View.Camera.OnPanChanged, t => UpdateManipulator() );
			this.SubscribeTo( Context.View.Camera.OnTiltChanged, t => UpdateManipulator() );
			this.SubscribeTo( Context.UpdatesManager.Region.Invalidated, t => UpdateManipulator() );

			_drawingLayer.SetToolLayer( _layer );
			// Run once at activation so a region that is already selected gets its gizmo at once.
			SelectionChanged();
		}

		// Public Methods (3) 

		public override void OnMouseMove( ToolMouseEvent e )
		{
		}

		public override void OnMouseUp( ToolMouseEvent e )
		{
		}

		public override void OnMouseDown( ToolMouseEvent e )
		{
		}

		#endregion Methods 

		/// <summary>
		/// Returns the composite and not _layer itself.
		/// </summary>
		public override IDrawingLayer<SceneObject> GetToolOverlay()
		{
			return _drawingLayer;
		}

	}
}
