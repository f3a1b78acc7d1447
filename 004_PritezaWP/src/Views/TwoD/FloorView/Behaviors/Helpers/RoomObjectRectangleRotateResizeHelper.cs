/*
 * Extends the mural helper for room objects that carry a pin able to attach to another room
 * object's socket. On each mouse move, if the object has a pin and a socket lies at the position,
 * the object is placed at the pin-to-socket location and takes the socket owner's rotation.
 * Otherwise the base move runs. _angle holds the object's own rotation so that a rotation borrowed
 * over a socket is undone on the next move, and OnMouseUp keeps the final one.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers
{
	public class RoomObjectRectangleRotateResizeHelper<T> : MuralRoomObjectRectangleRotateResizeHelper<T> where T : RoomObject
	{
		public RoomObjectRectangleRotateResizeHelper(T tag, IZoomChangeNotifier context, GizmoSet gizmoSet, Room room, IUpdatesManager updatesManager) : base(tag, context, gizmoSet, room, updatesManager)
		{
			this._angle = this.CurrentInfo.Rotation;
		}

		protected override System.Collections.Generic.IEnumerable<IShapeTag> GetSpecificGizmoTags()
		{
			yield return new ColorTag(Settings.RoomObjectPolygonHighlightColor);
		}

		public override void OnMouseUp()
		{
			this._angle = this.CurrentInfo.Rotation;
		}

		public override bool OnMouseMove(Distance2 unsnappedPosition, Distance2 position)
		{
			// Undoes any rotation borrowed from a socket owner during the previous move.
			this.CurrentInfo.Rotation = this._angle;
			Punkt pin = this.Tag.Data.GetPin();
			Punkt punkt = this.CurrentRoom.Objects.GetSocketAtLocation(position, CoordinateSpace2d.XYSpace);
			if (pin == null || punkt == null)
			{
				bool indeterminate = base.OnMouseMove(unsnappedPosition, position);
				// Records the rotation after an ordinary move, so a turn made with the rotation
				// handle survives the restore at the next move.
				this._angle = this.CurrentInfo.Rotation;
				return indeterminate;
			}
			RoomObject roomObject = this.CurrentRoom.Objects.GetRoomObjectWithSocket(punkt);
			Distance2 pinLocation = pin.GetPinToSocketLocation(this.Tag.Position.Scale, Distance3.FromNativeUnits(punkt.GetWorldSocketPosition(roomObject)), roomObject.Position.Rotation).XY();
			this.CurrentInfo.Rotation = roomObject.Position.Rotation;
			// The pin location plus ClickOffset is passed as both the unsnapped and the snapped
			// position, so the socket placement overrides the mouse.
			return base.OnMouseMove(pinLocation + this.ClickOffset, pinLocation + this.ClickOffset);
		}

		private Angle _angle;
	}
}
