/*
 * Assigns a given grout to tiled surface regions. While the tool is active, one-finger offset and
 * selection are locked. Hovering or dragging highlights the tiled region under the pointer. A tap,
 * a drag end or a mouse up commits a SetTiledRegionGroutCommand for that region, queues the region
 * for selection and pushes a deactivate event carrying it, or null when no tiled region is hit.
 * The highlight is cleared after every assignment attempt.
 */
using Priteza.Geom2D.Shapes;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public class GroutColorAssignBehavior : ToolBehaviorBase2D<RegionView>
	{
		private readonly ToolDrawingLayer _drawingLayer;
		private readonly Grout _newGrout;

		public GroutColorAssignBehavior(Grout newGrout)
		{
			_newGrout = newGrout;
			_drawingLayer = new ToolDrawingLayer();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			Context.IsOneFingerOffsetLocked = true;
			Context.IsSelectionLocked = true;
		}

		public override void OnDeactivate()
		{
			// These locks mirror the ones set in OnActivate, and releasing them here keeps other
			// tools from staying locked.
			Context.IsOneFingerOffsetLocked = false;
			Context.IsSelectionLocked = false;
		}

		public override void OnDrag(TouchEvent e)
		{
			switch (e.Phase)
			{
				case TouchPhase2.Move:
					RefreshHighlights();
					break;

				case TouchPhase2.End:
					AssignJointColor();
					break;
			}
		}

		public override void OnTap(TouchEvent e)
		{
			AssignJointColor();
		}

		public override void OnMouseMove(Input.ToolMouseEvent e)
		{
			base.OnMouseMove(e);
			RefreshHighlights();
		}

		private void RefreshHighlights()
		{
			// Clearing first keeps at most one highlight on screen.
			_drawingLayer.ClearHighlight();
			// Only tiled regions are looked up, so empty or textured regions under the pointer are
			// not highlighted.
			var hovered = Context.View.HitTestResults2D.GetSingle<TiledSurfaceRegion>();
			if (hovered != null)
				_drawingLayer.ShowHighlightRegion(hovered.DatamodelItem);
		}

		public override void OnMouseUp(Input.ToolMouseEvent e)
		{
			AssignJointColor();
		}

		private void AssignJointColor()
		{
			var hovered = Context.View.HitTestResults2D.GetSingle<TiledSurfaceRegion>();
			if (hovered != null)
			{
				var command = new SetTiledRegionGroutCommand(hovered.DatamodelItem, _newGrout);
				// The command is executed and committed in one step, before selection is queued.
				Context.CommandsAcceptor.DoAndCommit(command);

				Context.Framework.SelectionManager.QueueForSelection(hovered.DatamodelItem);
				PushEvent(new CrossBehaviorInteractionEvents.GroutColorAssignBehaviorDeactivateEvent(hovered.DatamodelItem));
			}
			else
			{
				// A miss still deactivates the tool, with no region attached.
				PushEvent(new CrossBehaviorInteractionEvents.GroutColorAssignBehaviorDeactivateEvent(null));
			}
			_drawingLayer.ClearHighlight();
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _drawingLayer;
		}

		class ToolDrawingLayer : SimpleDrawingLayer2D
		{
			public ToolDrawingLayer()
			{
			}

			public void ShowHighlightRegion(SurfaceRegion region)
			{
				var shape = new UiAdapterShape<AreaShape>(new AreaShape()
				{
					Area = region.FinalArea,
					Pen = new Pen(Settings.RegionAssignPreviewColor),
					Brush = new Brush(Settings.RegionAssignPreviewColor)
				},
										Drawing.Shapes.ZIndexHint.Gizmo, new JointPlacementRegionHighlightTag());

				AddItem(shape);
			}

			public void ClearHighlight()
			{
				// Removes every shape on this overlay.
				Clear();
			}
		}
	}
}
