/*
 * Drives interactive editing of the selected surface region in the 2D region view. On activation
 * it subscribes to selection and invalidation events. Each selection change replaces ActiveHelper
 * with a helper built by HelperFactory for that region's type, and the helper's gizmo layer goes
 * into the tool overlay. Mouse and touch input flow through TryStartEditing, TryEditRegion and
 * TryEndEditing, which hand hit testing and transform math to the helper and turn its results into
 * commands. The snapping factories and GetSnapMovementProvider read the helper's Rotating,
 * Offsetting and MovingEdge flags, so the snapping in use depends on the current drag mode.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel._2d;
using GalmeRel._2d.Priteza.Geom2D;
using GalmeRel.Measurements;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Commands;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Snapping.Factories;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public class RegionEditBehavior : ToolBehaviorBase2D<TwoD.RegionView.RegionView>
	{
		private readonly ToolDrawingLayer _drawingLayer;

		public RegionEditBehavior()
		{
			// Snapping stays off until TryStartEditing starts a drag, and TryEndEditing turns it
			// off again.
			Snap = false;
			_drawingLayer = new ToolDrawingLayer();
			// Grid snapping applies when there is no helper or the helper is not offsetting; while
			// a tile offset is dragged, the tile key point snapping below is used instead.
			RegisterSnapping(new GridSnappingFactory(() => ActiveHelper == null || !ActiveHelper.Offsetting));
			// Active only while offsetting a tiled region, and snaps to key points of that
			// region's tiling on the view's face.
			RegisterSnapping(new TileKeyPointSnappingFactory(
			                 	() => ActiveHelper != null && ActiveHelper.Tag is TiledSurfaceRegion && ActiveHelper.Offsetting,
			                 	() => Context.View.Face,
			                 	() => ActiveHelper.Tag as TiledSurfaceRegion
			)
			);
			// While rotating, snaps against the region's unrotated rectangle polygon, with the
			// region's transform offset as the pivot.
			RegisterSnapping(new RotationSnappingFactory(
			                 	() => ActiveHelper != null && ActiveHelper.Rotating,
			                 	() => TwoD.Helpers.RegionDrawer.GetUnrotatedRectangleRegionPolygon(ActiveHelper.Tag.Transform),
			                 	() => new Float2((float)ActiveHelper.Tag.Transform.OffsetX, (float)ActiveHelper.Tag.Transform.OffsetY)
			                 ));

			// For moving and resizing, the snap candidates are the other tiled regions on the face
			// whose bounding boxes intersect the active region's bounds; with no helper the list
			// is empty.
			RegisterSnapping(new TilingGridSnappingFactory(
			                             	() => ActiveHelper != null && !ActiveHelper.Rotating && !ActiveHelper.Offsetting,
			                             	() => ActiveHelper != null
			                             	      	? Context.View.Face.GetRegionsOfType<TiledSurfaceRegion>().Except(ActiveHelper.Tag as TiledSurfaceRegion).
			                             	      		Where(t => t.FinalArea.GetBounds().Intersects(ActiveHelper.Tag.FinalArea.GetBounds()))
			                             	      	: Enumerable.Empty<TiledSurfaceRegion>()));
			                             // Also for moving and resizing, every other region on the
			                             // face is a snap target.
			                             RegisterSnapping(
			                             new RegionSnappingFactory(
			                             	() => ActiveHelper != null && !ActiveHelper.Rotating && !ActiveHelper.Offsetting,
			                             	() => Context.View.Face.GetRegionsOfType<SurfaceRegion>().Except(ActiveHelper.Tag)));
		}

		private RegionEditHelperBase ActiveHelper { get; set; }

		/// <summary>
		/// Double dispatch: Accept calls the Visit overload that matches the region's runtime type,
		/// and that overload stores the matching helper in Result.
		/// </summary>
		private RegionEditHelperBase GetHelper(SurfaceRegion tag)
		{
			var factory = new HelperFactory(Context.View);
			tag.Accept(factory);
			return factory.Result;
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			this.SubscribeTo(Context.Framework.SelectionManager.SelectionChanged, SelectionChanged);
			// Refreshes the helper only when the invalidated region is the same instance being
			// edited, so changes to other regions leave the gizmos alone.
			this.SubscribeTo(Context.UpdatesManager.Region.Invalidated, region =>
			                                                               {
			                                                               	if(ActiveHelper != null && ReferenceEquals(region, ActiveHelper.Tag))
			                                                               	{
			                                                               		ActiveHelper.RefreshActiveRegion(Context.View.Zoom);
			                                                               	}
			                                                               }
				);
			// A face invalidation refreshes the helper only when it is this view's face and that
			// face still contains the edited region.
			this.SubscribeTo(
				Context.UpdatesManager.ConstructionFace.Invalidated,
				face =>
				{
					if(ActiveHelper != null)
					{
						if (ReferenceEquals(Context.View.Face, face) && face.ContainsRegion(ActiveHelper.Tag))
						{
							ActiveHelper.RefreshActiveRegion(Context.View.Zoom);
						}
					}
				}
				);
			// Runs once at activation, so a region that is already selected gets a helper without
			// waiting for a selection event.
			SelectionChanged();
		}

		private void SelectionChanged()
		{
			SurfaceRegion tag = Context.SelectionManager.GetSelection<SurfaceRegion>();
			// A selection that lies outside this view's face is handled as no selection.
			if (tag != null && Context.View.Face.ContainsRegion(tag))
			{
				// The previous helper is disposed before it is replaced.
				if (ActiveHelper != null)
				{
					ActiveHelper.Dispose();
				}
				ActiveHelper = GetHelper(tag);
				var drawingLayer = ActiveHelper.GetDrawingLayer();
				// The new helper's gizmos go into slot 0 of the composite tool overlay.
				_drawingLayer.SetGizmoLayer(drawingLayer);
			}
			else
			{
				OnDeselected();
			}
		}

		/// <summary>
		/// Does nothing when there is no helper, so calling it again after deselection has no
		/// effect.
		/// </summary>
		private void OnDeselected()
		{
			if (ActiveHelper != null)
			{
				ActiveHelper.Dispose();
				ActiveHelper = null;
				_drawingLayer.SetGizmoLayer(null);
			}
		}

		public override void OnDeactivate()
		{
			if (ActiveHelper != null)
			{
				ActiveHelper.Dispose();				
			}
			// Releases the subscriptions made in OnActivate and clears the selection lock that
			// TryStartEditing sets.
			Handle.UnsubscribeAll();
			Handle.Dispose();
            Context.IsSelectionLocked = false;
		}

		public override void OnMouseDown(ToolMouseEvent e)
		{
			base.OnMouseDown(e);
			if (e.Pressed.Has(MouseButton.Left))
			{
				TryStartEditing(e.World2DPosition);
			}
		}
		
		public override void OnDrag(TouchEvent e)
		{
            base.OnDrag(e);
			
			switch (e.Phase)
			{
				case TouchPhase2.Start:
					if(TryStartEditing(e.World2DPosition))
					{
						// A successful start sets IsOneFingerOffsetLocked for the length of the
						// drag; End clears it whatever the outcome.
						Context.IsOneFingerOffsetLocked = true;
					}
					break;
				case TouchPhase2.Move:
					if (ActiveHelper != null && ActiveHelper.IsTransforming)
					{
						TryEditRegion(e.World2DPosition);
					}
					break;
				case TouchPhase2.End:
					TryEndEditing(e.World2DPosition);
					Context.IsOneFingerOffsetLocked = false;
					break;
			}
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);
			// Only the left button ends a drag, in line with OnMouseDown, which starts one only on
			// the left button.
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			TryEndEditing(e.World2DPosition);
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			base.OnMouseMove(e);

			if (ActiveHelper == null)
			{
				return;
			}
			if (ActiveHelper.IsTransforming)
			{
				TryEditRegion(e.World2DPosition);
			}
		}

		/// <summary>
		/// An edge drag with a line from the helper constrains movement to that line, and a
		/// rotation turns the pointer around the region's transform offset. Any other case moves
		/// freely. An edge drag with no line falls through to the rotation check.
		/// </summary>
		protected override ISnapMovementProvider GetSnapMovementProvider(PointEventPosition mousePosition)
		{
			RegionEditHelperBase helperBase = ActiveHelper;
			if (helperBase != null)
			{
				if (helperBase.MovingEdge)
				{
					LineN<Float2> line = helperBase.GetMovingLine();
					if (line != null)
					{
						return new AlongLineMovementProvider(line.Start, line.Direction);
					}
				}
				if (helperBase.Rotating)
				{
				    Float2 position = new Float2((float)helperBase.Tag.Transform.OffsetX, (float)ActiveHelper.Tag.Transform.OffsetY);
					return new RotatingMovementProvider(position, mousePosition.World2DPosition.ToNativeUnits());
				}
			}
			return new FreeMovementProvider();
		}

		protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
		{
			return ActiveHelper.GetSnappingPoints(mousePosition.World2DPosition);
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _drawingLayer;
		}

		/// <summary>
		/// Passes each move to the helper. Only the offsetting state makes a command during the
		/// drag, and that command is applied with Do and not committed; other transforms are
		/// committed once in TryEndEditing.
		/// </summary>
		private void TryEditRegion(Distance2 mousePosition)
		{
			var region = Context.SelectionManager.GetSelection<SurfaceRegion>();
			if (region != null && ActiveHelper != null && ActiveHelper.IsTransforming)
			{
				var state = ActiveHelper.OnMouseMove(mousePosition);
				
				if (state == TransformState.Offseting)
				{
					// The new offset is the region's starting offset plus the helper's tile
					// offset, e.g. a starting offset of (10, 0) with a tile offset of (5, 5) gives
					// (15, 5).
					var command = new SetRegionOffsetPointCommand(Context.View.Face, region, region.StartingPointOffset + ActiveHelper.TileOffset);
					Context.CommandsAcceptor.Do(command);
				}
			}
		}

		private void TryEndEditing(Distance2 mousePosition)
		{
			var region = Context.SelectionManager.GetSelection<SurfaceRegion>();
			if (region != null && ActiveHelper != null && ActiveHelper.IsTransforming)
			{
				var result = ActiveHelper.TryEndDragTransforming(mousePosition);
				
				// A None result means no transform completed, so nothing is committed.
				if (result == TransformState.None)
				{
					return;
				}
				var transform = ActiveHelper.GetResultTransformDelta();
			    CommandBase command;
				// Offset drags commit a final offset command; every other transform commits the
				// helper's transform delta as a single RegionEditCommand.
				if (result != TransformState.Offseting)
				{
                    command = new RegionEditCommand(Context.View.Face, region, transform);
			    }
                else
			    {    
                    command = new SetRegionOffsetPointCommand(Context.View.Face, region, region.StartingPointOffset + ActiveHelper.TileOffset);
                }
                // Restores what TryStartEditing changed: the selection lock, snapping and simple
                // drawing mode. The region is shown again unless this was an offset drag, which
                // never hid it.
                Context.CommandsAcceptor.DoAndCommit(command);
				Context.IsSelectionLocked = false;
				Snap = false;
				Context.View.SimpleDrawingMode = false;
				if (result != TransformState.Offseting)
				{
					Context.View.UnhideRegion(region);
				}
			}
		}

		/// <summary>
		/// Returns true only when the helper begins a drag transform at the pointer. Otherwise a
		/// click on a pin gizmo moves the tiling start point to that pin in one committed command
		/// and still returns false, so no drag state is set.
		/// </summary>
		private bool TryStartEditing(Distance2 mousePosition)
		{
			var region = Context.SelectionManager.GetSelection<SurfaceRegion>();
			if (region != null && ActiveHelper != null)
			{
				if (ActiveHelper.TryStartDragTransforming(Context.View.HitTestResults2D, mousePosition))
				{
					// The region is hidden during move, resize and rotate drags but stays visible
					// while its tile offset is dragged.
					if (!ActiveHelper.Offsetting)
					{
						Context.View.HideRegion(region);
					}
					Snap = true;
					Context.IsSelectionLocked = true;
					Context.View.SimpleDrawingMode = true;
					return true;
				}

				TilingRegionKeyPointParameters pin;
				if (ActiveHelper.IsOverPinGizmo(Context.View.HitTestResults2D, out pin))
				{
					Float2 offset;
					// The offset is relative to the region's transform offset: a pin at (120, 80)
					// native units on a region placed at (100, 50) gives (20, 30).
					offset = pin.WorldSpaceStartingPoint.
						ToNativeUnits() - region.Transform.Offset.ToWebPlannerVector();
				    var command = new SetRegionOffsetPointCommand(Context.View.Face, region, Distance2.FromNativeUnits(offset));
				    Context.CommandsAcceptor.DoAndCommit(command);
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Composite overlay with fixed slots: 0 holds the gizmos, 1 the dimensions and 2 the
		/// tool's own drawing.
		/// </summary>
		private class ToolDrawingLayer : CompositeDrawingLayer2D
		{
		    public ToolDrawingLayer()
		    {
		    }

		    public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				this[1] = layer;
			}

			public void SetGizmoLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				this[0] = layer;
			}

			public void SetToolLayer(IDrawingLayer<IUiAdapterShape> drawingLayer)
			{
				this[2] = drawingLayer;
			}
		}

		/// <summary>
		/// Chooses the edit helper for a region. The face's background region gets a background
		/// helper and any other region gets a rectangular one, for empty, tiled and textured
		/// regions alike.
		/// </summary>
		private class HelperFactory : ISurfaceRegionVisitor
		{
			private readonly TwoD.RegionView.RegionView _view;
			public RegionEditHelperBase Result;

			public HelperFactory(TwoD.RegionView.RegionView view)
			{
				_view = view;
			}

			#region ISurfaceRegionVisitor Members

			public void Visit(EmptyRegion region)
			{
				if (ReferenceEquals(_view.Face.BackgroundRegion, region))
				{
					Result = new BackgroundEmptyRegionEditHelper(_view.Face, region, _view);
				}
				else
				{
					Result = new RectangularEmptyRegionEditHelper(_view.Face, region, _view);
				}
			}

			public void Visit(TiledSurfaceRegion region)
			{
				if (ReferenceEquals(_view.Face.BackgroundRegion, region))
				{
					Result = new BackgroundTileRegionEditHelper(_view.Face, region, _view);
				}
				else
				{
					Result = new RectangularTileRegionEditHelper(_view.Face, region, _view);
				}
			}

			public void Visit(TexturedSurfaceRegion region)
			{
				if (ReferenceEquals(_view.Face.BackgroundRegion, region))
				{
					Result = new BackgroundTexturedRegionEditHelper(_view.Face, region, _view);
				}
				else
				{
					Result = new RectangularTexturedRegionEditHelper(_view.Face, region, _view);
				}
			}
			#endregion
		}
	}
}
