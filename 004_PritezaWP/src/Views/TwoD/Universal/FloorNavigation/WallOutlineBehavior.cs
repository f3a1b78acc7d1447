/*
 * Draws an outline for every wall of the current room on a tool overlay layer and keeps it in step
 * with room, wall and zoom events. On activation the behavior subscribes to those events and
 * builds outlines from the room's walls. Each handler keeps `_outlinedWalls` and the nested
 * layer's per-wall shape dictionary holding the same walls. Mouse moves redo hover highlighting
 * from the view's hit-test results unless selection is locked. The nested layer gives each wall
 * four polygons: two strips along its faces and two end caps. It recomputes their geometry from
 * the zoom so the stroke keeps a constant on-screen width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.DataModel.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Universal.FloorNavigation
{
	/// <summary>
	/// The layer is created once in the constructor and returned by `GetToolOverlay`, so its shapes
	/// outlive a single event handler.
	/// </summary>
	public class WallOutlineBehavior<TView> : ToolBehaviorBase2D<TView> where TView : View2DBase<TView>
	{
		private readonly ToolDrawingLayer _drawingLayer;
		/// <summary>
		/// Walls drawn in hover style; each hover update first resets them to the default outline
		/// before choosing new ones.
		/// </summary>
		private readonly List< Wall > _highligtedWalls = new List< Wall >();
		/// <summary>
		/// Must hold exactly the walls that have entries in the layer's dictionary, because
		/// `ZoomChanged` indexes that dictionary for each of them and a missing key throws.
		/// </summary>
		private readonly List< Wall > _outlinedWalls = new List< Wall >();
		private readonly bool _ignoreSelection;
		/// <summary>
		/// Width measured on screen; `UpdateOutline` converts it to world units for the current
		/// zoom.
		/// </summary>
		private readonly Distance _strokeThickness;

		public WallOutlineBehavior( Distance strokeThickness, bool ignoreSelection = false )
		{
			_drawingLayer    = new ToolDrawingLayer();
			_ignoreSelection = ignoreSelection;
            _strokeThickness = strokeThickness;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			if( !_ignoreSelection )
			{
				Context.SelectionManager.SelectionChanged.SubscribeTo( this, OnSelectionChanged );
			}

			// Discards every outline and rebuilds from `Context.Room.Walls` as they stand when the
			// event fires.
			Context.UpdatesManager.RoomInvalidated.SubscribeTo( this,
			                                                    () =>
			                                                    {
				                                                    RebuildOutlines( Context.Room.Walls );
			                                                    } );

			Context.UpdatesManager.Wall.Added.SubscribeTo( this, WallAdded );
			Context.UpdatesManager.Wall.Invalidated.SubscribeTo( this, WallInvalidated );
			Context.UpdatesManager.Wall.Removed.SubscribeTo( this, WallRemoved );
			Context.View.ZoomChanged.SubscribeTo( this, ZoomChanged );

			// Built after subscribing, so walls added from now on arrive through `WallAdded`.
			RebuildOutlines( Context.Room.Walls );

			if( !_ignoreSelection )
			{
				// Applies the current selection at once instead of waiting for the first change
				// event.
				OnSelectionChanged();
			}
		}

		private void OnSelectionChanged()
		{
			// A null result removes the layer's selection outline.
			var selectedWall = Context.SelectionManager.GetSelection< Wall >();

			if( selectedWall != null )
			{
				UpdateSelectionOutline();
			}
			else
			{
				_drawingLayer.RemoveSelectionOutline();
			}
		}

		public override void OnMouseMove( ToolMouseEvent e )
		{
			if( Context.IsSelectionLocked )
			{
				return;
			}

			UpdateHighlightedOutlines();

			if( !_ignoreSelection )
			{
				UpdateSelectionOutline();
			}
		}

		private void UpdateSelectionOutline()
		{
		}

		private void UpdateHighlightedOutlines()
		{
			if( Settings.IsHandHeldDevice )
			{
				return;
			}

			if( Context.IsSelectionLocked )
			{
				return;
			}

			// Restores the previously hovered walls first, so only the walls under the cursor now
			// end up highlighted.
			foreach( var wall in _highligtedWalls )
			{
				_drawingLayer.SetDefaultOutline( wall );
			}

			_highligtedWalls.Clear();

			// A wall knot hit takes priority over a wall hit; every wall returned for the knot's
			// item is highlighted.
			var wallKnot = Context.View.HitTestResults2D.GetSingle< WallKnot >();

			if( wallKnot != null )
			{
				var walls = WallTools.GetWalls( wallKnot.DatamodelItem );

				foreach( var wall in walls )
				{
					// Only room walls have entries in the layer's dictionary, and
					// `SetDefaultOutline` indexes that dictionary on the next update.
					if( Context.Room.Walls.Contains( wall ) == false )
					{
						continue;
					}

					_highligtedWalls.Add( wall );
					_drawingLayer.SetHighlightedOutline( wall );
				}
			}
			else
			{
				var wall = Context.View.HitTestResults2D.GetSingle< Wall >();

				if( wall != null )
				{
					// Highlights the wall only when it is the last, topmost hit result, so a wall
					// lying under another item stays plain.
					bool isTopHit = ReferenceEquals( Context.View.HitTestResults2D.Last().DatamodelItem, wall.DatamodelItem );
					if( isTopHit && Context.Room.Walls.Contains( wall.DatamodelItem ) )
					{
						_highligtedWalls.Add( wall.DatamodelItem );
						_drawingLayer.SetHighlightedOutline( wall.DatamodelItem );
					}
				}
			}
		}

		public override IDrawingLayer< IUiAdapterShape > GetToolOverlay()
		{
			return _drawingLayer;
		}

		private void RebuildOutlines( List< Wall > walls )
		{
			_outlinedWalls.Clear();
			_drawingLayer.ClearAllOutlines();
			// Hovered walls are forgotten too, since their shapes were just removed from the
			// layer.
			_highligtedWalls.Clear();

			foreach( var wall in walls )
			{
				AddWallOutline( wall );
			}
		}

		/// <summary>
		/// `f` is the new zoom; recomputing every outline keeps the stroke at the same screen
		/// width.
		/// </summary>
		private void ZoomChanged( float f )
		{
			foreach( var wall in _outlinedWalls )
			{
				_drawingLayer.UpdateOutline( wall, f, _strokeThickness );
			}
		}

		private void AddWallOutline( Wall wall )
		{
			_outlinedWalls.Add( wall );
			_drawingLayer.AddOutline( wall, Context.View.Zoom, _strokeThickness );
		}

		/// <summary>
		/// `List.Remove` ignores absent walls, but `RemoveOutline` indexes the dictionary, so the
		/// wall must have an outline.
		/// </summary>
		private void WallRemoved( Wall wall )
		{
			_outlinedWalls.Remove( wall );
			_drawingLayer.RemoveOutline( wall );
			_highligtedWalls.Remove( wall );
		}

		/// <summary>
		/// Resets colours first, so the end caps are re-evaluated against the wall's current
		/// neighbours. It then reapplies hover state and recomputes geometry for the wall's current
		/// segments.
		/// </summary>
		private void WallInvalidated( Wall wall )
		{
			_drawingLayer.SetDefaultOutline( wall );

			UpdateHighlightedOutlines();
			UpdateSelectionOutline();

			_drawingLayer.UpdateOutline( wall, Context.View.Zoom, _strokeThickness );
		}

		private void WallAdded( Wall wall )
		{
			AddWallOutline( wall );
		}

		private class ToolDrawingLayer : SimpleDrawingLayer2D
		{
			/// <summary>
			/// Index 0 is the external-face strip, 1 the internal-face strip, 2 the start cap and 3
			/// the end cap; `AddOutline` builds the array in this order.
			/// </summary>
			private readonly Dictionary< Wall, UiAdapterShape< PolygonShape >[] > _wallOutlines =
				new Dictionary< Wall, UiAdapterShape< PolygonShape >[] >();

			/// <summary>
			/// The wall painted in selection style, or null; only one wall holds it at a time.
			/// </summary>
			private Wall _selectedWall;

			public ToolDrawingLayer()
			{
			}

			/// <summary>
			/// `Dictionary.Add` throws if the wall already has an outline, so each wall may be
			/// added once until it is removed or cleared.
			/// </summary>
			public void AddOutline( Wall wall, float zoom, Distance strokeThickness )
			{
				var stShape        = new PolygonShape() { Brush = new Brush( Colors.Black ), Pen = new Pen( Colors.Empty , 0 )};
				var stUiAdapterElm = new UiAdapterShape< PolygonShape >( stShape, ZIndexHint.WallHightlight, new WallOutlineTag() );

				AddItem( stUiAdapterElm );

				var stShape2        = new PolygonShape { Brush = new Brush( Colors.Black ), Pen = new Pen( Colors.Empty , 0 ) };
				var stUiAdapterElm2 = new UiAdapterShape< PolygonShape >( stShape2, ZIndexHint.WallHightlight, new WallOutlineTag() );

				AddItem( stUiAdapterElm2 );

				var fstShape = new PolygonShape();

				// A cap is filled only on a side with no neighbouring wall, so a line is drawn
				// across a free wall end but not across a joint.
				if( wall.GetPreviousWall() == null )
				{
				    fstShape.Brush = new Brush( Colors.Black );
				    fstShape.Pen = new Pen( Colors.Empty , 0);
				}
				else
				{
				    fstShape.Brush = new Brush( Colors.Empty) ;
				    fstShape.Pen = new Pen( Colors.Empty , 0);
				}

				var fstUiAdapterElm = new UiAdapterShape< PolygonShape >( fstShape, ZIndexHint.WallHightlight, new WallOutlineTag() );

				AddItem( fstUiAdapterElm );

				var sndShape = new PolygonShape();

				if( wall.GetNextWall() == null )
				{
				    sndShape.Brush = new Brush( Colors.Black );
				    sndShape.Pen = new Pen( Colors.Empty , 0);
				}
				else
				{
				    sndShape.Brush = new Brush( Colors.Empty );
				    sndShape.Pen = new Pen( Colors.Empty , 0);
				}

				var sndUiAdapterElm = new UiAdapterShape< PolygonShape >( sndShape, ZIndexHint.WallHightlight, new WallOutlineTag() );

				AddItem( sndUiAdapterElm );

				_wallOutlines.Add( wall, new[] {stUiAdapterElm, stUiAdapterElm2, fstUiAdapterElm, sndUiAdapterElm} );

				UpdateOutline( wall, zoom, strokeThickness );
			}

			public void UpdateOutline( Wall wall, float zoom, Distance strokeThickness )
			{
				// World width of the stroke at this zoom, in native units; called `t` below.
				var strokeThicknessInNatives = CoordinateSpaceConverter.ScreenToWorld( strokeThickness, zoom )
				                                                        .ToNativeUnits();

				var outline = _wallOutlines[ wall ];

				var wallInternalSegment = wall.GetInternalSegmentInNativeUnits();
				var wallExternalSegment = wall.GetExternalSegmentInNativeUnits();

				var internalS = wallInternalSegment.Start;
				var internalE = wallInternalSegment.End;

				var externalS = wallExternalSegment.Start;
				var externalE = wallExternalSegment.End;

				// Vector along the start end edge, from the external to the internal face. Scaling
				// by `t`/`Thickness` makes its extent across the wall equal `t` when the faces are
				// `Thickness` apart. Example: thickness 20, `t` 2, edge length 25 gives `nu1` 10,
				// `nu1b` 2.5.
				var intExt1 = internalS - externalS;
				float l1    = Math.Abs(intExt1.Length());

				float nu1  = wall.Thickness.ToNativeUnits() / strokeThicknessInNatives;
				float nu1b = l1                             / nu1;
				intExt1 = intExt1.Normalize() * nu1b;

				var intExt2 = internalE - externalE;
				l1 = Math.Abs(intExt2.Length());

				// Uses the same `nu1` ratio, so the end edge at the wall's end is scaled by the
				// same `t`/`Thickness` factor.
				float nu2  = l1 / nu1;
				intExt2 = intExt2.Normalize() * nu2;

				// Unit direction along the internal face, scaled to length `t`.
				var        iei  = ( internalE - internalS ).Normalize() * strokeThicknessInNatives;
				var        dir1 = intExt1.Normalize();
				var        perp = new Float2( dir1.Y, -dir1.X );
				Angle      angl = dir1.GetAngle( iei );
				float      len  = intExt1.Length();
				var        len2 = len * angl.Sin();
				var        glen = perp.Length() * nu1b;
				// `glen` equals `len`, so `scl2` reduces to 1/sin of the angle between the end
				// edge and the wall direction. Offsetting by `iei`*`scl2` then gives a cap width
				// of `t` measured across the slanted edge. Example: a square end gives 1; a 30°
				// end gives 1/0.5 = 2.
				float      scl2 = glen      / len2;

				var        dir2x = intExt2.Normalize();
				var        perp2 = new Float2( dir2x.Y, -dir2x.X );
				Angle      angl2 = dir2x.GetAngle( iei );
				len = intExt2.Length();
				var        len2x = len * angl2.Sin();
				var        glen2 = perp2.Length() * nu2;
				float      scl3  = glen2 / len2x;

				// Halved so each strip and cap spans ±t/2 around its centre line.
				intExt1 /= 2;
				intExt2 /= 2;

				iei /= 2;

				// Each strip is a quadrilateral centred on its face; it is extended along the end
				// edges so strips and caps meet at the corners.
				outline[ 0 ].Shape.Path = new[] {externalS - intExt1, externalE - intExt2, externalE + intExt2, externalS + intExt1};
				outline[ 1 ].Shape.Path = new[] {internalS + intExt1, internalS - intExt1, internalE - intExt2, internalE + intExt2};
				outline[ 2 ].Shape.Path = new[] {externalS - iei * scl2, externalS + iei * scl2, internalS + iei * scl2, internalS - iei * scl2};
				outline[ 3 ].Shape.Path = new[] {externalE + iei * scl3, externalE - iei * scl3, internalE - iei * scl3, internalE + iei * scl3};
			}

			public void SetHighlightedOutline( Wall wall )
			{
			}

			/// <summary>
			/// Clears any previous selection first, so at most one wall carries the selection
			/// colour; all four shapes take it.
			/// </summary>
			public void SetSelectionOutline( Wall wall, Float4 color )
			{
				if( _selectedWall != null )
				{
					RemoveSelectionOutline();
				}

				_selectedWall = wall;

				foreach( var uic in _wallOutlines[ _selectedWall ] )
				{
					uic.Shape.Brush = new Brush( color );
				}
			}

			public void RemoveSelectionOutline()
			{
				if( _selectedWall != null )
				{
					var arr = _wallOutlines[ _selectedWall ];
					// Face strips return to the construction stroke colour; the caps return to the
					// neighbour rule.
					arr[ 0 ].Shape.Brush = new Brush( Settings.ConstructionStrokeColor );
					arr[ 1 ].Shape.Brush = new Brush( Settings.ConstructionStrokeColor );

					RemoveBetweenWallsHighlits( _selectedWall );

					_selectedWall = null;
				}
			}

			public void SetDefaultOutline( Wall wall )
			{
				var arr = _wallOutlines[ wall ];

				arr[ 0 ].Shape.Brush = new Brush( Colors.Black );
				arr[ 1 ].Shape.Brush = new Brush( Colors.Black );

				// The selected wall keeps both caps filled even at joints; other walls get caps
				// only at free ends.
				if( ReferenceEquals( wall, _selectedWall ) )
				{
					arr[ 2 ].Shape.Brush = new Brush( Colors.Black );
					arr[ 3 ].Shape.Brush = new Brush( Colors.Black );
				}
				else
				{
					RemoveBetweenWallsHighlits( wall );
				}
			}

			public void RemoveOutline( Wall wall )
			{
				// Clearing `_selectedWall` keeps `RemoveSelectionOutline` from indexing a
				// dictionary entry that is about to be removed.
				if( ReferenceEquals( wall, _selectedWall ) )
				{
					_selectedWall = null;
				}

				foreach( var uic in _wallOutlines[ wall ] )
				{
					RemoveItem( uic );
				}

				_wallOutlines.Remove( wall );
			}

			public void ClearAllOutlines()
			{
				foreach( var pair in _wallOutlines )
				{
					RemoveItems( pair.Value );
				}

				_wallOutlines.Clear();
				_selectedWall = null;
			}

			/// <summary>
			/// Fills a cap black where the wall has no previous or next wall, and makes it
			/// transparent otherwise.
			/// </summary>
			private void RemoveBetweenWallsHighlits( Wall wall )
			{
				var arr = _wallOutlines[ wall ];

				if( wall.GetPreviousWall() == null )
				{
					arr[ 2 ].Shape.Brush = new Brush( Colors.Black );
				}
				else
				{
					arr[ 2 ].Shape.Brush = new Brush( Colors.Empty );
				}

				if( wall.GetNextWall() == null )
				{
					arr[ 3 ].Shape.Brush = new Brush( Colors.Black );
				}
				else
				{
					arr[ 3 ].Shape.Brush = new Brush( Colors.Empty );
				}
			}
		}
	}
}
