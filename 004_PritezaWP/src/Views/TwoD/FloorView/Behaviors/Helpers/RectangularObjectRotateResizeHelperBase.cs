/*
 * Keeps the gizmo shapes and edit state used to move, resize and rotate one rectangular item on
 * the floor plan. The constructor builds size handles and an optional rotation handle according to
 * the GizmoSet and adds them to a private drawing layer. It places them through RefreshGizmo and,
 * when the room's wall knots can be listed in order, builds a constraint helper from them. State,
 * SizingGizmo, StoredMousePosition and ClickOffset are protected fields that this class only
 * reads, apart from EndEditing clearing them, so a derived class must set them before calling
 * CalculateResizeInfo. That method dispatches on State to the moving, sizing or rotating
 * calculation, each derived from CurrentInfo. Zoom changes re-place the gizmos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Universal;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers
{
	public abstract class RectangularObjectRotateResizeHelperBase<T> : IWeakEventHandleOwner, IDisposable where T : IBoxPositionedItem
	{
		public bool IsTransforming
		{
			get
			{
				return !(this.State == TransformState.None);
			}
		}

		public bool MovingEdge
		{
			get
			{
				bool result;
				if (this.SizingGizmo == null)
				{
					result = false;
				}
				else
				{
					// True when either multiplier is zero, meaning the handle sits on an edge
					// midpoint rather than a corner: (0,-1) gives true, (1,1) gives false, and no
					// gizmo at all gives false.
					result = (MathHelper.EpsilonEquals(this.SizingGizmo.MultiplierX, 0f, 1E-06f) || MathHelper.EpsilonEquals(this.SizingGizmo.MultiplierY, 0f, 1E-06f));
				}
				return result;
			}
		}

		public bool AspectLocked
		{
			set
			{
				this.MAspectLocked = value;
				// Locking stores the line from the centre through the active handle's current
				// point, and CalculateSizingInfo later projects the mouse onto it. Unlocking only
				// clears the flag, so the old line stays but is ignored.
				if (this.SizingGizmo != null && value)
				{
					Distance2 p = RectangularObjectRotateResizeHelperBase<T>.GetPoint(this.CurrentInfo, this.SizingGizmo.MultiplierX, this.SizingGizmo.MultiplierY);
					this._lockedAspectSizingLine = LineN.FromPoints<Float2>(this.CurrentInfo.Location.ToNativeUnits(), p.ToNativeUnits());
				}
			}
		}

		public bool Rotating
		{
			get
			{
				return this.State == TransformState.Rotating;
			}
		}

		public bool Sizing
		{
			get
			{
				return this.State == TransformState.Sizing;
			}
		}

		public bool Moving
		{
			get
			{
				return this.State == TransformState.Moving;
			}
		}

		public void Dispose()
		{
			// Removes every subscription made through Handle, including the ZoomChanged one from
			// the constructor, so the helper stops re-placing gizmos.
			this.Handle.UnsubscribeAll();
			((IDisposable)this.Handle).Dispose();
		}

		public WeakEventHandle Handle { get; private set; }

		public RectangularObjectRotateResizeHelperBase(T tag, IZoomChangeNotifier context, GizmoSet gizmoSet, Room room)
		{
			// Handle must exist before SubscribeTo, because this is passed as the handle owner.
			this.Handle = new WeakEventHandle();
			context.ZoomChanged.SubscribeTo(this, new Action<float>(this.OnZoomChanged));
			this._currentZoom = context.Zoom;
			// The cursor callback does nothing, so the cursor reset in EndEditing has no visible
			// effect.
			this._setCursorAction = delegate(Cursor cursor)
			{
			};
			this.CurrentRoom = room;
			this.Tag = tag;
			// Editing starts from the tag's stored position, reduced to the XY plane.
			this.CurrentInfo = new RectangularObjectEditInfo(this.Tag.Position.Location.XY(), this.Tag.Position.Scale.XY(), this.Tag.Position.Rotation);
			if (gizmoSet == GizmoSet.Full)
			{
				// Multipliers are unit offsets from the centre in the object's own frame. The
				// eight handles go once around the rectangle, alternating corners and edge
				// midpoints.
				this.Gizmos = new SizeGizmo[]
				{
					this.MakeGizmo(-1f, -1f),
					this.MakeGizmo(0f, -1f),
					this.MakeGizmo(1f, -1f),
					this.MakeGizmo(1f, 0f),
					this.MakeGizmo(1f, 1f),
					this.MakeGizmo(0f, 1f),
					this.MakeGizmo(-1f, 1f),
					this.MakeGizmo(-1f, 0f)
				};
				this.RotationGizmos = this.MakeRotationGizmo(0f, -1f);
			}
			// These checks are separate ifs, not else-ifs. LengthOnly gives just the two X-axis
			// end handles and no rotation handle.
			if (gizmoSet == GizmoSet.LengthOnly)
			{
				this.Gizmos = new SizeGizmo[]
				{
					this.MakeGizmo(1f, 0f),
					this.MakeGizmo(-1f, 0f)
				};
				this.RotationGizmos = null;
			}
			if (gizmoSet == GizmoSet.RotationOnly)
			{
				this.Gizmos = Enumerable.Empty<SizeGizmo>().ToArray<SizeGizmo>();
				this.RotationGizmos = this.MakeRotationGizmo(0f, -1f);
			}
			// The connection line exists only together with a rotation handle, and RefreshGizmo
			// touches it only under the same check.
			if (this.RotationGizmos != null)
			{
				this._connectionPath = new UiAdapterShape<Priteza.WP.Drawing.Shapes.Path>(new Priteza.WP.Drawing.Shapes.Path(), ZIndexHint.Gizmo, new IShapeTag[]
				{
					new SecondaryItemTag<T>(this.Tag)
				});
				this._connectionPath.Shape.Pen = new Pen(Colors.Black);
				this._drawingLayer.AddItem(this._connectionPath);
			}
			foreach (SizeGizmo scr in this.Gizmos)
			{
				this._drawingLayer.AddItem(scr.Shape);
			}
			if (this.RotationGizmos != null)
			{
				this._drawingLayer.AddItem(this.RotationGizmos.Shape);
			}
			// Needs _currentZoom, which is set above, because handle placement converts screen
			// offsets at that zoom.
			this.RefreshGizmo();
			List<WallKnot> endpoints;
			// If the knots cannot be put in order, ConstraintHelper stays null, and code that uses
			// it has to allow for that.
			if (!this.CurrentRoom.TryEnumerateKnotsInOrder(out endpoints))
			{
				this.ConstraintHelper = null;
			}
			else
			{
				Distance2[] roomDistances = (from t in endpoints
				select t.Location).ToArray<Distance2>();
				this.ConstraintHelper = new RectangularObjectConstraintHelper(roomDistances, this.CurrentRoom.GetFloorCoordinateSpace());
			}
		}

		public abstract bool IsConstrained(Distance2 world2DPosition, Float2 delta);

		/// <summary>
		/// Returns true only when a transform was active. Clearing SizingGizmo also makes
		/// MovingEdge false afterwards.
		/// </summary>
		public bool EndEditing()
		{
			bool result;
			if (this.IsTransforming)
			{
				this._setCursorAction(Cursor.Standard);
				this.State = TransformState.None;
				this.SizingGizmo = null;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public IDrawingLayer<IUiAdapterShape> GetDrawingLayer()
		{
			return this._drawingLayer;
		}

		public RectangularObjectEditInfo GetInfo()
		{
			return this.CurrentInfo;
		}

		public abstract bool OnMouseMove(Distance2 mouseUnsnappedPosition, Distance2 position);

		/// <summary>
		/// While sizing, returns a line through the centre whose direction is the handle's
		/// multipliers rotated by the object's rotation; the direction is not normalised, so it is
		/// (1,1) for a corner before rotation. In every other state it returns null.
		/// </summary>
		public LineN<Float2> GetMovingLine()
		{
			LineN<Float2> result;
			if (this.State == TransformState.Sizing)
			{
				Float2 delta = new Float2(this.SizingGizmo.MultiplierX, this.SizingGizmo.MultiplierY).Rotate(this.CurrentInfo.Rotation);
				result = new LineN<Float2>(this.CurrentInfo.Location.ToNativeUnits(), delta);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public virtual void OnMouseUp()
		{
		}

		public void RefreshGizmo()
		{
			// Handles follow the tag's stored position rather than CurrentInfo, so they move only
			// once the edit is written back to the tag.
			RectangularObjectEditInfo gizmoInfo = this.GetInfoForGizmo();
			foreach (SizeGizmo scr in this.Gizmos)
			{
				// Example: size 2000×1000 mm and handle (1,-1) give an offset of (1000,-500). That
				// offset is added to the centre and then rotated about it.
				Float2 deltaUnscaled = gizmoInfo.Size.Scale(0.5f).ToMM().Multiply(new Float2(scr.MultiplierX, scr.MultiplierY));
				Float2 position = gizmoInfo.Location.ToMM().Add(deltaUnscaled).RotateAround(gizmoInfo.Location.ToMM(), gizmoInfo.Rotation);
				scr.SetLocation(position, this._currentZoom);
			}
			if (this.RotationGizmos != null)
			{
				RotationGizmo rotationGizmos = this.RotationGizmos;
				Float2 rotationGizmoPosition = new Float2(0f, -1f).Rotate(gizmoInfo.Rotation);
				float rotationOffsetPoints;
				Distance size = gizmoInfo.Size.Y;
				// Half the depth plus a fixed screen offset converted to world units at the
				// current zoom, so the handle's screen distance from the edge stays the same when
				// zooming.
				rotationOffsetPoints = size.ToMM() / 2f + CoordinateSpaceConverter.ScreenToWorld(Settings.RotationGizmoOffset, this._currentZoom).ToMM();
				Float2 position2 = gizmoInfo.Location.ToMM() + rotationGizmoPosition * rotationOffsetPoints;
				rotationGizmos.SetLocation(position2, this._currentZoom);
				// Draws the link from the midpoint of the local -Y edge to the rotation handle.
				this._connectionPath.Shape.Points = new Float2[]
				{
					new Float2(gizmoInfo.Location.X.ToMM(), (this.Tag.Position.Location.Y - this.Tag.Position.Scale.Y / 2f).ToMM()).RotateAround(gizmoInfo.Location.ToMM(), gizmoInfo.Rotation),
					position2
				};
			}
		}

		private RectangularObjectEditInfo GetInfoForGizmo()
		{
			return new RectangularObjectEditInfo(this.Tag.Position.Location.XY(), this.Tag.Position.Scale.XY(), this.Tag.Position.Rotation);
		}

		protected static Distance2 GetPoint(RectangularObjectEditInfo info, SizeGizmo gizmo)
		{
			return RectangularObjectRotateResizeHelperBase<T>.GetPoint(info, gizmo.MultiplierX, gizmo.MultiplierY);
		}

		/// <summary>
		/// Example: centre (0,0), size (2000,1000), mx=1, my=-1 give (1000,-500), which is then
		/// rotated about the centre by the object's rotation.
		/// </summary>
		protected static Distance2 GetPoint(RectangularObjectEditInfo info, float mx, float my)
		{
			return new Distance2(info.Size.X / 2f * mx + info.Location.X, info.Size.Y / 2f * my + info.Location.Y).RotateAround(info.Location, info.Rotation);
		}

		private SizeGizmo MakeGizmo(float x, float y)
		{
			PolygonShape shape = new PolygonShape();
			shape.Brush = new Priteza.WP.Drawing.Brush(Settings.GizmoColor);
			shape.Pen = new Pen(Settings.GizmoStrokeColor);
			// Each handle carries three kinds of tag: one recording its multipliers, a pickable
			// tag for hit testing within SizeGizmoPickTolerance, and the derived class's own tags.
			SizeGizmo result = new SizeGizmo(x, y, new UiAdapterShape<PolygonShape>(shape, ZIndexHint.Gizmo, new IShapeTag[0]));
			result.Shape.Tags.Add(new FloorViewSizeGizmoTag<T>(this.Tag, new Float2(result.MultiplierX, result.MultiplierY)));
			result.Shape.Tags.Add(new PickableShapeTag(new AttachableGizmo<SizeGizmo>(result, this.Tag), Settings.SizeGizmoPickTolerance, 0f));
			result.Shape.Tags.Add(this.GetSpecificGizmoTags());
			return result;
		}

		protected abstract IEnumerable<IShapeTag> GetSpecificGizmoTags();

		private RotationGizmo MakeRotationGizmo(float x, float y)
		{
			Priteza.WP.Drawing.Brush brush = new Priteza.WP.Drawing.Brush(Settings.RotatorGizmoColor);
			UiAdapterShape<Pie> shape = new UiAdapterShape<Pie>(new Pie
			{
				Brush = brush, 
				Pen = new Pen(Colors.Black)
			}, ZIndexHint.Gizmo, new IShapeTag[0]);
			RotationGizmo result = new RotationGizmo(shape);
			shape.Tags.Add(new RotateGizmoTag<T>(this.Tag));
			shape.Tags.Add(new PickableShapeTag(new AttachableGizmo<RotationGizmo>(result, this.Tag), Settings.BlockPickTolerance, 0f));
			shape.Tags.Add(this.GetSpecificGizmoTags());
			return result;
		}

		public abstract bool TryStartDragTransforming(HitTestResult2D[] hitTestResults, Distance2 position);

		protected RectangularObjectEditInfo CalculateResizeInfo(Float2 delta)
		{
			// Treats the Float2 as native units.
			return this.CalculateResizeInfo(Distance2.FromNativeUnits(delta));
		}

		/// <summary>
		/// Throws InvalidOperationException when State is None, so calls are valid only during a
		/// transform.
		/// </summary>
		protected RectangularObjectEditInfo CalculateResizeInfo(Distance2 delta)
		{
			RectangularObjectEditInfo result;
			if (this.State == TransformState.Moving)
			{
				result = this.CalculateMovingInfo(delta);
			}
			else if (this.State == TransformState.Sizing)
			{
				result = this.CalculateSizingInfo(delta);
			}
			else
			{
				if (this.State != TransformState.Rotating)
				{
					throw new InvalidOperationException();
				}
				result = this.CalculateRotationInfo(delta);
			}
			return result;
		}

		protected virtual RectangularObjectEditInfo CalculateMovingInfo(Distance2 delta)
		{
			Distance2 newLocation = this.CurrentInfo.Location + delta;
			return new RectangularObjectEditInfo(newLocation, this.CurrentInfo.Size, this.CurrentInfo.Rotation);
		}

		protected virtual RectangularObjectEditInfo CalculateSizingInfo(Distance2 delta)
		{
			Angle rotation = this.CurrentInfo.Rotation;
			Distance2 center = this.CurrentInfo.Location;
			// All sizing maths runs in the object's unrotated frame. The grabbed handle point and
			// the mouse are both rotated back by -rotation about the centre.
			Distance2 otherCornerLocation = RectangularObjectRotateResizeHelperBase<T>.GetPoint(this.CurrentInfo, this.SizingGizmo).RotateAround(center, -rotation);
			Distance deltaWidth;
			Distance deltaDepth;
			if (this.MAspectLocked)
			{
				// With the aspect locked, the mouse is first snapped to the nearest point on the
				// stored centre-to-handle line, so width and depth grow in proportion.
				Float2 mousePosLockedAspect = this._lockedAspectSizingLine.GetNearestPoint((this.StoredMousePosition + delta + this.ClickOffset).ToNativeUnits()).RotateAround(center.ToNativeUnits(), -rotation);
				deltaWidth = (Distance.FromNativeUnits(mousePosLockedAspect.X) - otherCornerLocation.X) * Math.Abs(this.SizingGizmo.MultiplierX);
				deltaDepth = (Distance.FromNativeUnits(mousePosLockedAspect.Y) - otherCornerLocation.Y) * Math.Abs(this.SizingGizmo.MultiplierY);
			}
			else
			{
				Distance2 mousePos = (this.StoredMousePosition + delta + this.ClickOffset).RotateAround(center, -rotation);
				// Multiplying by |multiplier| makes an edge handle leave the other axis at zero
				// change.
				deltaWidth = (mousePos.X - otherCornerLocation.X) * Math.Abs(this.SizingGizmo.MultiplierX);
				deltaDepth = (mousePos.Y - otherCornerLocation.Y) * Math.Abs(this.SizingGizmo.MultiplierY);
			}
			// Example, right handle mx=1 at local x=500 on a 1000 wide object: mouse at 600 gives
			// deltaWidth 100 and newWidth 1100. Left handle mx=-1 at -500 with mouse at -600 gives
			// deltaWidth -100 and newWidth 1000+(-100)(-1)=1100.
			Distance newWidth = this.CurrentInfo.Size.X + deltaWidth * this.SizingGizmo.MultiplierX;
			Distance newDepth = this.CurrentInfo.Size.Y + deltaDepth * this.SizingGizmo.MultiplierY;
			// A change that would go below the minimum is dropped entirely, not clamped, so that
			// axis keeps its previous size.
			if (newWidth < Settings.MinimumBlockSize)
			{
				deltaWidth = Distance.Zero;
			}
			if (newDepth < Settings.MinimumBlockSize)
			{
				deltaDepth = Distance.Zero;
			}
			// Deltas are rounded to 1 mm. The centre shifts by half the signed delta, rotated into
			// world space, so the opposite edge stays fixed: in the example above it moves +50 or
			// -50 along the local X axis.
			Distance2 deltaSize = new Distance2(deltaWidth.Round(Distance.FromMM(1f)), deltaDepth.Round(Distance.FromMM(1f)));
			Distance2 deltaCenter = deltaSize.Scale(0.5f);
			Distance2 newLocation = this.CurrentInfo.Location + deltaCenter.RotateAround(Distance2.Zero, rotation);
			Distance2 newSize = this.CurrentInfo.Size + deltaSize * new Float2(this.SizingGizmo.MultiplierX, this.SizingGizmo.MultiplierY);
			return new RectangularObjectEditInfo(newLocation, newSize, this.CurrentInfo.Rotation);
		}

		protected virtual RectangularObjectEditInfo CalculateRotationInfo(Distance2 delta)
		{
			// Takes the vector from the centre to the current mouse, turns it a quarter turn with
			// CwOrt, and uses its polar angle as the new rotation, matching the handle's placement
			// on the local -Y axis.
			Angle newRotation = (this.StoredMousePosition - this.CurrentInfo.Location + delta).ToNativeUnits().CwOrt().GetPolarAngle();
			return new RectangularObjectEditInfo(this.CurrentInfo.Location, this.CurrentInfo.Size, newRotation);
		}

		private void OnZoomChanged(float newZoom)
		{
			this._currentZoom = newZoom;
			this.RefreshGizmo();
		}

		protected virtual bool IsOverTag(HitTestResult2D[] hitTestResults)
		{
			return hitTestResults.ContainsObject(this.Tag);
		}

		public abstract Distance2[] GetSnappingPoints(Distance2 mousePosition);

		private readonly IUiAdapterShape<Priteza.WP.Drawing.Shapes.Path> _connectionPath;

		private readonly Action<Cursor> _setCursorAction;

		/// <summary>
		/// The reference is readonly, but its members are still changed; the room object helper,
		/// for example, assigns Rotation.
		/// </summary>
		protected readonly RectangularObjectEditInfo CurrentInfo;

		protected readonly Room CurrentRoom;

		protected readonly SizeGizmo[] Gizmos;

		protected readonly RotationGizmo RotationGizmos;

		private readonly SimpleDrawingLayer2D _drawingLayer = new SimpleDrawingLayer2D("RectangleRotateResizeHelper");

		public readonly T Tag;

		private float _currentZoom;

		private LineN<Float2> _lockedAspectSizingLine;

		protected Distance2 ClickOffset;

		protected bool MAspectLocked;

		protected SizeGizmo SizingGizmo;

		protected TransformState State;

		protected Distance2 StoredMousePosition;

		protected readonly RectangularObjectConstraintHelper ConstraintHelper;
	}
}
