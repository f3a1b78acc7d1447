/*
 * Moves the 3D camera in response to mouse, touch and keyboard input. RebuildCachedWallCountour
 * caches the floor polygon and a limiting sphere around the room center, and reruns whenever the
 * room or a wall changes. Most location changes are passed through that sphere's
 * ConstrainPointOnSphere. Mouse down picks the orbit target that later mouse moves and scrolls
 * rotate or dolly around. OnTick polls the keyboard every tick and scales each step by the elapsed
 * time. Handlers call Camera.UpdateFinished when a drag, gesture, button release or key release
 * ends.
 */
using System.Linq;
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using MathF = System.MathF;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using GalmeRel.Shapes2;
using Priteza.WP.Utils;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Views.ThreeD.Behaviors {
    /// <summary>
    /// Behavior that controls the camera using free flying controls (wasd, qe + mouse). 
    /// </summary>
    public class CameraMoveBehavior : ToolBehaviorBase3D {
        /// <summary>
        /// Point that the both-buttons mouse drag dollies toward. OnMouseDown sets it only when
        /// both buttons are pressed: to the orbit target if the view reported hits, otherwise to
        /// the room center.
        /// </summary>
        GalmeRel.Float3 _cameraMoveDestination;
        /// <summary>
        /// Floor outline in native units. OnDrag uses it at the start of a touch to test whether
        /// the camera is over the floor.
        /// </summary>
        GalmeRel.Float2[] _floorCountour;

        /// <summary>
        /// Stays true from mouse down to mouse up. Mouse-move handling and orbit-mode scrolling
        /// only act while it is set.
        /// </summary>
        bool _isDownOn3DView;
        /// <summary>
        /// Set only by StartRoomCenterOrbit, and cleared at the end of a touch drag and on mouse
        /// up, so each new drag decides again.
        /// </summary>
        bool _isOrbitCamera;
        /// <summary>
        /// Sphere centered on the room's top-view center with twice the largest wall-bounds extent
        /// as its radius. Camera positions are pushed onto or inside it.
        /// </summary>
        BoundingSphere _limitingBoundingSphere;
        /// <summary>
		/// Orbit target is the point in 3d world right mouse button down was clicked on.
		/// If we hit nothing valid, we orbit the camera in room center. 
		/// </summary>
        Float3 _orbitTarget;
        /// <summary>
        /// Pixel position of the last mouse event; OnMouseMove takes its delta from this value.
        /// </summary>
        Float2 _previousPosition;

        /// <summary>
        /// Created in OnActivate. OnTick reads it to turn keyboard speeds per second into per-tick
        /// steps.
        /// </summary>
        TimeDeltaCalculator _timeDeltaCalculator;

        /// <summary>
        /// Subscribes so the cached contour and sphere are rebuilt on room invalidation and on
        /// every wall add, remove or invalidation, then builds them once right away.
        /// </summary>
        protected override void OnActivate() {
            base.OnActivate();

			this.SubscribeTo(Context.UpdatesManager.RoomInvalidated, RebuildCachedWallCountour);
			this.SubscribeTo(Context.UpdatesManager.Wall.Added, (Wall w) => RebuildCachedWallCountour());
			this.SubscribeTo(Context.UpdatesManager.Wall.Removed, (Wall w) => RebuildCachedWallCountour());
			this.SubscribeTo(Context.UpdatesManager.Wall.Invalidated, (Wall w) => RebuildCachedWallCountour());

            RebuildCachedWallCountour();

            _timeDeltaCalculator = new TimeDeltaCalculator(Context.Framework.TimeProvider);
        }

		void RebuildCachedWallCountour() {
			// Floor of a room might be polygon defined by knots or simple bounding box
			// depending whether knots are initialized or not. Try to get defined polygon first.
			List<WallKnot> knots;
			// An ordered knot list gives the exact floor polygon. Without it, the rectangle of the
			// top-view wall bounds is used instead.
			if( Context.Room.TryEnumerateKnotsInOrder( out knots ) ) {
				_floorCountour = knots.Select(k => k.Location.ToNativeUnits()).ToArray();
			} else {
				_floorCountour = Context.Room.GetTopViewWallBounds().ToNative().GetPolygon();
			}

            var wallExtent = Context.Room.GetTopViewWallBounds().GetMaxExtent().ToNativeUnits();
            // Example: a largest extent of 6000 gives a radius of 12000, so the camera can move
            // well outside the walls but not arbitrarily far.
            var maxSphereRadius = wallExtent + wallExtent;

            var sphereCenter = Context.Room.GetTopViewRoomCenter().ToNativeUnits();

            // We limit camera movement to bounding sphere around the center of the room.
            _limitingBoundingSphere = new BoundingSphere(sphereCenter, maxSphereRadius);
		}

        /// <summary>
        /// Only the sign of ScrollDelta is used, so every scroll event moves by the same
        /// MouseScrollNavigationSpeed3D step. A zero delta moves nothing. With the right button
        /// held since a press on the view, the step runs along the line toward the orbit target.
        /// Otherwise it runs along world Z, and a positive delta moves the camera up.
        /// </summary>
        public override void OnMouseScroll( ToolMouseEvent e ) {
            base.OnMouseScroll( e );

            var playerMovement = Float3.UnitZ;
            int multiplier = 0;
            if (e.ScrollDelta > 0) multiplier = 1;
            if (e.ScrollDelta < 0) multiplier = -1;
            if (e.Pressed.Has(MouseButton.Right) && _isDownOn3DView) {
                // In orbit mode we dolly the camera towards the orbit target.
                var forward = _orbitTarget - Context.View.Camera.Location;
                forward = forward.Normalize();
                Context.View.Camera.Location = _limitingBoundingSphere.ConstrainPointOnSphere(Context.View.Camera.Location + forward * (Settings.MouseScrollNavigationSpeed3D * multiplier));
            } else {
                var camera = Context.View.Camera;
                Context.View.Camera.Location = _limitingBoundingSphere.ConstrainPointOnSphere(camera.Location + playerMovement * (Settings.MouseScrollNavigationSpeed3D * multiplier));
            }
        }

        /// <summary>
        /// Handles a one-finger drag. The mode chosen at Start is kept for every Move until End.
        /// </summary>
        public override void OnDrag( TouchEvent e ) {
            base.OnDrag( e );
            if (Context.IsOneFingerOffsetLocked) {
                return;
            }

            if (e.Phase == TouchPhase2.Start) {
                // Projects the camera onto the XY plane and tests it against the floor outline. A
                // camera outside the floor, or higher than the walls, orbits the room center.
                // Otherwise the drag rotates the view in place.
                bool isInside = _floorCountour.ContainsPoint(CoordinateSpace2d.XYSpace.Project(Context.View.Camera.Location));
                if ( !isInside || Context.View.Camera.Location.Z > Context.Room.WallHeight.ToNativeUnits() ) {
                    StartRoomCenterOrbit();
                } 
            }
            if (e.Phase == TouchPhase2.Move) {
                if (_isOrbitCamera) {
                    DoOrbitCameraMovement(e.PositionDelta * Settings.MouseOrbitNavigationSpeed3D);
                } else {
                    DoDefaultCameraRotation(e.PositionDelta * Settings.MouseNavigationSpeed3D);
                }
            }
            if (e.Phase == TouchPhase2.End) {
                _isOrbitCamera = false;
                Context.View.Camera.UpdateFinished();
            }
        }

        /// <summary>
        /// Handles a three-finger drag as vertical flight. Both delta components are summed: a
        /// delta of (3, -1) moves the camera by 2 × Drag3FingersNavigationSpeed3D along world Z.
        /// </summary>
        public override void OnDrag3Fingers( TouchEvent e ) {
            if (e.Phase == TouchPhase2.Move) {
                Float3 location = Context.View.Camera.Location + Float3.UnitZ * (e.PositionDelta.X + e.PositionDelta.Y) * Settings.Drag3FingersNavigationSpeed3D;
                // We limit camera movement to bounding sphere around the center of the room.
                Context.View.Camera.Location = _limitingBoundingSphere.ConstrainPointOnSphere(location);
            }
            if (e.Phase == TouchPhase2.End) {
                Context.View.Camera.UpdateFinished();
            }
        }

        public override void OnDrag2Fingers( TouchEvent e ) {
            if (e.Phase == TouchPhase2.Move) {
                // Adding the up vector keeps a horizontal component even when the camera looks
                // straight down, where the forward vector alone would flatten to zero.
                var forward = (Context.View.Camera.ForwardDirection() + Context.View.Camera.UpDirection()).Normalize();
                var flattenedForward = -new Float3(forward.X, forward.Y, 0).Normalize();
                // Turns the flattened forward vector by 90° in the XY plane: (1, 0, 0) gives (0,
                // -1, 0).
                var right = new Float3(flattenedForward.Y, -flattenedForward.X, 0);
                // Both deltas are negated, so the floor appears to follow the fingers while the
                // camera moves the opposite way.
                var location = Context.View.Camera.Location + right * -e.PositionDelta.X * Settings.Drag2FingersNavigationSpeed3D + flattenedForward * -e.PositionDelta.Y
                    * Settings.Drag2FingersNavigationSpeed3D;
                // We limit camera movement to bounding sphere around the center of the room.
                Context.View.Camera.Location = _limitingBoundingSphere.ConstrainPointOnSphere(location);
            }

            if (e.Phase == TouchPhase2.End) {
                Context.View.Camera.UpdateFinished();
            }
        }

        /// <summary>
        /// Only the sign of GestureDelta matters. A positive delta steps backward along the view
        /// direction and a negative one steps forward, each by PinchNavigationSpeed3D.
        /// </summary>
        public override void OnPinch( TouchEvent e ) {
            base.OnPinch( e );
            if (e.Phase == TouchPhase2.Move) {
                int multiplier = 0;
                if (e.GestureDelta > 0) multiplier = -1;
                if (e.GestureDelta < 0) multiplier = 1;
                var forward = Context.View.Camera.ForwardDirection();
                forward = forward.Normalize();
                Context.View.Camera.Location = _limitingBoundingSphere.ConstrainPointOnSphere(Context.View.Camera.Location + forward * (Settings.PinchNavigationSpeed3D * multiplier));
            }
            if (e.Phase == TouchPhase2.End) {
                Context.View.Camera.UpdateFinished();
            }
        }

        /// <summary>
        /// Records the press position for the move deltas. A right press chooses the orbit target,
        /// and a press with both buttons also fixes the dolly destination.
        /// </summary>
        public override void OnMouseDown( ToolMouseEvent e ) {
            _isDownOn3DView = true;
            _previousPosition = e.PixelPosition;

			if( e.Pressed.Has(MouseButton.Right) ) {
				StartCameraOrbit();
			}

            if (e.Pressed.Has(MouseButton.Right) && e.Pressed.Has(MouseButton.Left)) {
                if (Context.View.HitTestResults3D.Length > 0) {
                    _cameraMoveDestination = _orbitTarget;
                } else {
                    _cameraMoveDestination = Context.Room.GetTopViewRoomCenter().ToNativeUnits();
                }
            }
        }

        /// <summary>
        /// Clears both mode flags and reports the camera change as finished.
        /// </summary>
        public override void OnMouseUp( ToolMouseEvent e ) {
            _isDownOn3DView = false;
            // The mouse-up event is passed on to the base class.
            base.OnMouseUp( e );
            _isOrbitCamera = false;
            Context.View.Camera.UpdateFinished();
        }

        /// <summary>
        /// It tries to perform raycast into the 3d scene. If there's something bound to the hit test bounding box,
        /// we set orbit target to that point.
        /// Otherwise we set orbit target to the room center.
        /// </summary>
        private void StartCameraOrbit() {
            // Uses the first hit result, in array order, whose bound object has a
            // CollisionComponent. Hits without one are skipped, and when none qualifies the target
            // falls back to the room center.
            if (Context.View.HitTestResults3D.Length > 0) {
                foreach (var hitTest in Context.View.HitTestResults3D) {
                    var c = hitTest.BoundObject.GetComponentOfType<Scene.Components.CollisionComponent>();
                    if (c != null) {
                        _orbitTarget = hitTest.IntersectionPoint;
                        return;
                    }
                }
            }
            _orbitTarget = Context.Room.GetTopViewRoomCenter().ToNativeUnits();
        }

        /// <summary>
        /// Used for touch drags that start outside or above the room. It forces orbiting around the
        /// room center for that drag.
        /// </summary>
        private void StartRoomCenterOrbit() {
            _isOrbitCamera = true;
            _orbitTarget = Context.Room.GetTopViewRoomCenter().ToNativeUnits();
        }

        public override void OnMouseMove( ToolMouseEvent e ) {
            base.OnMouseMove( e );
            if (Context.IsOneFingerOffsetLocked) {
                return;
            }

            // The delta is taken even when no button is down, and _previousPosition is updated at
            // the end either way. This way the first drag move measures from the press position.
            var delta = e.PixelPosition - _previousPosition;
			if( _isDownOn3DView ) {
                // With both buttons held, vertical movement dollies along the line to
                // _cameraMoveDestination; mouse up (negative Y) moves closer. Horizontal movement
                // orbits. The dolly step is scaled by MouseOrbitNavigationSpeed3D × 50.
                if (e.Pressed.Has(MouseButton.Right) && e.Pressed.Has(MouseButton.Left)) {
                    // Dolly forward/backward
                    var newCameraLocation = Context.View.Camera.Location + -delta.Y *
                                            (_cameraMoveDestination - Context.View.Camera.Location).Normalize()
                                            * Settings.MouseOrbitNavigationSpeed3D * 50;
                    // The dolly is applied only when the cosine test on the angle between the old
                    // and new directions to the destination passes. The horizontal orbit below
                    // runs either way.
                    var angle = (_cameraMoveDestination - Context.View.Camera.Location).AngleTo(_cameraMoveDestination - newCameraLocation, Float3.UnitZ).ToDegrees();
                    var cos = MathF.Cos(angle);
                    if (cos >= 0.1) {
                        Context.View.Camera.Location = newCameraLocation;
                    }
                    DoOrbitCameraMovement(new Float2(delta.X * Settings.MouseOrbitNavigationSpeed3D, 0f));
                } else if (e.Pressed.Has(MouseButton.Left) || _orbitTarget.DistanceTo(Context.View.Camera.Location) < Settings.MinimumOrbitDistance) {
					DoDefaultCameraRotation( delta * Settings.MouseNavigationSpeed3D );
                } else if (e.Pressed.Has(MouseButton.Right)) {
                    DoOrbitCameraMovement(delta * Settings.MouseOrbitNavigationSpeed3D);
				} 
			}
			_previousPosition = e.PixelPosition;
		}
        /// <summary>
        /// Converts the pixel delta to angles as delta / 180 × field of view. With a 60° field of
        /// view, delta.X = 90 gives 0.5 × 1.047 ≈ 0.52 rad. It rotates vertically first, then
        /// horizontally, and then constrains the result to the sphere.
        /// </summary>
        private void DoOrbitCameraMovement(Float2 delta) {
			var xAngle = delta.X / 180f * Context.View.Camera.FieldOfView.ToRadians();
			var yAngle = delta.Y / 180f * Context.View.Camera.FieldOfView.ToRadians();

			Context.View.Camera.RotateAroundPointSagittal( _orbitTarget, -yAngle );
			Context.View.Camera.RotateAroundPointHorizontal( _orbitTarget, xAngle );

			// We limit camera movement to bounding sphere around the center of the room.
			Context.View.Camera.Location = _limitingBoundingSphere.ConstrainPointOnSphere(Context.View.Camera.Location);
		}

        /// <summary>
        /// Treats the delta as degrees: pan changes by delta.X, and tilt by the negated delta.Y
        /// after LimitTiltAngle clamps it.
        /// </summary>
        private void DoDefaultCameraRotation(Float2 delta) {
            // .Net uses inverted coordinate space, so we invert y once again to achieve FPS-fashion rotation
            var tilt = Angle.FromDegrees(-delta.Y).ToRadians();
            var clampedTilt = Context.View.Camera.LimitTiltAngle(tilt);
            Context.View.Camera.Pan += Angle.FromDegrees(delta.X);
            Context.View.Camera.Tilt += -Angle.FromRadians(clampedTilt);
        }

        /// <summary>
        /// Keyboard movement itself happens in OnTick; releasing a key only marks the camera change
        /// as finished.
        /// </summary>
        public override void OnKeyUp( KeyboardEvent e ) {
            base.OnKeyUp( e );
            Context.View.Camera.UpdateFinished();
        }

        /// <summary>
        /// Polls the movement keys every tick. The copy cc has zero tilt, so forward and backward
        /// stay horizontal even when the camera looks up or down. Strafing uses the real camera's
        /// forward × up, and flying up and down uses world Z.
        /// </summary>
        public override void OnTick() {
            var forward = Context.View.Camera.ForwardDirection();
            var up = Context.View.Camera.UpDirection();
            var right = Float3.Cross(forward, up);
            Camera cc = new Camera();
            cc.AssignFrom(Context.View.Camera);
            cc.Tilt = GalmeRel.Measurements.Angle.Zero;
            up = Float3.UnitZ;

            var newPosition = Float3.Zero;

            // Example: a speed setting worth 1000 mm per second with 0.02 s since the last tick
            // gives a 20 mm step.
            float speedMultiplier = (float)_timeDeltaCalculator.NextDelta().TotalSeconds;
            Distance speed = Settings.KeyboardSpeedUnitsPerSecond * speedMultiplier;
            Angle rotation = Settings.KeyboardRotationUnitsPerSecond * speedMultiplier;

            var speedInNativeUnits = speed.ToMM();

            if (KeyboardShortcuts.Forward.IsPressed(Context.UiAdapter) || KeyboardShortcuts.UpArrow.IsPressed(Context.UiAdapter))
                newPosition += cc.ForwardDirection() * speedInNativeUnits;

            if (KeyboardShortcuts.Backward.IsPressed(Context.UiAdapter) || KeyboardShortcuts.DownArrow.IsPressed(Context.UiAdapter))
                newPosition -= cc.ForwardDirection() * speedInNativeUnits;

            if (KeyboardShortcuts.FlyUp.IsPressed(Context.UiAdapter))
                newPosition += up * speedInNativeUnits;

            if (KeyboardShortcuts.FlyDown.IsPressed(Context.UiAdapter))
                newPosition -= up * speedInNativeUnits;

            if (KeyboardShortcuts.StrafeLeft.IsPressed(Context.UiAdapter))
                newPosition += right * speedInNativeUnits;

            if (KeyboardShortcuts.StrafeRight.IsPressed(Context.UiAdapter))
                newPosition -= right * speedInNativeUnits;

            // The left and right arrows pan the view instead of strafing.
            if (KeyboardShortcuts.LeftArrow.IsPressed(Context.UiAdapter))
                Context.View.Camera.Pan -= rotation;

            if (KeyboardShortcuts.RightArrow.IsPressed(Context.UiAdapter))
                Context.View.Camera.Pan += rotation;

            // Dolly camera
            if (!newPosition.EpsilonEquals(Float3.Zero, 1e-05f)) {
                Context.View.Camera.Location = _limitingBoundingSphere.ConstrainPointOnSphere(Context.View.Camera.Location + newPosition);
            }
        }
    }
}
