/*
 * Hides walls with their apertures, roof bevels and the ceiling when they would block the camera's
 * view of the room, and shows them again when they no longer do. Visibility is recomputed after
 * every camera location, pan or tilt change and after model change events. _hiddenObjects holds
 * what this behavior has hidden, so each pass sends only changes to ProcessObjectsVisibility.
 * Entity events first drop the changed entity from that set, so the next pass hides it again if it
 * still blocks the view. Room invalidation empties the set.
 */
using System;
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Views.ThreeD.Behaviors {
    /// <summary>
    /// Behavior that handles occlusion - hiding walls, apertures, roofs and ceiling
    /// that would block the camera view. 
    /// </summary>
    public class EntityHideBehavior : ToolBehaviorBase3D {
        /// <summary>
        /// Reference equality keeps entities distinct by identity even if their types override
        /// Equals.
        /// </summary>
        private readonly HashSet<object> _hiddenObjects;

        public EntityHideBehavior() {
            _hiddenObjects = new HashSet<object>(ReferenceEqualityComparer<object>.Instance);
        }

        protected override void OnActivate() {
            base.OnActivate();

            this.SubscribeTo(Context.View.Camera.OnLocationChanged, (Float3 t) => UpdateWallRoofVisibility());
            this.SubscribeTo(Context.View.Camera.OnPanChanged, (Angle t) => UpdateWallRoofVisibility());
            this.SubscribeTo(Context.View.Camera.OnTiltChanged, (Angle t) => UpdateWallRoofVisibility());

            // Construction face and region events trigger a pass without touching the hidden set.
            this.SubscribeTo(Context.UpdatesManager.ConstructionFace.Invalidated, (ConstructionFace t) => UpdateWallRoofVisibility());
            this.SubscribeTo(Context.UpdatesManager.ConstructionFace.Added, (ConstructionFace t) => UpdateWallRoofVisibility());
            this.SubscribeTo(Context.UpdatesManager.ConstructionFace.Removed, (ConstructionFace t) => UpdateWallRoofVisibility());
            this.SubscribeTo(Context.UpdatesManager.Region.Removed, (SurfaceRegion t) => UpdateWallRoofVisibility());
            this.SubscribeTo(Context.UpdatesManager.Region.Added, (SurfaceRegion t) => UpdateWallRoofVisibility());
            this.SubscribeTo(Context.UpdatesManager.Region.Invalidated, (SurfaceRegion t) => UpdateWallRoofVisibility());
            // Recomputes only when the wall was hidden. Removing it makes the next pass treat it
            // as shown, so it is re-sent to be hidden if it still blocks the view. Events for
            // walls that were not hidden cause no pass.
            this.SubscribeTo(Context.UpdatesManager.Wall.Invalidated, (Wall t) => {
                if( _hiddenObjects.Remove(t) ) UpdateWallRoofVisibility();
            } );
            this.SubscribeTo(Context.UpdatesManager.Wall.Added, (Wall t) => {
                if( _hiddenObjects.Remove(t) ) UpdateWallRoofVisibility();
            } );
            this.SubscribeTo(Context.UpdatesManager.Wall.Removed, (Wall t) => {
                if (_hiddenObjects.Remove(t))
                    UpdateWallRoofVisibility();
            });
            this.SubscribeTo(Context.UpdatesManager.Ceiling.Invalidated, (Ceiling t) => {
                if (_hiddenObjects.Remove(t))
                    UpdateWallRoofVisibility();
            });
            this.SubscribeTo(Context.UpdatesManager.RoofBevel.Added, (RoofBevel t) => {
                if (_hiddenObjects.Remove(t))
                    UpdateWallRoofVisibility();
            });
            this.SubscribeTo(Context.UpdatesManager.RoofBevel.Removed, (RoofBevel t) => {
                if (_hiddenObjects.Remove(t))
                    UpdateWallRoofVisibility();
            });
            this.SubscribeTo(Context.UpdatesManager.RoofBevel.Invalidated, (RoofBevel t) => {
                if (_hiddenObjects.Remove(t))
                    UpdateWallRoofVisibility();
            });
            this.SubscribeTo(Context.UpdatesManager.Floor.Invalidated, (Floor t) => {
                if (_hiddenObjects.Remove(t))
                    UpdateWallRoofVisibility();
            });
            // Emptying the set treats every object as shown, so this pass re-sends anything that
            // should stay hidden.
            this.SubscribeTo(Context.UpdatesManager.RoomInvalidated, () => {
                                                                         _hiddenObjects.Clear();
                                                                         UpdateWallRoofVisibility();
                                                                     });
		}
        /// <summary>
        /// Runs a first pass once activation is complete, before any camera or model event arrives.
        /// </summary>
        public override void OnAfterActivate() {
            base.OnAfterActivate();
            UpdateWallRoofVisibility();
        }

        private void UpdateWallRoofVisibility() {
            List<object> objectsToShow = new List<object>();
            List<object> objectsToHide = new List<object>();

            WallOverlappingHelper wallOverlappingHelper = new WallOverlappingHelper(Context.Room.Walls, Context.View.Camera);

            // Hide internal & external walls & apertures depending on whether they would overlap or underlap with camera.
            foreach (var wall in Context.Room.Walls) {
                // The wall's reference point is its start knot raised to wall height. The edge
                // point below is the top of the wall's center.
                var wallRect = new Distance3(wall.StartKnot.Location, Context.Room.WallHeight);
                var wallEdgePoint = new Float3(wall.GetCenterInNativeUnits(), Context.Room.WallHeight.ToNativeUnits());
                var wallBackFacePlane = wall.GetWallBackFaceCoordinateSpace(Context.Room);

                // A wall stays visible if the camera is nearly straight above its top, if the
                // back-face plane test returns true, or if it overlaps less than half. Its
                // apertures always follow the wall.
                bool visible = IsCameraRightAboveWall(wallEdgePoint, Context.View.Camera.Location) 
                    || IsCameraInFrontOfWallPlane(wallBackFacePlane, wallRect, Context.View.Camera.Location)
                    || wallOverlappingHelper.GetWallOverlapFactor(wall) < 0.5f;
                Process(objectsToShow, objectsToHide, wall, visible);

                foreach (var ap in wall.GetBoundChildren<Aperture>(Context.Room))
                    Process(objectsToShow, objectsToHide, ap, visible);
            }

            // Hide roofs depending on whether they would overlap or underlap with camera.
            foreach (var roofBevel in Context.Room.RoofBevels) {
                // Roof bevels are judged only by the plane test, using their parent wall's start
                // point.
                var parentWall = roofBevel.GetParentOfType<Wall>(Context.Room);
                var wallRect = new Distance3(parentWall.StartKnot.Location, Context.Room.WallHeight);
                var wallBackFaceCoordinatSapce = roofBevel.GetRoofBevelBackFaceCoordinateSpace(Context.Room, parentWall);

                var visible = IsCameraInFrontOfWallPlane(wallBackFaceCoordinatSapce, wallRect, Context.View.Camera.Location);
                Process(objectsToShow, objectsToHide, roofBevel, visible);
            }

            // Hide ceiling when the camera is above the walls.
            if (Context.Room.Walls.Count > 0) {
                var visible = Context.View.Camera.Location.Z < Context.Room.WallHeight.ToNativeUnits();
                Process(objectsToShow, objectsToHide, Context.Room.Ceiling, visible);
            }

            Context.View.ProcessObjectsVisibility(objectsToShow, objectsToHide);
        }

        /// <summary>
        /// Diffs the wanted state against _hiddenObjects. An object goes to the show list only if
        /// it was hidden and should now be visible, and to the hide list only in the reverse case;
        /// the set is updated to match.
        /// </summary>
        private void Process(List<object> showObjects, List<object> hideObjects, object o, bool visible) {
            var objectVisible = !_hiddenObjects.Contains(o);
            if (visible && !objectVisible) {
                showObjects.Add(o);
                _hiddenObjects.Remove(o);
            }
            if (!visible && objectVisible) {
                hideObjects.Add(o);
                _hiddenObjects.Add(o);
            }
        }


        
		/// <summary>
		/// Dots the unit vector from the wall top to the camera with world Z. A result above 0.9
		/// means the camera lies within about 25.8° of vertical above the point.
		/// </summary>
		private bool IsCameraRightAboveWall( Float3 wallEdgePoint, Float3 cameraLocation) {
            var z = Float3.UnitZ;
            var w = wallEdgePoint;
            var v = cameraLocation - w;
            v = v.Normalize();
            var dot = z.X*v.X + z.Y*v.Y + z.Z*v.Z;
            return dot > 0.9;
        }

        /// <summary>
        /// Returns true when the direction from the base point to the camera points against the
        /// back-face plane's normal (dot &lt; 0); the caller treats true as visible.
        /// </summary>
        private static bool IsCameraInFrontOfWallPlane(CoordinateSpace2d wallBackfaceCoordinateSpace, Distance3 planeBasePoint, Float3 cameraLocation) {
            var planeBasePointOnWorldSpace = planeBasePoint.ToNativeUnits();
            var cameraDirection = (cameraLocation - planeBasePointOnWorldSpace).Normalize();

            var dot = Plane.DotNormal(wallBackfaceCoordinateSpace.ToPlane(), cameraDirection);
            var hides = dot < 0;

            return hides;
        }
    }
}
