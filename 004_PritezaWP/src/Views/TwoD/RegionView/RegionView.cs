/*
 * Displays the regions of one construction face. Each region is drawn as a filled polygon; a tiled
 * region also gets its tiles, or grid lines in simple drawing mode. A lining layer supplied by an
 * IRegionLining is shown as well. MakeViewDrawingLayer builds a composite layer with numbered
 * slots for the region shapes and the lining. The constructor then wires face, region, wall, room
 * and selection events, which redraw single regions, redraw the whole face, or clear it. Setting
 * Face clears and redraws; SetFace also updates FaceOwner and the lining, and raises FaceChanged.
 * AddRegion skips hidden regions and draws the selected region with its highlight polygon instead
 * of the normal one.
 */
using System;
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.RegionView.Behaviors;
using Priteza.WP.Views.TwoD.RegionView.Linings;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.RegionView
{
    public class RegionView : View2DBase<RegionView>
    {
        /// <summary>
        /// Receives the face owner on every SetFace; its event subscriptions are disposed in
        /// Deactivate.
        /// </summary>
        private readonly IRegionLining _lining;
        /// <summary>
        /// Created in MakeViewDrawingLayer and holds the region layer in slot 0 and the lining
        /// layer in slot 2.
        /// </summary>
        private RegionDrawingLayer _compositeLayer;
        private ConstructionFace _face;
        /// <summary>
        /// Not cleared when Face changes, so hidden regions stay hidden across face switches until
        /// UnhideRegion or UnhideAllRegions.
        /// </summary>
        private readonly List<SurfaceRegion> _hiddenRegions = new List<SurfaceRegion>();
        /// <summary>
        /// Compared by reference in AddRegion to choose the highlight polygon; it is updated on
        /// every selection change.
        /// </summary>
        private SurfaceRegion _selectedRegion;
        private RegionViewDrawingLayer _shapeDrawingLayer;

        public RegionView(Framework framework, IUiAdapter uiAdapter, IRegionLining lining)
            : base(framework, uiAdapter)
        {
            _lining = lining;
            // Relies on _compositeLayer already existing, which requires MakeViewDrawingLayer to
            // have run before this point; otherwise this dereferences null.
            _compositeLayer.SetLiningLayer(lining.GetDrawingLayer());
            // Invalidation of any other face is ignored; the shown face is redrawn in full.
            AddSubscription(UpdatesManager.ConstructionFace.Invalidated.Subscribe(WeakEventHandle, (t) =>
                {
                    if (ReferenceEquals(t, Face))
                    {
                        RefreshRegions();
                    }
                }));
            // Only a visible region of the shown face is redrawn, and only that one region, not
            // the whole face.
            AddSubscription(UpdatesManager.Region.Invalidated.Subscribe(WeakEventHandle, (t) =>
                {
                    if (Face != null && Face.ContainsRegion(t) && !_hiddenRegions.Contains(t))
                    {
                        RefreshRegion(t);
                    }
                }));
            AddSubscription(UpdatesManager.Wall.Removed.Subscribe(WeakEventHandle, WallRemoved));
            AddSubscription(UpdatesManager.RoomInvalidated.Subscribe(WeakEventHandle,
                                                                     () =>
                                                                     {
                                                                         // If the owner is still in the room, the face is
                                                                         // redrawn. Otherwise the layer is cleared and both
                                                                         // Face and FaceOwner are reset, without raising
                                                                         // FaceChanged.
                                                                         if (framework.Room.Contains(FaceOwner))
                                                                         {
                                                                             RefreshRegions();
                                                                         }
                                                                         else
                                                                         {
                                                                             _shapeDrawingLayer.ClearLayer();
                                                                             FaceOwner = null;
                                                                             Face = null;
                                                                         }
                                                                     }));
            AddSubscription(framework.SelectionManager.SelectionChanged.Subscribe(WeakEventHandle, () =>
                {
                    var wall = framework.SelectionManager.GetSelection<Wall>();
                    // A selected wall switches the face only while the owner is not a Floor, and
                    // the view is then framed on the new face.
                    if (wall != null && !(FaceOwner is Floor))
                    {
                        SetFace(wall.FrontFace, wall);
                        ZoomOffsetHelper.FrameAll(this, framework.Animator, true, 1.2f);

                    }
                    // SetFace above drew with the previous selection, so the new selection is
                    // stored and the face is redrawn again; the selection may be null.
                    var selectedRegion = framework.SelectionManager.GetSelection<SurfaceRegion>();
                    _selectedRegion = selectedRegion;
                    RefreshRegions();
                }));
            // Face is still null here, so this only primes the highlight for the first SetFace.
            _selectedRegion = framework.SelectionManager.GetSelection<SurfaceRegion>();
        }

        public ConstructionFace Face
        {
            get { return _face; }
            // Every assignment clears the view first. Null leaves it empty; a face draws all its
            // regions and refreshes the tool highlight.
            private set
            {
                ClearView();
                _face = value;
                if (_face == null)
                {
                    return;
                }
                AddRegions();
                ToolManager.RefreshHighlight();
            }
        }

        public object FaceOwner { get; private set; }

        public event Action FaceChanged;

        /// <summary>
        /// Face is set and drawn before FaceOwner, the lining and FaceChanged are updated, so
        /// FaceChanged listeners see both values already in place.
        /// </summary>
        public void SetFace(ConstructionFace face, object faceOwner)
        {
            Face = face;
            FaceOwner = faceOwner;
            _lining.UpdateOwner(faceOwner);
            if (FaceChanged != null)
            {
                FaceChanged();
            }
        }

        /// <summary>
        /// Face must be non-null. Regions of other faces are ignored, and the background region
        /// throws. The region must currently be drawn, because RemoveRegionPolygon indexes the
        /// layer's map; hiding the same region twice throws KeyNotFoundException.
        /// </summary>
        public void HideRegion(SurfaceRegion region)
        {
            if (Face.ContainsRegion(region))
            {
                if (ReferenceEquals(Face.BackgroundRegion, region))
                {
                    throw new InvalidOperationException("Can't hide background region!");
                }
                _hiddenRegions.Add(region);
                _shapeDrawingLayer.RemoveRegionPolygon(region);
            }
        }

        /// <summary>
        /// Throws for a region that is not in the list. List.Remove drops only the first
        /// occurrence, so a region added twice is still skipped by AddRegion.
        /// </summary>
        public void UnhideRegion(SurfaceRegion region)
        {
            if (_hiddenRegions.Contains(region))
            {
                _hiddenRegions.Remove(region);
                AddRegion(region);
            }
            else
            {
                throw new InvalidOperationException("Region is not hidden!");
            }
        }

        public void UnhideAllRegions()
        {
            _hiddenRegions.Clear();
            RefreshRegions();
        }

        /// <summary>
        /// Regions are rebuilt only when the value actually changes, because BuildTiles chooses
        /// between tiles and grid lines by this flag.
        /// </summary>
        public override bool SimpleDrawingMode
        {
            get { return base.SimpleDrawingMode; }
            set
            {
                bool wasOn = SimpleDrawingMode;
                base.SimpleDrawingMode = value;
                if (wasOn != value)
                {
                    RefreshRegions();
                }
            }
        }

        /// <summary>
        /// Lining events are released before the base view deactivates.
        /// </summary>
        public override void Deactivate()
        {
            _lining.DisposeEvents();
            base.Deactivate();
        }

        /// <summary>
        /// Clears the view when the owning wall is removed or the room is empty. _face is assigned
        /// directly, so the setter's highlight refresh is skipped and FaceChanged is not raised.
        /// </summary>
        private void WallRemoved(Wall wall)
        {
            if (ReferenceEquals(FaceOwner, wall) || Framework.Room.IsEmpty())
            {
                _face = null;
                FaceOwner = null;
                ClearView();
            }
        }

        private void RemoveRegions()
        {
            _shapeDrawingLayer.ClearLayer();
        }

        /// <summary>
        /// The background region is drawn first, then Face.Regions in enumeration order.
        /// </summary>
        private void AddRegions()
        {
            if (Face != null)
            {
                AddRegion(Face.BackgroundRegion);
                foreach (var surfaceRegion in Face.Regions)
                {
                    AddRegion(surfaceRegion);
                }
            }
        }

        /// <summary>
        /// The polygon must be constructed before BuildTiles, because the layer creates the
        /// region's shape list there and tiles and lines are appended to it.
        /// </summary>
        private void AddRegion(SurfaceRegion region)
        {
            if (_hiddenRegions.Contains(region))
            {
                return;
            }
            if (ReferenceEquals(region, _selectedRegion))
            {
                _shapeDrawingLayer.SetSelectedRegion(region);
            }
            else
            {
                _shapeDrawingLayer.ConstructRegionPolygon(region);
            }

            var tiledRegion = region as TiledSurfaceRegion;
            if (tiledRegion != null)
            {
                BuildTiles(tiledRegion);
            }
        }

        /// <summary>
        /// Removes the region's polygon together with its tiles or lines, then draws it again with
        /// the current selection and drawing mode.
        /// </summary>
        private void RefreshRegion(SurfaceRegion region)
        {
            // Assumes the region is currently drawn; the caller skips hidden regions.
            _shapeDrawingLayer.RemoveRegionPolygon(region);
            AddRegion(region);
        }


        private void ClearView()
        {
            RemoveRegions();
        }

        /// <summary>
        /// A full rebuild; hidden regions stay hidden and the selected region gets its highlight.
        /// </summary>
        private void RefreshRegions()
        {
            RemoveRegions();
            AddRegions();
        }

        /// <summary>
        /// In full mode each tile type of the schema is laid out over FinalArea using the region
        /// angle, the starting-point offset and the transform offset (taken as millimetres), and
        /// each placed tile becomes one shape. In simple mode only the grid lines of the same
        /// layout are drawn.
        /// </summary>
        private void BuildTiles(TiledSurfaceRegion region)
        {
            if (!SimpleDrawingMode)
            {
                foreach (var tile in region.TilingSchema.Tiles)
                {
                    var nativeTilesPositions =
                        region.TilingSchema.CalculateTiles(tile, region.FinalArea, (float)region.Transform.Angle,
                                                           region.StartingPointOffset,
                                                           Distance2.FromMM((float)region.Transform.OffsetX,
                                                                            (float)region.Transform.OffsetY),
                                                           false);
                    foreach (var nativeTilesPosition in nativeTilesPositions)
                    {
                        _shapeDrawingLayer.ConstructTile(region, nativeTilesPosition.Tile);
                    }
                }
            }
            else
            {
                var nativeGridLines = region.TilingSchema.CalculateGrid(region.FinalArea,
                                                                        (float)region.Transform.Angle,
                                                                        region.StartingPointOffset,
                                                                        Distance2.FromMM((float)region.Transform.OffsetX, 
                                                                        (float)region.Transform.OffsetY));
                foreach (var line in nativeGridLines)
                {
                    _shapeDrawingLayer.ConstructLine(region, line.Start, line.End);
                }
            }
        }

        public override IEnumerable<ToolBehaviorBase<RegionView>> GetStaticBehaviors()
        {
            yield return new Universal.WallFloor.EntitySelectBehavior2D<RegionView>();
            yield return new ZoomOffsetBehavior<RegionView>();
            yield return new WallSwitchingBehavior();
            yield return new NavigationViewWallHighlightBehavior();
        }

        /// <summary>
        /// The identity space, with the origin at zero and unit X and Y axes, so face coordinates
        /// are used as view coordinates unchanged.
        /// </summary>
        public override CoordinateSpace2d GetCoordinateSpace()
        {
            return new CoordinateSpace2d(Distance3.Zero, new Float3(1, 0, 0), new Float3(0, 1, 0));
        }

        internal override GridDrawingLayer GetGridDrawingLayer()
        {
            return new GridDrawingLayer(Settings.LargeGridColorRegionView, Settings.SmallGridColorRegionView);
        }

        /// <summary>
        /// Creates the region shape layer with per-type pick tolerances and puts it in slot 0; the
        /// lining slot is filled later by the constructor.
        /// </summary>
        protected override IDrawingLayer<IUiAdapterShape> MakeViewDrawingLayer()
        {
            _compositeLayer = new RegionDrawingLayer();
            _shapeDrawingLayer = new RegionViewDrawingLayer(this,
                                                            new ToleranceSet(Settings.RoofBevelPickTolerance, Settings.WallPickTolerance,
                                                                             Settings.BlockPickTolerance,
                                                                             Settings.AperturePickTolerance, Settings.SaniPickTolerance,
                                                                             Settings.RegionPickTolerance),
                                                            "Region view drawing layer");
            _compositeLayer.SetRegionLayer(_shapeDrawingLayer);
            return _compositeLayer;
        }

        /// <summary>
        /// The setters write fixed indexes of the composite: regions at 0, outline at 1 and lining
        /// at 2.
        /// </summary>
        class RegionDrawingLayer : CompositeDrawingLayer2D
        {
            public RegionDrawingLayer()
            {
            }

            public void SetRegionLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[0] = layer;
            }

            public void SetOutlineLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[1] = layer;
            }

            public void SetLiningLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[2] = layer;
            }
        }

        /// <summary>
        /// Sorts the passed list in place with the Z-height comparer, then returns a copy as an
        /// array.
        /// </summary>
        protected override HitTestResult2D[] SortHitTestResult(System.Collections.Generic.List<HitTestResult2D> unsortedHitTest)
        {
            var comparer = new HitTestResultZHeightComparer();
            unsortedHitTest.Sort(comparer);
            return unsortedHitTest.ToArray();
        }

        public override EntityHighlightBehaviorBase<RegionView> GetHighlightBehavior()
        {
            return new Behaviors.EntityHighlightBehavior();
        }
    }
}
