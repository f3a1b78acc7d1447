/*
 * Replaces an existing surface region with a new one built by the tool's factory, reusing clones
 * of the hit region's original area and transform. Mouse moves and drag moves preview the region
 * under the pointer. Tiled results show grid lines, and textured results show a filled highlight.
 * The preview is rebuilt only when the hovered region changes. Tap, drag end or mouse up replace
 * every hit surface region, run a tiling optimization, announce the new region and queue it for
 * selection. Activation captures the view's face and locks selection and one-finger offset until
 * deactivation.
 */
using System.Linq;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public class RegionAssignBehavior : ToolBehaviorBase2D<RegionView>
	{
		private readonly PreviewDrawingLayer _drawingLayer;
		private readonly RegionFactory _regionFactory;
		/// <summary>
		/// Captured at activation; CreateRegion compares hits against its background region and
		/// passes it to both commands, so input before activation has no face to use.
		/// </summary>
		private ConstructionFace _face;
		/// <summary>
		/// Compared by reference so the preview is not rebuilt while the pointer stays over the
		/// same region.
		/// </summary>
		private SurfaceRegion _hoveredRegion;

		public RegionAssignBehavior(RegionFactory factory)
		{
			_drawingLayer = new PreviewDrawingLayer();
			_regionFactory = factory;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			_face = Context.View.Face;
			Context.IsSelectionLocked = true;
			Context.IsOneFingerOffsetLocked = true;
		}

		public override void OnDeactivate()
		{
			base.OnDeactivate();

			Context.IsSelectionLocked = false;
			Context.IsOneFingerOffsetLocked = false;
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			CreateRegionPreview();
		}

		public override void OnDrag(TouchEvent e)
		{
			if (e.Phase == TouchPhase2.Move)
			{
				CreateRegionPreview();
			}
			else if (e.Phase == TouchPhase2.End)
			{
				CreateRegion();
			}
		}

		public override void OnTap(TouchEvent e)
		{
			CreateRegion();
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);
			CreateRegion();
		}

		private void CreateRegionPreview()
		{
			var hits = Context.View.HitTestResults2D.GetObjects<SurfaceRegion>();

			// Only the last hit drives the preview, although CreateRegion acts on every hit.
			var lastRegion = hits.LastOrDefault();
			if (lastRegion != null)
			{
				var newRegion = lastRegion.DatamodelItem;
				if (!ReferenceEquals(_hoveredRegion, newRegion))
				{
					// This factory region is used here only to choose the preview style and to
					// supply the tiling for the grid; the hovered region itself is unchanged.
					var target = _regionFactory.MakeRegion(newRegion.OriginalArea.Clone(), newRegion.Transform.Clone());

					_drawingLayer.RemovePreviews();
					if (target is TiledSurfaceRegion)
					{
						// The grid comes from the factory region's tiling schema, laid over the
						// hovered region's final area.
						_drawingLayer.DrawPreviewTiles((TiledSurfaceRegion)target, newRegion);
					}
					else if (target is TexturedSurfaceRegion)
					{
						// Other region kinds get no preview, yet the hovered region is still
						// recorded, so the empty preview is not recomputed on each move.
						_drawingLayer.DrawRegionHighlight(newRegion);
					}
					_hoveredRegion = newRegion;
				}
			}
			else
			{
				// Clearing the hovered region means re-entering the same region rebuilds its
				// preview.
				_drawingLayer.RemovePreviews();
				_hoveredRegion = null;
			}
		}
		private void CreateRegion()
		{
			foreach (var hitM in Context.View.HitTestResults2D)
			{
				var surfaceRegion = hitM.DatamodelItem as SurfaceRegion;
				if (surfaceRegion != null)
				{
					var castSurfaceRegion = surfaceRegion;
					// Records whether the replaced region was the face's background so the replace
					// command receives that state.
					bool previousWasBackground = ReferenceEquals(castSurfaceRegion, _face.BackgroundRegion);

					var parameterRegion = _regionFactory.MakeRegion(castSurfaceRegion.OriginalArea.Clone(), castSurfaceRegion.Transform.Clone());

					var cmd = new ReplaceRegionCommand(castSurfaceRegion, parameterRegion, _face, previousWasBackground);
					var cmdOptimize = new OptimizeTilingCommand(parameterRegion, _face, Context.Room);

					// The replace runs with Do, and the optimization then runs with DoAndCommit on
					// the new region.
					Context.CommandsAcceptor.Do(cmd);
					Context.CommandsAcceptor.DoAndCommit(cmdOptimize);

					PushEvent(new CrossBehaviorInteractionEvents.RegionAssignBehaviorDeactivateEvent(parameterRegion));
					Context.SelectionManager.QueueForSelection(parameterRegion);
				}
			}
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _drawingLayer;
		}

		private class PreviewDrawingLayer : SimpleDrawingLayer2D
		{
			/// <summary>
			/// Tracks only the shapes this layer added, so RemovePreviews can remove exactly those
			/// and start empty.
			/// </summary>
			private readonly System.Collections.Generic.List<IUiAdapterShape> _previewShapes = new System.Collections.Generic.List<IUiAdapterShape>();

			public void DrawPreviewTiles(TiledSurfaceRegion source, SurfaceRegion target)
			{
				// Each returned item becomes a two-point line; the transform offsets are passed as
				// millimetres together with the rotation angle and starting point offset.
				var points = source.TilingSchema.CalculateGrid(target.FinalArea, (float)source.Transform.Angle, source.StartingPointOffset, GalmeRel.Measurements.Distance2.FromMM((float)source.Transform.OffsetX, (float)source.Transform.OffsetY));
				foreach (var item in points)
				{
					var path = new Drawing.Shapes.Path
					{
						Points = new[] { item.Start, item.End },
						Pen = new Pen(Settings.TilePreviewGridColor)
					};

					var shape = new UiAdapterShape<Drawing.Shapes.Path>(path, ZIndexHint.Region, new RegionGridView());
					_previewShapes.Add(shape);

					AddItem(shape);
				}
			}

			public void DrawRegionHighlight(SurfaceRegion target)
			{
				var highlight = new AreaShape
				{
					Area = target.FinalArea.Clone(),
					Pen = new Pen(Shared.Colors.Black),
					Brush = new Brush(Settings.RegionAssignPreviewColor)
				};

				var uiShape = new UiAdapterShape<AreaShape>(highlight, ZIndexHint.Region, new RegionCreationPreviewTag());
				_previewShapes.Add(uiShape);
				AddItem(uiShape);
			}

			public void RemovePreviews()
			{
				foreach (var shape in _previewShapes)
				{
					RemoveItem(shape);
				}

				_previewShapes.Clear();
			}
		}
	}
}
