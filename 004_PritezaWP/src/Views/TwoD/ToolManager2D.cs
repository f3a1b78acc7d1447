/*
 * Coordinates the 2D tool behaviors and their snapping. Each added child contributes snapping
 * factories, whose on/off states are kept per name in a dictionary that can be read, written and
 * restored. Overlays combine each child's drawing layer with a private snapping overlay, whose
 * slot 1 holds the current snap feedback. On each pointer event, the single child marked for
 * snapping supplies points, a movement provider, factories and a constraint. SnappingSolver2 picks
 * a delta, which is added to the pointer position before the view converts the result back to a
 * world position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD
{
    public class ToolManager2D<TView> : ToolManager<TView, ToolBehaviorBase2D<TView>>, IToolManager2D
        where TView : View2DBase<TView>
    {
        /// <summary>
        /// Holds every factory of every added child, in order of registration.
        /// </summary>
        readonly List<ISnappingFactory> _snappings = new List<ISnappingFactory>();

        EntityHighlightBehaviorBase<TView> _entityHighlightBehavior;
        /// <summary>
        /// Enabled state per switch name; OnChildAdded applies these stored states to the switches.
        /// </summary>
        private readonly Dictionary<string, bool> _snappingStates = new Dictionary<string, bool>();

        CompositeDrawingLayer2D _snappingOverlay;

        public ToolManager2D(params ToolBehaviorBase2D<TView>[] children) : base(children)
        {
            PrematureInit();
            _entityHighlightBehavior = new EntityHighlightBehaviorBase<TView>();
        }


        /// <summary>
        /// Hides the base member and is readable only in this class, where OnChildAdded uses it to
        /// choose between disabling every switch and applying the stored states.
        /// </summary>
        public new bool GlobalSnappingState { private get; set; }

        /// <summary>
        /// Factories are grouped by Name, so one switch toggles all factories that share that name.
        /// </summary>
        public IEnumerable<ISnappingSwitch> GetSnappingSwitches() => _snappings.GroupBy(t => t.Name)
            .Select(t => new CompositeSnappingSwitch(t.Key, t.Cast<ISnappingSwitch>())).Cast<ISnappingSwitch>()
            .ToList();

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by the caller alter the stored
        /// states.
        /// </summary>
        public Dictionary<string, bool> GetCurrentSnappingStates()
        {
            return _snappingStates;
        }

        public void WriteSnappingState(string name, bool state)
        {
            if (_snappingStates.ContainsKey(name))
                _snappingStates[name] = state;
            else
                _snappingStates.Add(name, state);
        }

        /// <summary>
        /// Uses Add, so a name that is already stored throws instead of being overwritten, unlike
        /// WriteSnappingState.
        /// </summary>
        public void RestoreSnappingStates(Dictionary<string, bool> states)
        {
            foreach (var keyValuePair in states)
                _snappingStates.Add(keyValuePair.Key, keyValuePair.Value);
        }

        /// <summary>
        /// Creates the overlay only once; the constructor and OnChildAdded both call it, so the
        /// overlay exists whichever of them runs first.
        /// </summary>
        void PrematureInit()
        {
            if (_snappingOverlay != null)
                return;
            _snappingOverlay = new CompositeDrawingLayer2D("snapping overlay layer");
        }

        public IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            var drawingLayer = new CompositeDrawingLayer2D("tool behaviors layer");
            for (int i = 0; i < Children.Length; ++i)
            {
                // Each child's overlay is keyed by that child's index in Children.
                drawingLayer.AddChildNode(i, Children[i].GetToolOverlay());
            }
            // The snapping overlay is placed after the behavior layer in the combined layer.
            return new CompositeDrawingLayer2D(
                new IDrawingLayer<IUiAdapterShape>[] {drawingLayer, _snappingOverlay}.Enumerate());
        }

        public IDrawingLayer<IUiAdapterShape> GetStaticToolsOverlay()
        {
            var drawingLayer = new CompositeDrawingLayer2D("static tool behaviors layer");
            for (int i = 0; i < StaticBehaviors.Length; ++i)
            {
                drawingLayer.AddChildNode(i, StaticBehaviors[i].GetToolOverlay());
            }
            // Only the direct child nodes are passed on, so the named outer layer is not part of
            // the result.
            return new CompositeDrawingLayer2D(drawingLayer.DirectChildNodes);
        }

        protected override void OnChildAdded(ToolBehaviorBase2D<TView> behaviorBase)
        {
            PrematureInit();
            foreach (var snappingFactory in behaviorBase.GetSnappingFactories())
                RegisterSnapping(snappingFactory);

            // When snapping is globally off, every switch is disabled and the stored states are
            // left as they are. Otherwise each switch takes its stored state, and a name seen for
            // the first time is enabled and recorded as true.
            if (!GlobalSnappingState)
            {
                this.DisableAllSnappings();
            }
            else
            {
                foreach (var factory in GetSnappingSwitches())
                {
                    if (_snappingStates.TryGetValue(factory.Name, out var state))
                        factory.Enabled = state;
                    else
                    {
                        factory.Enabled = true;
                        _snappingStates.Add(factory.Name, factory.Enabled);
                    }
                }
            }
        }

        protected override IEnumerable<ToolBehaviorBase2D<TView>> GetStaticBehaviors(ToolContext<TView> context)
        {
            // Replaces the behavior created in the constructor with the view's own, which may be
            // null; RefreshHighlight allows for that.
            _entityHighlightBehavior = context.View.GetHighlightBehavior();
            if(_entityHighlightBehavior != null)
                return context.View.GetStaticBehaviors().Concat(new ToolBehaviorBase2D<TView>[]{_entityHighlightBehavior}).Cast<ToolBehaviorBase2D<TView>>();
            
            return context.View.GetStaticBehaviors().Cast<ToolBehaviorBase2D<TView>>();

        }

        public override void RefreshHighlight()
        {
            RefreshHitTestFromCache();
            _entityHighlightBehavior?.RefreshCachedHighlight();
        }

        protected override Priteza.WP.Views.Input.PointEventPosition Snap(Priteza.WP.Views.Input.PointEventPosition position)
        {
            using (Measure.Do("snapping", TimeSpan.FromSeconds(1)))
            {
                var view = Context.View;
                return Snap(view.Zoom, position);
            }
        }

        void RegisterSnapping(ISnappingFactory snappingFactory)
        {
            _snappings.Add(snappingFactory);
        }

        protected override void ClearSnappingOverlay()
        {
            // Slot 1 of the snapping overlay carries the feedback layer that Snap sets.
            _snappingOverlay[1] = null;
        }

        PointEventPosition Snap(float scale, PointEventPosition position)
        {
            Distance2 mousePosition = position.World2DPosition;
            var snappingradiusWorld = CoordinateSpaceConverter.WorldToScreen(
                Context.View.GridStep,
                1 / (scale * 4f));
            // For example, with a grid step of 100 native units the converted radius is clamped to
            // 10..100 and then scaled by 1.2, so 50 becomes 60 and 500 becomes 120.
            var snappingRadiusNative = Math.Clamp(snappingradiusWorld.ToNativeUnits(),
                Context.View.GridStep.ToNativeUnits() / 10,
                Context.View.GridStep.ToNativeUnits()) * 1.2f;
            // SingleOrDefault throws if more than one child has Snap set, so at most one behavior
            // may snap at a time.
            var closestBehavior = Children.SingleOrDefault(t => t.Snap);
            if (closestBehavior == null)
            {
                // With no snapping behavior, old feedback is cleared and the position is returned
                // unchanged, without recomputing the world position.
                _snappingOverlay[1] = null;
                return position;
            }
            var snapInfo = closestBehavior.GetSnapInformation(position);
            GlobalWatches.Set(
                "snapping points: ",
                string.Join(", ", snapInfo.Points.Select(t => t.ToString()).ToArray()));
            var snappingInformations = snapInfo.Factories.Where(f => f.Applicable).Select(t => t.GetSnapping());
            var viewPortInfos = this.Context.View.GetViewPortInfo();
            var viewPort = new ViewInformation(Context.View.GridStep,
                Distance2Rectangle.FromPoints(viewPortInfos.ScreenSize.Minimum, viewPortInfos.ScreenSize.Maximum),
                Distance2Rectangle.FromPoints(viewPortInfos.WorkArea.Minimum, viewPortInfos.WorkArea.Maximum)
            );
            // The SelectMany is deferred, so GetSnappingPrimitives runs only when SnapPoints
            // enumerates the primitives in its prefilter.
            var snappingPrimitives = snappingInformations.SelectMany(t => t.GetSnappingPrimitives(viewPort));
            SnappingResult snapping = null;
            // The constraint is optimized once here and is then used by both the fast and the
            // precise checks inside the solver.
            IConstraint snappingConstraint = closestBehavior.GetConstraint(position).OptimizeConstraint();
            snapping = SnappingSolver2.SnapPoints(
                snapInfo.Points,
                snapInfo.MovementProvider,
                snappingPrimitives,
                snappingConstraint,
                snappingRadiusNative);
            var overlay = snapping?.GetFeedback();
            // Null feedback clears slot 1, so a failed snap leaves no stale marker.
            _snappingOverlay[1] = overlay?.GetFeedbackDrawingLayer(Context.View.Zoom);
            // The solver's delta is in native units and is added to the raw pointer position, not
            // to the snap points.
            var snappingPoint = snapping == null
                ? mousePosition
                : (mousePosition + Distance2.FromNativeUnits(snapping.Delta));
            GlobalWatches.Set("snap delta: ", snapping == null ? "empty" : snapping.Delta.ToString());
            // Even without a snap the position goes through CalculateWorldPosition, unlike the
            // early return above.
            return Context.View.CalculateWorldPosition(snappingPoint);
        }
    }
}
