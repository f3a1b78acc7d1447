/*
 * Lets the user edit walls on a 2D floor plan by dragging either the selected wall or one of its
 * end knots, with mouse or touch. A press picks what to move from the current hover (a knot first,
 * otherwise the hovered wall but only if it is the selected one), then locks selection and turns
 * snapping on. Each move builds a command from the offset since the last applied position and
 * applies it with Do; release applies a final command with DoAndCommit, or just commits.
 * WallConstraint checks can veto an offset, and orthogonal mode, set from bus events, switches to
 * the orthogonal move calculations. While active, it keeps two knot thumbs for the selected wall
 * and length and angle dimensions around it, rebuilt on selection, wall, knot and zoom changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Constraints.Helpers;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
    /// <summary>
    /// State lives in the _storedHovered* and _storedMoving* fields: the hovered ones follow the
    /// pointer, and the moving ones hold what a press grabbed until release.
    /// </summary>
    public class WallEditBehavior: ToolBehaviorBase2D<FloorView>
    {
        public WallEditBehavior()
        {
            // Snapping starts off and is on only while something is being moved; the press and
            // release handlers set it from MovingSomething.
            Snap = false;

            _drawingLayer = new ToolDrawingLayer();

            // Walls attached to the moved item are excluded so the dragged geometry does not snap
            // onto itself; the delegate reads the moving state each time it is invoked, so the
            // exclusion follows the current drag.
            RegisterSnapping(new WallSnappingFactory(() => Context.Framework.Room.Walls.Except(GetMovingWalls(), ReferenceEqualityComparer<Wall>.Instance)));
            // Knots are snap targets only while a knot is being dragged, and the dragged knot
            // itself is left out; during a wall move, or with nothing moving, the list is empty.
            RegisterSnapping(
                new WallKnotSnappingFactory(
                    () => IsMovingWallKnot
                        ? Context.Framework.Room.EnumerateKnots().Except(_storedMovingKnot)
                        : Enumerable.Empty<WallKnot>()));
            RegisterSnapping(new GridSnappingFactory());
            // Murals bound to any of the moving walls are left out as snap targets.
            RegisterSnapping(new MuralSnappingFactory(delegate
            {
                var boundMurals = GetMovingWalls().GetBoundChildren<Mural>(Context.Framework.Room);
                return Context.Framework.Room.Murals.Except(boundMurals, ReferenceEqualityComparer<Mural>.Instance);
            }));
        }

        /// <summary>
        /// Pulls the bool carried by an OrthogonalModeChangeEvent out of bus events in OnEvent.
        /// </summary>
        private readonly ItemCarrierMatcher<IEvent, OrthogonalModeChangeEvent, bool> _orthogonalModeEventCarrierMatcher = new ItemCarrierMatcher<IEvent, OrthogonalModeChangeEvent, bool>();

        /// <summary>
        /// When true, moves, constraint checks, snapping points and wall length edits use their
        /// orthogonal variants.
        /// </summary>
        public bool OrthogonalMode { get; set; }

        private bool IsMovingWall { get { return _storedMovingWall != null; } }
        private bool IsMovingWallKnot { get { return _storedMovingKnot != null; } }
        /// <summary>
        /// Both moving fields are set only by a press and cleared on release, and the press uses
        /// else-if, so at most one of them is set at a time.
        /// </summary>
        private bool MovingSomething { get { return IsMovingWall || IsMovingWallKnot; } }

        /// <summary>
        /// The returned constraint recomputes the candidate offset the way GetMoveCommand does:
        /// delta in native units is converted to Distance2, added to the mouse position, and
        /// _startPoint, the last applied position rather than the press point, is subtracted. It
        /// then asks WallConstraint whether that offset is blocked for the moving wall or knot;
        /// with nothing moving it reports no constraint.
        /// </summary>
        public override IConstraint GetConstraint(PointEventPosition mousePosition)
        {
            var linkedConstraint = new LambdaConstraint((delta)=>false,
                delta =>
                {
                    var newPosition = (Distance2.FromNativeUnits(delta) + mousePosition.World2DPosition) - _startPoint;
                    // With a wall moving, the knot field is null, so only one of the two checks
                    // can apply.
                    if (_storedMovingWall != null
                        && WallConstraint.IsConstrainedWall(_room, _storedMovingWall, newPosition, OrthogonalMode))
                    {
                        return true;
                    }

                    if (_storedMovingKnot != null &&
                        WallConstraint.IsConstrainedKnot(_room, _storedMovingKnot, newPosition, OrthogonalMode))
                        return true;

                    return false;
                });

            return linkedConstraint;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // The room is cached here and used by the constraint and move-command code until the
            // next activation.
            _room = Context.Framework.Room;

            // When a knot changes, all dimensions are refreshed, but thumbs are rebuilt only if
            // that knot is an end of the selected wall, since thumbs are drawn only for those two
            // knots.
            Context.UpdatesManager.WallKnot.Invalidated.SubscribeTo(this, knot =>
            {
                var selectedWall = Context.SelectionManager.GetSelection<Wall>();
                _wallDimensionsLayerHelper.Update();
                _wallAngleDimensionsLayerHelper.Update();

                if (selectedWall != null && (ReferenceEquals(selectedWall.StartKnot, knot) || ReferenceEquals(selectedWall.EndKnot, knot)))
                    RecreateThumbs();
            });

            // Any added or removed knot rebuilds the thumbs, as the selected wall's ends may have
            // changed.
            Context.UpdatesManager.WallKnot.Added.SubscribeTo(this, wall => RecreateThumbs());
            Context.UpdatesManager.WallKnot.Removed.SubscribeTo(this, OnWallKnotRemoved);

            Context.UpdatesManager.Wall.Added.SubscribeTo(this, OnWallAdded);
            Context.UpdatesManager.Wall.Removed.SubscribeTo(this, OnWallRemoved);

            Context.SelectionManager.SelectionChanged.SubscribeTo(this, OnSelectionChanged);

            // Thumb size is derived from zoom, so a zoom change recreates them at the new scale.
            Context.View.ZoomChanged.SubscribeTo(this, t => RecreateThumbs());

            // The helpers build their shapes through GetDimensionParameters and
            // GetAngleDimensionParameters, and their layers go into child slots 2 and 3 of the
            // tool overlay.
            _wallDimensionsLayerHelper = new DimensionsLayerHelper<Wall>(Context.View, GetDimensionParameters);
            _drawingLayer.SetWallDimensionsLayer(_wallDimensionsLayerHelper.GetDrawingLayer());

            _wallAngleDimensionsLayerHelper = new AngleDimensionsLayerHelper<WallKnot2>(Context.View, GetAngleDimensionParameters);
            _drawingLayer.SetWallAngleDimensionsLayer(_wallAngleDimensionsLayerHelper.GetDrawingLayer());

            // Initial state: the selected wall and every wall attached to it get length
            // dimensions, and angle dimensions come from CreateAngleDimensions.
            var selectedWall = Context.SelectionManager.GetSelection<Wall>();
            RecreateThumbs();
            if (selectedWall != null)
            {
                _wallDimensionsLayerHelper.Add(selectedWall);
                foreach (var wall in selectedWall.GetAttachedWalls())
                {
                    _wallDimensionsLayerHelper.Add(wall);
                }
            }
            CreateAngleDimensions();
        }

        public override void OnDeactivate()
        {
            base.OnDeactivate();
            // The helpers are created anew on each activation, so disposing them here pairs with
            // OnActivate.
            _wallDimensionsLayerHelper.Dispose();
            _wallAngleDimensionsLayerHelper.Dispose();
        }

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);

            var selection = Context.SelectionManager.GetSelection<Wall>();
            // Without a selected wall the drag is ignored in every phase.
            if (selection == null) return;
            if (e.Phase == TouchPhase2.Start)
            {
                _startPoint = e.World2DPosition;
                // Hover is refreshed at the touch point so the grab uses what is under the finger
                // now, not what was hovered earlier.
                RefreshHover();
                // A hovered knot wins over a wall; a wall is grabbed only when it is the selected
                // wall, so touching another wall starts no move.
                if (_storedHoveredKnot != null)
                {
                    _storedMovingKnot = _storedHoveredKnot;
                }
                else if (_storedHoveredWall != null
                    && ReferenceEquals(_storedHoveredWall, Context.SelectionManager.GetSelection<Wall>()))
                {
                    _storedMovingWall = _storedHoveredWall;
                }

                // Every time when we start moving some stuff around
                // We want to lock selection, snapping and one finger offset changing
                Context.IsSelectionLocked = MovingSomething;
                Context.IsOneFingerOffsetLocked = MovingSomething;
                Snap = MovingSomething;

                // Roofing stays hidden for the whole move and is shown again on release.
                if (MovingSomething)
                    Context.View.HideRoofing();
                return;
            }
            if (e.Phase == TouchPhase2.Move)
            {
                // Move steps use the snapped position, so snapping shapes each intermediate
                // command.
                ProcessMouseMove(e.SnappedPosition);
            }
            else
            {
                // Any phase other than Start and Move ends the drag.
                if (MovingSomething)
                {
                    // dragEnd true lets a released knot join a nearby knot; see
                    // CreateSpecialWallKnotMoveCommand.
                    var command = GetMoveCommand(e.World2DPosition, true);
                    if (command != null)
                    {
                        Context.CommandsAcceptor.DoAndCommit(command);
                    }
                    else
                    {
                        // If the final position yields no command, for example because it is
                        // constrained, Commit still finalizes the moves already applied with Do
                        // during the drag.
                        Context.CommandsAcceptor.Commit();
                    }
                    // Clearing both fields makes MovingSomething false, so the lines below unlock
                    // selection and offset and turn snapping off.
                    _storedMovingWall = null;
                    _storedMovingKnot = null;
                    Context.View.ShowRoofing();
                }
                RefreshHover();

                Snap = MovingSomething;

                // Every time when we stop moving some stuff around
                // We want to unlock selection, snapping and one finger offset changing
                Context.IsSelectionLocked = MovingSomething;
                Context.IsOneFingerOffsetLocked = MovingSomething;
            }
        }

        public override void OnEvent(IEvent busEvent)
        {
            bool result;
            // Events other than the orthogonal mode change are ignored.
            if (_orthogonalModeEventCarrierMatcher.TryMatch(busEvent, out result))
            {
                OrthogonalMode = result;
            }
        }

        public override void OnMouseDown(ToolMouseEvent e)
        {
            base.OnMouseDown(e);

            // Start point and hover are updated before the button check, so other buttons still
            // refresh hover but never start a move.
            _startPoint = e.World2DPosition;
            RefreshHover();

            if (e.ChangedButton != MouseButton.Left)
                return;

            if (_storedHoveredKnot != null)
            {
                _storedMovingKnot = _storedHoveredKnot;
            }
            else if (_storedHoveredWall != null
                && ReferenceEquals(_storedHoveredWall, Context.SelectionManager.GetSelection<Wall>()))
            {
                _storedMovingWall = _storedHoveredWall;
            }

            // When moving around stuff via mouse, we have to lock selection and snapping
            Context.IsSelectionLocked = MovingSomething;
            Snap = MovingSomething;

            if (MovingSomething)
                Context.View.HideRoofing();
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);
            // A mouse move with nothing grabbed yields no command and only refreshes hover.
            ProcessMouseMove(e.SnappedPosition);
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            // Only a left-button release ends a move, matching the press, which starts one only
            // for the left button.
            if (MovingSomething && e.ChangedButton == MouseButton.Left)
            {
                var command = GetMoveCommand(e.World2DPosition, true);
                if (command != null)
                {
                    Context.CommandsAcceptor.DoAndCommit(command);
                }
                else
                {
                    Context.CommandsAcceptor.Commit();
                }
                _storedMovingWall = null;
                _storedMovingKnot = null;
                Context.View.ShowRoofing();
            }
            // Hover is refreshed after the final move so the next press sees what is under the
            // pointer now.
            RefreshHover();
            Snap = MovingSomething;
            // When moving around stuff via mouse, we have to lock selection and snapping
            Context.IsSelectionLocked = MovingSomething;
        }

        /// <summary>
        /// Returns where the moving wall's ends or the moving knot would land at this pointer
        /// position, as the points offered to snapping.
        /// </summary>
        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            // The offset is measured from _startPoint; e.g. with _startPoint (2,0) and the pointer
            // at (3,1), a moving knot at (2,0) yields (3,1).
            var delta = (mousePosition.World2DPosition - _startPoint);
            if (IsMovingWall && !OrthogonalMode)
            {
                return new[]
                {
                    _storedMovingWall.StartKnot.Location + delta,
                    _storedMovingWall.EndKnot.Location + delta,
                };
            }
            // In orthogonal mode both ends go through GetOrthogonalMove; if either returns null,
            // control falls through and, since no knot is moving, no points are returned.
            if (IsMovingWall && OrthogonalMode)
            {
                var start = _storedMovingWall.GetOrthogonalMove(_storedMovingWall.StartKnot, delta);
                var end = _storedMovingWall.GetOrthogonalMove(_storedMovingWall.EndKnot, delta);
                if (start != null && end != null)
                {
                    return new[]
                    {
                        start.Value,
                        end.Value,
                    };
                }
            }

            if (IsMovingWallKnot)
            {
                return new[]
                {
                    _storedMovingKnot.Location + delta,
                };
            }
            return Enumerable.Empty<Distance2>();
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _drawingLayer;
        }

        /// <summary>
        /// Only on release (dragEnd true) does this act: it looks for another knot within
        /// WallKnotAttachEpsilon of the pointer, skipping the moving knot itself. If that knot is a
        /// WallKnot1 and WallConnectionConstraint does not forbid the connection, the result joins
        /// the two knots at the other knot's location; otherwise null lets GetMoveCommand build an
        /// ordinary move.
        /// </summary>
        private JoinKnotsCommand CreateSpecialWallKnotMoveCommand(Distance2 newMousePosition, bool dragEnd)
        {
            WallKnot anotherKnot;
            if (_room.TryGetWallKnotAtLocation(newMousePosition,
                new[] { _storedMovingKnot },
                Settings.WallKnotAttachEpsilon,
                out anotherKnot))
            {
                if (dragEnd)
                {
                    var oneFingerAnotherKnot = anotherKnot as WallKnot1;
                    if (oneFingerAnotherKnot != null
                        && !WallConnectionConstraint.ConstrainKnotConnection(
                            _room, _storedMovingKnot, anotherKnot))
                    {
                        return new JoinKnotsCommand(
                            (WallKnot1)_storedMovingKnot,
                            oneFingerAnotherKnot,
                            oneFingerAnotherKnot.Location);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Produces one length dimension along the wall from its start knot to its end knot, with
        /// zero offset and the length formatted in the current display units.
        /// </summary>
        private IEnumerable<DimensionParameters> GetDimensionParameters(Wall wall)
        {
            var wallLength = wall.Length();
            var wallLengthString = DistanceFormatter.GetCurrentUnitsDimensionString(wallLength, false);
            var parameters = new DimensionParameters(
                DimensionType.BareBottom,
                wallLengthString,
                wall.StartKnot.Location,
                wall.EndKnot.Location,
                Distance.Zero,
                Settings.DimensionsColor,
                Settings.DimensionsColor);

            // Editing the label sets the wall length to the new value through the command helper,
            // honouring orthogonal mode; the old value is not used.
            void OnEdited(Distance newDistance, Distance oldDistance)
            {
                CommandBuildHelper.TryBuildAndCommitSetWallLengthCommand(wall, Context.Framework, newDistance, OrthogonalMode);
            };

            parameters.OnEdited = OnEdited;

            return new[] { parameters };
        }

        /// <summary>
        /// Produces one angle dimension at the knot between the direction of NextWall and the
        /// reversed direction of PreviousWall.
        /// </summary>
        private IEnumerable<AngleDimensionParameters> GetAngleDimensionParameters(WallKnot2 wallKnot)
        {
            var firstDir = wallKnot.NextWall.GetDirection();
            var secondDir = wallKnot.PreviousWall.GetDirection() * -1.0f;
            var first = firstDir.GetAngle(Float2.UnitY);
            var second = secondDir.GetAngle(Float2.UnitY);
            // Both angles against +Y are shifted by 180 and wrapped by 360, and s is lifted by 360
            // when below f so that s - f is not negative. E.g. f = 30 and s = 10 gives s = 370 and
            // a label of 340; f = 10 and s = 100 gives 90.
            var f = ((first.ToDegrees() + 180.0f) % 360.0f);
            var s = ((second.ToDegrees() + 180.0f) % 360.0f);

            if (s < f)
            {
                s = s + 360.0f;
            }
            // The label is rounded to whole degrees and formatted with the invariant culture.
            var parameters = new AngleDimensionParameters(
                System.MathF.Round(s - f, 0).ToString(CultureInfo.InvariantCulture),
                wallKnot.Location,
                firstDir,
                secondDir,
                Distance.Zero,
                true,
                Settings.DimensionsColor,
                Settings.DimensionsColor);
            
            return new[] { parameters };
        }

        /// <summary>
        /// Builds the command that moves the grabbed wall or knot to newMousePosition, or returns
        /// null when nothing is moving or WallConstraint blocks the offset. On success _startPoint
        /// advances to newMousePosition, so each command carries only the step since the last
        /// applied one; a blocked step leaves _startPoint alone and the offset keeps growing until
        /// an allowed position is reached. E.g. press at (0,0), move to (1,0) applies 1, then
        /// (1.5,0) applies 0.5.
        /// </summary>
        private CommandBase GetMoveCommand(Distance2 newMousePosition, bool dragEnd)
        {
            var delta = (newMousePosition - _startPoint);
            var deltaNotModified = delta;

            if (_storedMovingWall != null)
            {
                if (WallConstraint.IsConstrainedWall(_room,
                    _storedMovingWall, delta, OrthogonalMode))
                {
                    return null;
                }

                // _startPoint advances only after the constraint check passes; delta was already
                // captured above, so the command still uses the full step.
                _startPoint = newMousePosition;
                if (OrthogonalMode)
                {
                    var start = _storedMovingWall.GetOrthogonalMove(_storedMovingWall.StartKnot, delta);
                    var end = _storedMovingWall.GetOrthogonalMove(_storedMovingWall.EndKnot, delta);
                    // If GetOrthogonalMove returns null for either end, the move ends with an
                    // InvalidOperationException instead of a command.
                    if (start == null || end == null)
                    {
                        throw new InvalidOperationException("This should not happen!");
                    }
                    return new WallMoveCommand(_storedMovingWall, _room.Floor, _room.Ceiling,
                        start.Value, end.Value);
                }
                else
                {
                    // Outside orthogonal mode both ends shift by the same raw offset, so the wall
                    // keeps its length and direction.
                    return new WallMoveCommand(_storedMovingWall, _room.Floor, _room.Ceiling,
                        _storedMovingWall.StartKnot.Location + deltaNotModified,
                        _storedMovingWall.EndKnot.Location + deltaNotModified);
                }
            }
            if (_storedMovingKnot != null)
            {
                if (WallConstraint.IsConstrainedKnot(
                    _room, _storedMovingKnot, delta, OrthogonalMode))
                {
                    return null;
                }

                _startPoint = newMousePosition;

                // The join check runs before the ordinary move, so on release a knot dropped onto
                // a joinable knot merges with it instead of moving.
                var joinKnotsCommand = CreateSpecialWallKnotMoveCommand(newMousePosition, dragEnd);
                if (joinKnotsCommand != null)
                {
                    return joinKnotsCommand;
                }
                if (OrthogonalMode)
                {
                    // Orthogonal knot moves are handed to the helper with the step offset.
                    return OrthoWallMoveHelper.GetOrthogonalMoveCommand(_room, _storedMovingKnot, delta);
                }

                // leftWall is the wall starting at the knot and rightWall the wall ending there;
                // SingleOrDefault throws if more than one wall matches.
                var leftWall = _storedMovingKnot.GetWalls().SingleOrDefault(t => ReferenceEquals(t.StartKnot, _storedMovingKnot));
                var rightWall = _storedMovingKnot.GetWalls().SingleOrDefault(t => ReferenceEquals(t.EndKnot, _storedMovingKnot));

                var startLocation = Distance2.Zero;
                var endLocation = Distance2.Zero;
                Wall selectedWall = null;
                if (leftWall != null)
                {
                    // The wall starting at the knot gets the pointer as its new start and keeps
                    // its end.
                    startLocation = newMousePosition;
                    endLocation = leftWall.EndKnot.Location;
                    selectedWall = leftWall;
                }

                // When both walls exist this branch runs last and wins, so the command moves the
                // wall ending at the knot, putting its end on the pointer.
                if (rightWall != null)
                {
                    startLocation = rightWall.StartKnot.Location;
                    endLocation = newMousePosition;
                    selectedWall = rightWall;
                }

                // The knot lands directly at newMousePosition rather than being shifted by delta.
                return new WallMoveCommand(selectedWall, _room.Floor, _room.Ceiling, startLocation, endLocation);
            }

            return null;
        }

        /// <summary>
        /// Feeds the snapping exclusions set up in the constructor: for a knot, the walls meeting
        /// at it; for a wall, the walls at both of its knots, concatenated.
        /// </summary>
        private IEnumerable<Wall> GetMovingWalls()
        {
            if (IsMovingWallKnot)
                return _storedMovingKnot.GetWalls();

            if (IsMovingWall)
            {
                var walls = _storedMovingWall.StartKnot.GetWalls();
                var anotherWalls = _storedMovingWall.EndKnot.GetWalls();
                return walls.Concat(anotherWalls);
            }
            return Enumerable.Empty<Wall>();
        }

        /// <summary>
        /// Rebuilds all dimensions for the new selection: the selected wall's length, angle
        /// dimensions on each WallKnot2 end and on the far knot of the wall beyond that end, and
        /// the lengths of the next and previous walls. Unlike activation, attached walls are not
        /// added wholesale.
        /// </summary>
        private void OnSelectionChanged()
        {
            _wallDimensionsLayerHelper.Clear();
            _wallAngleDimensionsLayerHelper.Clear();

            var selectedWall = Context.SelectionManager.GetSelection<Wall>();
            RecreateThumbs();
            if (selectedWall != null)
            {
                _wallDimensionsLayerHelper.Add(selectedWall);

                if (selectedWall.StartKnot is WallKnot2 startKnot)
                {
                    _wallAngleDimensionsLayerHelper.Add(startKnot);
                    // The neighbouring wall across this knot is followed to its other end, so the
                    // angles at both ends of that wall are shown.
                    var wall = startKnot.GetAnotherWall(selectedWall);
                    var knot = wall.GetAnotherKnot(startKnot) as WallKnot2;
                    if (knot != null)
                    {
                        _wallAngleDimensionsLayerHelper.Add(knot);
                    }
                }
                if (selectedWall.EndKnot is WallKnot2 endKnot)
                {
                    _wallAngleDimensionsLayerHelper.Add(endKnot);
                    var wall = endKnot.GetAnotherWall(selectedWall);
                    var knot = wall.GetAnotherKnot(endKnot) as WallKnot2;
                    if (knot != null)
                    {
                        _wallAngleDimensionsLayerHelper.Add(knot);
                    }
                }
                var nextWall = selectedWall.NextWall();
                var previousWall = selectedWall.PreviousWall();
                if (nextWall != null)
                {
                    _wallDimensionsLayerHelper.Add(nextWall);
                }
                if (previousWall != null)
                {
                    _wallDimensionsLayerHelper.Add(previousWall);
                }
            }
        }

        private void OnWallKnotRemoved(WallKnot knot)
        {
            RecreateThumbs();
        }

        /// <summary>
        /// Rebuilds only the angle dimensions, using the same knot walk as OnSelectionChanged;
        /// length dimensions are left as they are.
        /// </summary>
        private void CreateAngleDimensions()
        {
            _wallAngleDimensionsLayerHelper.Clear();

            var selectedWall = Context.SelectionManager.GetSelection<Wall>();
            
            if (selectedWall != null)
            {

                if (selectedWall.StartKnot is WallKnot2 startKnot)
                {
                    _wallAngleDimensionsLayerHelper.Add(startKnot);
                    var wall = startKnot.GetAnotherWall(selectedWall);
                    var knot = wall.GetAnotherKnot(startKnot) as WallKnot2;
                    if (knot != null)
                    {
                        _wallAngleDimensionsLayerHelper.Add(knot);
                    }
                }
                if (selectedWall.EndKnot is WallKnot2 endKnot)
                {
                    _wallAngleDimensionsLayerHelper.Add(endKnot);
                    var wall = endKnot.GetAnotherWall(selectedWall);
                    var knot = wall.GetAnotherKnot(endKnot) as WallKnot2;
                    if (knot != null)
                    {
                        _wallAngleDimensionsLayerHelper.Add(knot);
                    }
                }

            }
        }

        private void OnWallAdded(Wall wall)
        {
            RecreateThumbs();
            CreateAngleDimensions();
        }

        private void OnWallRemoved(Wall wall)
        {
            RecreateThumbs();

            // Length dimensions are cleared only when the removed wall is the hovered one.
            if (ReferenceEquals(_storedHoveredWall, wall))
            {
                _wallDimensionsLayerHelper.Clear();
            }
            CreateAngleDimensions();
        }

        /// <summary>
        /// Each step is applied with Do and not committed, so the drag stays one pending change
        /// until release commits it.
        /// </summary>
        private void ProcessMouseMove(PointEventPosition e)
        {
            var newMousePosition = e.World2DPosition;
            var command = GetMoveCommand(newMousePosition, false);
            if (command != null)
            {
                Context.CommandsAcceptor.Do(command);
            }
            else
            {
                // Hover is refreshed only when nothing is moving, so a blocked step does not
                // change what is grabbed.
                if (!MovingSomething)
                {
                    RefreshHover();
                }
            }
        }

        private void RecreateThumbs()
        {
            var wall = Context.SelectionManager.GetSelection<Wall>();
            _drawingLayer.RecreateThumbs(wall, Context.View.Zoom);
        }

        /// <summary>
        /// Sets at most one of the two hovered fields from the latest hit test. Knots count only
        /// while a wall is selected, since knot thumbs exist only then; otherwise the last hit
        /// result counts if it is a wall, and anything else clears both.
        /// </summary>
        private void RefreshHover()
        {
            var selectedWall = Context.SelectionManager.GetSelection<Wall>();

            if (selectedWall != null)
            {
                var wallKnots = Context.View.HitTestResults2D.GetSingle<WallKnot>();
                if (wallKnots != null)
                {
                    _storedHoveredKnot = wallKnots.DatamodelItem;
                    _storedHoveredWall = null;
                    return;
                }
            }

            var lastHitResult = Context.View.HitTestResults2D.LastOrDefault();
            if (lastHitResult != null)
            {
                _storedHoveredWall = lastHitResult.DatamodelItem as Wall;
                if (_storedHoveredWall != null)
                {
                    _storedHoveredKnot = null;
                    return;
                }
            }

            _storedHoveredKnot = null;
            _storedHoveredWall = null;
        }

        /// <summary>
        /// Composite overlay: the thumb layer sits at child index 0, wall length dimensions at 2
        /// and angle dimensions at 3.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer2D
        {
            private readonly SimpleDrawingLayer2D _toolDrawingLayer = new SimpleDrawingLayer2D("wall edit");

            private UiAdapterShape<PolygonShape> _endKnotThumb;
            private UiAdapterShape<PolygonShape> _statKnotThumb;

            public ToolDrawingLayer()
            {
                Name = "wall edit behavior";
                AddChildNode(0, _toolDrawingLayer);
            }

            /// <summary>
            /// Creates both knot thumbs once and later updates their tags and paths in place, so
            /// the shapes stay in the layer across selection and zoom changes. Only the start thumb
            /// is tested for presence; both are added and removed together, so it stands for the
            /// pair. A null wall removes them.
            /// </summary>
            public void RecreateThumbs(Wall wall, float zoom)
            {
                if (wall != null)
                {
                    if (!_toolDrawingLayer.Items.Contains(_statKnotThumb))
                    {
                        // The thumb path is built around the knot location with a side size taken
                        // from the zoom.
                        var polygonShape = new PolygonShape
                        {
                            Path = WallDrawer.CreateWallKnotShapePath(
                                wall.StartKnot.Location.ToNativeUnits(),
                                WallDrawer.GetWallKnotSideSize(zoom).ToNativeUnits()),
                            Brush = new Brush(Settings.WallKnotGizmoFillColor),
                            Pen =
                                new Pen(Settings.WallKnotGizmoStrokeColor,
                                    Settings.WallKnotGizmoStrokeThickness)
                        };
                        // The tags mark the shape as a gizmo for this knot and make it pickable
                        // for the knot within WallKnotPickTolerance.
                        var item = new UiAdapterShape<PolygonShape>(polygonShape,
                            ZIndexHint.Gizmo,
                            new WallknotGizmoTag(wall.StartKnot),
                            new PickableShapeTag(wall.StartKnot, Settings.WallKnotPickTolerance, 0f));

                        _toolDrawingLayer.AddItem(item);

                        _statKnotThumb = item;

                        polygonShape = new PolygonShape
                        {
                            Path = WallDrawer.CreateWallKnotShapePath(
                                wall.EndKnot.Location.ToNativeUnits(),
                                WallDrawer.GetWallKnotSideSize(zoom).ToNativeUnits()),
                            Brush = new Brush(Settings.WallKnotGizmoFillColor),
                            Pen = new Pen(
                                Settings.WallKnotGizmoStrokeColor,
                                Settings.WallKnotGizmoStrokeThickness)
                        };
                        item = new UiAdapterShape<PolygonShape>(
                            polygonShape,
                            ZIndexHint.Gizmo,
                            new WallknotGizmoTag(wall.EndKnot),
                            new PickableShapeTag(wall.EndKnot, Settings.WallKnotPickTolerance, 0f));

                        _toolDrawingLayer.AddItem(item);

                        _endKnotThumb = item;
                    }
                    else
                    {
                        // Tags are replaced as well as paths, because the selected wall, and thus
                        // its knots, may differ from the one the thumbs were built for.
                        _statKnotThumb.UpdateTags(
                            new WallknotGizmoTag(wall.StartKnot),
                            new PickableShapeTag(wall.StartKnot, Settings.WallKnotPickTolerance, 0f));
                        _statKnotThumb.Shape.Path = WallDrawer.CreateWallKnotShapePath(
                            wall.StartKnot.Location.ToNativeUnits(),
                            WallDrawer.GetWallKnotSideSize(zoom).ToNativeUnits());

                        _endKnotThumb.UpdateTags(
                            new WallknotGizmoTag(wall.EndKnot),
                            new PickableShapeTag(wall.EndKnot, Settings.WallKnotPickTolerance, 0f));
                        _endKnotThumb.Shape.Path = WallDrawer.CreateWallKnotShapePath(
                            wall.EndKnot.Location.ToNativeUnits(),
                            WallDrawer.GetWallKnotSideSize(zoom).ToNativeUnits());
                    }
                }
                else
                {
                    if (_toolDrawingLayer.Items.Contains(_statKnotThumb))
                    {
                        _toolDrawingLayer.RemoveItem(_statKnotThumb);
                        _toolDrawingLayer.RemoveItem(_endKnotThumb);
                    }
                }
            }

            public void SetWallDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                // Each activation creates new dimension helpers and stores their layers in these
                // slots again.
                this[2] = layer;
            }

            public void SetWallAngleDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[3] = layer;
            }
        }

        private readonly ToolDrawingLayer _drawingLayer;
        private Room _room;
        /// <summary>
        /// Anchor for offsets: the press point at first, then the position of the last applied
        /// move.
        /// </summary>
        private Distance2 _startPoint;

        /// <summary>
        /// Hovered items follow the pointer via RefreshHover; moving items are copied from them on
        /// press and cleared on release.
        /// </summary>
        private WallKnot _storedHoveredKnot;
        private Wall _storedHoveredWall;

        private WallKnot _storedMovingKnot;
        private Wall _storedMovingWall;

        private DimensionsLayerHelper<Wall> _wallDimensionsLayerHelper;
        private AngleDimensionsLayerHelper<WallKnot2> _wallAngleDimensionsLayerHelper;
    }
}
