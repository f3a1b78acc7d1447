/*
 * Lets the user move and rotate the selected item of type T in the 3D view through an on-screen
 * manipulator drawn in the tool overlay. On activation it subscribes to selection, object
 * invalidation and removal, and camera events, so the manipulator stays placed at the selection
 * and sized by camera distance. A mouse-down or drag start grabs a manipulator element and
 * snapshots the object's position. Later pointer moves pass through EditBoxObject, which runs the
 * transform helper and issues a subclass-built command for each step. Release runs an optional
 * bind command and commits. Subclasses supply the position lookup and the commands.
 */
using System;
using Alpha;
using GalmeRel;
using GalmeRel._2d.Shapes2;
using static GalmeRel.Intersect;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.TwoD.Constraints;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
    public abstract class BoxObjectMovementBehaviorBase<T> : ToolBehaviorBase3D where T : class, IPickableItem
    {
        /// <summary>
        /// Composite layer whose slot 0 holds the manipulator's drawing layer; clearing the slot
        /// hides the manipulator without replacing the overlay object.
        /// </summary>
        class ToolDrawingLayer : CompositeDrawingLayer3D
        {
            public ToolDrawingLayer(): base() {}

            public void SetManipulatorLayer(IDrawingLayer<SceneObject> manipulatorLayer) => this[0] = manipulatorLayer;

            public void RemoveManipulatorLayer() => this[0] = null;
        }

        private readonly ToolDrawingLayer _drawingLayer;
        /// <summary>
        /// Direction reported by the manipulator at grab time; GetPosition multiplies each
        /// camera-relative axis by it, so it decides which axes a drag can move.
        /// </summary>
        private Float3 _currentMovementDirection;
        /// <summary>
        /// World point where the manipulator was grabbed; rotation measures angles from the
        /// object's start location toward this point.
        /// </summary>
        private Distance3 _grabPosition;
        private BoxObjectPositionInfo _info;
        /// <summary>
        /// Requested location accumulated over a drag, starting at the object's location at grab
        /// time; its Z is clamped by GetContainedHeight on every step.
        /// </summary>
        private Distance3 _location;
        private View3DBoxObjectManipulator _manipulator;
        /// <summary>
        /// Horizontal plane through the grab point; pick rays are intersected with it while
        /// rotating.
        /// </summary>
        private Plane _plane;
        /// <summary>
        /// Last pointer position in 2D world units; each move's delta is taken against it.
        /// </summary>
        private Distance2 _prevMousePosition;
        private T _selection;
        /// <summary>
        /// Clone of the object's position taken at grab time; its location advances as the
        /// transform helper accepts moves, and its values go into each move command.
        /// </summary>
        private BoxObjectPositionInfo _startedTransformPosition;
        private TransformState _state;
        private BoxObjectTransformHelper3D _transformHelper;

        protected BoxObjectMovementBehaviorBase() : base()
        {
            _drawingLayer = new ToolDrawingLayer();
            _state = TransformState.None;
        }

        public override void OnDeactivate()
        {
            Handle.UnsubscribeAll();
            Handle.Dispose();
        }

        protected abstract BoxObjectPositionInfo GetObjectPosition(T boxObject);

        protected abstract CompositeCommand MakeObjectMoveResizeCommand(Distance3 position, Distance3 scale,
            Angle zAngle, T item);

        private T GetSelection()
        {
            return Context.Framework.SelectionManager.GetSelection<T>();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
                                                                
            // Created once per activation with the listed elements and a zero scale;
            // UpdateSelection sets the real transform once a selection exists.
            _manipulator = new View3DBoxObjectManipulator(
                View3DBoxObjectManipulator.ManipulatorElement.X |
                View3DBoxObjectManipulator.ManipulatorElement.Y |
                View3DBoxObjectManipulator.ManipulatorElement.Z |
                View3DBoxObjectManipulator.ManipulatorElement.XY |
                View3DBoxObjectManipulator.ManipulatorElement.ZR,
                Angle.Zero,
                Float3.Zero);

            this.SubscribeTo(Context.Framework.SelectionManager.SelectionChanged,
                new Action(UpdateSelection));

            // Invalidations and camera changes only reposition and rescale the manipulator,
            // because its scale depends on the camera distance.
            this.SubscribeTo(Context.UpdatesManager.RoomObject.Invalidated,
                (RoomObject t) => { UpdateManipulator(); });

            this.SubscribeTo(Context.UpdatesManager.Mural.Invalidated,
                (Mural t) => { UpdateManipulator(); });

            this.SubscribeTo(Context.UpdatesManager.Mural.Removed, new Action<Mural>(ObjectRemoved));

            this.SubscribeTo(Context.UpdatesManager.RoomObject.Removed, new Action<RoomObject>(ObjectRemoved));

            this.SubscribeTo(Context.View.Camera.OnLocationChanged,
                (Float3 t) => { UpdateManipulator(); });

            this.SubscribeTo(Context.View.Camera.OnPanChanged,
                (Angle t) => { UpdateManipulator(); });

            this.SubscribeTo(Context.View.Camera.OnTiltChanged,
                (Angle t) => { UpdateManipulator(); });

            // Shows the manipulator at once if an item is already selected when the tool
            // activates.
            UpdateSelection();
        }

        private void UpdateManipulator()
        {
            var sel = GetSelection();
            if (sel == null)
            {
                return;
            }
            
            var objectPosition = GetObjectPosition(sel).Location.ToNativeUnits();
            
            _manipulator.SetTransform(objectPosition, GetManipulatorScale(objectPosition));
        }

        /// <summary>
        /// Reacts only when the removed object is the held selection. If a transform was under way,
        /// it clears the input locks and commits, so an interrupted drag still ends in a commit.
        /// </summary>
        private void ObjectRemoved(object obj)
        {
            if (ReferenceEquals(_selection, obj))
            {
                _selection = null;
                _drawingLayer.RemoveManipulatorLayer();
                _transformHelper = null;
                if (_state != TransformState.None)
                {
                    _state = TransformState.None;
                    Context.IsSelectionLocked = false;
                    Context.IsOneFingerOffsetLocked = false;
                    _manipulator.Unhighlight();
                    Context.CommandsAcceptor.Commit();
                }
            }
        }

        private void UpdateSelection()
        {
            var selection = GetSelection();
            if (selection != null)
            {
                _selection = selection;
                var objectPosition = GetObjectPosition(selection);
                // A fresh transform helper is made for each new selection and bound to the current
                // room.
                _transformHelper = new BoxObjectTransformHelper3D(Context.Room);
                
                _drawingLayer.SetManipulatorLayer(_manipulator.GetDrawingLayer());
                var objectLocation = objectPosition.Location.ToNativeUnits();
                _manipulator.SetTransform(objectLocation, GetManipulatorScale(objectLocation));
            }
            else
            {
                _selection = null;
                _transformHelper = null;
                _drawingLayer.RemoveManipulatorLayer();
            }
        }

        /// <summary>
        /// Scale grows linearly with camera distance, which keeps the manipulator at a similar
        /// on-screen size; a camera 20000 native units away gives 2 on each axis.
        /// </summary>
        private Float3 GetManipulatorScale(Float3 manipulatorPosition)
        {
            var distance = (Context.View.Camera.Location - manipulatorPosition).Length();

            return new Float3(distance / 10000f);
        }

        /// <summary>
        /// Keeps the requested height at or above half the object's Z scale. For example, a Z scale
        /// of 2 m and a requested height of 0.5 m returns 1 m. Subclasses may override this.
        /// </summary>
        protected virtual Distance GetContainedHeight(BoxObjectPositionInfo objectTransform, Distance requestedHeight)
        {
            if (requestedHeight < objectTransform.Scale.Z / 2f)
            {
                return objectTransform.Scale.Z / 2f;
            }

            return requestedHeight;
        }

        /// <summary>
        /// Applies one pointer step: it builds a location delta when moving or an angle when
        /// rotating, asks the transform helper for the permitted result, moves the manipulator and
        /// issues a move command.
        /// </summary>
        private void EditBoxObject(Distance2 position, Float2 pixelPosition)
        {
            var objectTransform = GetObjectPosition(_selection);
            // Multiplying by 25 gives camera distance / 400, so one unit of pointer movement
            // shifts the object further when the camera is far away.
            var manipulatorScale = GetManipulatorScale(objectTransform.Location.ToNativeUnits()).X * 25;
            var deltaWorldPosition = position - _prevMousePosition;
            var deltaLocation = Distance3.Zero;
            if (_state == TransformState.Moving)
            {
                // Only the Moving state produces a location delta; while rotating, deltaLocation
                // stays zero.
                deltaLocation = GetPosition(_currentMovementDirection, deltaWorldPosition, manipulatorScale);
            }
            
            _location += deltaLocation;
            Distance containedHeight = GetContainedHeight(objectTransform, _location.Z);
            _location = new Distance3(_location.XY(), containedHeight);
            _info.Location = objectTransform.Location;
            // The angle is always rebuilt from the rotation at grab time, not added onto the
            // previous step, so error does not build up over a drag.
            var angle = _startedTransformPosition.Rotation;
            if (_state == TransformState.Rotating)
            {
                var info = _info.Clone();
                var ray = PickHelper.CalculatePickRay(pixelPosition, Context.View.PixelSize, Context.View.Camera);
                if (!ray.RayPlaneIntersection(_plane, out RayHitResult<Float3> result)) return;
                var grabPos = Distance3.FromNativeUnits(result.HitPoint);
                // The reference vector runs from the start location to the grab point and the
                // current vector runs to the ray hit; both are flattened to XY and normalized
                // before they are compared around the Z axis.
                var grabUnitVector = new Float3((_grabPosition - _startedTransformPosition.Location).ToNativeUnits().XY(), 0).Normalize();
                var grabPosUnitVector = new Float3((grabPos - _startedTransformPosition.Location).ToNativeUnits().XY(), 0).Normalize();
                var angleDifference = grabUnitVector.AngleTo(grabPosUnitVector, Float3.UnitZ);
                // Turns a negative difference into its positive equivalent; for example, -30°
                // becomes 330°.
                if (angleDifference.ToDegrees() < 0)
                {
                    angleDifference = Angle.FromDegrees(360 + angleDifference.ToDegrees());
                }
                angle += angleDifference;
                // Wraps the sum into the range below 360°; for example, 300° + 90° = 390° becomes
                // 30°.
                angle = Angle.FromDegrees(angle.ToDegrees() % 360);
                info.Rotation = angle;
                // A rotation that breaks the room's rectangle constraint drops the whole step with
                // no command, and _prevMousePosition is not advanced, so the next delta is
                // measured from the older point.
                if (_state == TransformState.Rotating && RectangleConstraint.IsConstrainedRectangularObjectPosition(Context.Room, info)) return;
            }
            
            _transformHelper.TryTransform(_startedTransformPosition, _location.ToNativeUnits(), angle, true, out Distance2 remainder);
            _info.Rotation = angle;
            // The started position advances by the XY remainder the helper reports plus this
            // step's Z delta, and its height is then clamped again.
            _startedTransformPosition.Location += new Distance3(remainder, deltaLocation.Z);
            _startedTransformPosition.Location = new Distance3(_startedTransformPosition.Location.XY(), containedHeight);
            // Equivalent to setting the previous position to the current one.
            _prevMousePosition += deltaWorldPosition;

            
            _manipulator.SetTransform(_startedTransformPosition.Location.ToNativeUnits(), GetManipulatorScale(_startedTransformPosition.Location.ToNativeUnits()));

            var command = MakeObjectMoveResizeCommand(_startedTransformPosition.Location, _startedTransformPosition.Scale, angle,
                _selection);

            if (command != null)
            {
                Context.CommandsAcceptor.Do(command);
            }
        }

        /// <summary>
        /// Flattens the camera's forward direction to XY and builds the perpendicular right vector.
        /// Pointer Y pushes along the camera's forward direction and also along Z, and pointer X
        /// pushes right; each term is scaled by the grab direction and the given scale.
        /// </summary>
        private Distance3 GetPosition(Float3 direction, Distance2 offset, float scale)
        {
            var cameraDirection = new Float3(Context.View.Camera.ForwardDirection().XY(), 0);
            cameraDirection = cameraDirection.Normalize();
            var rightCameraDirection = new Float3(-cameraDirection.Y, cameraDirection.X, 0);

            var forwardMovementDirection = direction * cameraDirection;
            var forwardOffset = forwardMovementDirection * -offset.Y.ToNativeUnits() * scale;

            var rightMovementDirection = direction * rightCameraDirection;
            var rightOffset = forwardOffset + rightMovementDirection * offset.X.ToNativeUnits() * scale;
            
            var upMovementDirection = direction * Float3.UnitZ;
            var upOffset = rightOffset + upMovementDirection * -offset.Y.ToNativeUnits() * scale;
            
            return Distance3.FromNativeUnits(upOffset);
        }

        public override IDrawingLayer<SceneObject> GetToolOverlay()
        {
            return _drawingLayer;
        }


        public override void OnMouseDown(ToolMouseEvent e)
        {
            base.OnMouseDown(e);
            GrabObject();
        }

        /// <summary>
        /// Grabs only from the idle state with a manipulator and a selection present; a hit test
        /// that finds no manipulator element leaves the tool idle.
        /// </summary>
        void GrabObject()
        {
            if (_state == TransformState.None && _manipulator != null && _selection != null)
            {
                _state = _manipulator.GetTransformState(Context.View.HitTestResults3D,
                    out Float3 direction, out Float3 pos);

                if (_state == TransformState.None)
                {
                    return;
                }

                _currentMovementDirection = direction;
                _manipulator.Highlight();
                Context.IsSelectionLocked = true;
                Context.IsOneFingerOffsetLocked = true;
                
                // Rereads the selection so the snapshot below uses the current item.
                _selection = GetSelection();
                _startedTransformPosition = GetObjectPosition(_selection).Clone();
                _location = _startedTransformPosition.Location;
                _info = _startedTransformPosition.Clone();
                _grabPosition = Distance3.FromNativeUnits(pos);
                _plane = new Plane(_grabPosition.ToNativeUnits(), -Float3.UnitZ);
            }
        }

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);
            
            // The previous position is set before grabbing, so the immediate TryMoveObject sees a
            // zero delta and does nothing.
            if (e.Phase == TouchPhase2.Start)
            {
                _prevMousePosition = e.World2DPosition;

                GrabObject();
                
                TryMoveObject(e.World2DPosition, e.PixelPosition);
            }
            else if (e.Phase == TouchPhase2.Move)
            {
                if (_state == TransformState.None)
                {
                    _manipulator.UpdateManipulatorHighlightElement(Context.View.HitTestResults3D);
                    _manipulator.Highlight();
                }
                else
                {
                    TryMoveObject(e.World2DPosition, e.PixelPosition);
                }
            }
            else if (e.Phase == TouchPhase2.End)
            {
                Context.IsSelectionLocked = false;
                Context.IsOneFingerOffsetLocked = false;
                _manipulator.Unhighlight();
                // Same release handling as OnMouseUp.
                if (_selection != null && _state != TransformState.None)
                {
                    OnEndTransform();
                }

                _state = TransformState.None;
            }
            
            // Updated in every phase, including phases where EditBoxObject has already advanced
            // it.
            _prevMousePosition = e.World2DPosition;
        }
        
       

        private bool TryMoveObject(Distance2 world2DPosition, Float2 pixelPosition)
        {
            var delta = world2DPosition - _prevMousePosition;

            // Ignores idle states and moves shorter than 0.001 native units.
            if (_state == TransformState.None || delta.ToNativeUnits().Length() < 0.001)
            {
                return false;
            }

            EditBoxObject(world2DPosition, pixelPosition);
            
            
            return true;
        }
        
        

        /// <summary>
        /// Runs the subclass's optional bind command, invalidates the object so listeners refresh,
        /// then commits the commands issued during the transform.
        /// </summary>
        private void OnEndTransform()
        {
            var command = MakeObjectBindCommand(_selection);
            if (command != null)
            {
                Context.CommandsAcceptor.Do(command);
            }
            Context.UpdatesManager.InvalidateObject(_selection);
            Context.CommandsAcceptor.Commit();
        }
        
        /// <summary>
        /// Defaults to null, which skips the bind step.
        /// </summary>
        protected virtual CompositeCommand MakeObjectBindCommand(T item)
        {
            return null;
        }
        
        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);
            
            Context.IsSelectionLocked = false;
            Context.IsOneFingerOffsetLocked = false;
            
            _manipulator.Unhighlight();

            if (_selection != null && _state != TransformState.None)
            {
                OnEndTransform();
            }

            _state = TransformState.None;
        }

        /// <summary>
        /// When idle, hovering highlights the manipulator element under the pointer; otherwise the
        /// move drives the transform.
        /// </summary>
        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);

            if (_state == TransformState.None)
            {
                _manipulator.UpdateManipulatorHighlightElement(Context.View.HitTestResults3D);

                _manipulator.Highlight();
            }
            else
            {
                TryMoveObject(e.World2DPosition, e.PixelPosition);
            }

            _prevMousePosition = e.World2DPosition;
        }
    }
}
