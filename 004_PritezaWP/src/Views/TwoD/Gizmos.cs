/*
 * Gizmo handles that can be picked in the 2D view: a square size handle and three circular handles
 * for offset, rotation and pin. Each wraps one UI adapter shape. `SetLocation` moves that shape
 * and sizes it from a screen-space setting, converted to world millimetres at the given zoom.
 * `Clone` copies the geometry into a new adapter at the Gizmo z-index and copies the tags, so a
 * clone is picked the same way as its source.
 */
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Alpha;
using System;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos
{
        /// <summary>
        /// Square handle; `MultiplierX` and `MultiplierY` are carried over unchanged by `Clone`.
        /// </summary>
        public class SizeGizmo: IPickableItem, ICloneable<IPickableItem>
        {
            public readonly float MultiplierX;
            public readonly float MultiplierY;
            public readonly IUiAdapterShape<PolygonShape> Shape;

            public SizeGizmo(float multiplierX, float multiplierY, IUiAdapterShape<PolygonShape> shape)
            {
                MultiplierX = multiplierX;
                MultiplierY = multiplierY;
                Shape = shape;
            }

            /// <summary>
            /// The clone gets its own shape copy and adapter, so moving the clone never moves the
            /// original; tags are copied explicitly because the new adapter starts without them.
            /// </summary>
            public IPickableItem Clone()
            {
                var clone = new SizeGizmo(MultiplierX, MultiplierY,
                    new UiAdapterShape<PolygonShape>(Shape.Shape.Clone(), ZIndexHint.Gizmo));
                clone.Shape.Tags.Add(Shape.Tags.ToArray());
                return clone;
            }

            public bool IsSelectable => true;

            /// <summary>
            /// Replaces the whole path with a square whose two sides are both `GizmoSideLength`
            /// converted from screen to world space at `zoom`, so each call rebuilds the geometry
            /// rather than translating it.
            /// </summary>
            public void SetLocation(Float2 location, float zoom)
            {
                Shape.Shape.Path = PolygonBuilder.MakeRectangle(
                    location,
                    CoordinateSpaceConverter.ScreenToWorld(Settings.GizmoSideLength, zoom).ToMM(),
                    CoordinateSpaceConverter.ScreenToWorld(Settings.GizmoSideLength, zoom).ToMM()
                );
            }
        }

        public class OffsetGizmo : IPickableItem, ICloneable<IPickableItem>
        {
            public readonly IUiAdapterShape<Pie> Shape;

            public OffsetGizmo(IUiAdapterShape<Pie> shape)
            {
                Shape = shape;
            }

            /// <summary>
            /// Same cloning pattern as `SizeGizmo`: a cloned `Pie` in a new Gizmo-layer adapter,
            /// plus copied tags.
            /// </summary>
            public IPickableItem Clone()
            {
                var clone = new OffsetGizmo(new UiAdapterShape<Pie>(Shape.Shape.Clone(), ZIndexHint.Gizmo));
                clone.Shape.Tags.Add(Shape.Tags.ToArray());
                return clone;
            }
            public bool IsSelectable => true;

            /// <summary>
            /// Sets `RadiusX` and `RadiusY` to the same converted `RegionOffsetGizmoRadius`, so the
            /// pie is always a circle centred on `location`.
            /// </summary>
            public void SetLocation(Float2 location, float zoom)
            {
                Shape.Shape.Location = location;
                var screenScaledRegionOffsetSize = CoordinateSpaceConverter.ScreenToWorld(Settings.RegionOffsetGizmoRadius, zoom).ToMM();
                Shape.Shape.RadiusY = Shape.Shape.RadiusX = screenScaledRegionOffsetSize;
            }
        }

        public class RotationGizmo : IPickableItem, ICloneable<IPickableItem>
        {
            public readonly IUiAdapterShape<Pie> Shape;

            public RotationGizmo(IUiAdapterShape<Pie> shape)
            {
                Shape = shape;
            }
            public IPickableItem Clone()
            {
                var clone = new RotationGizmo(new UiAdapterShape<Pie>(Shape.Shape.Clone(), ZIndexHint.Gizmo));
                clone.Shape.Tags.Add(Shape.Tags.ToArray());
                return clone;
            }

            public bool IsSelectable => true;

            /// <summary>
            /// The radius is `GizmoSideLength` / 1.7 before conversion; for a side of 17 screen
            /// units that is a radius of 10, and a diameter of 20, slightly wider than the size
            /// handle's square.
            /// </summary>
            public void SetLocation(Float2 location, float zoom)
            {
                Shape.Shape.Location = location;
                var origSize = CoordinateSpaceConverter.ScreenToWorld(Settings.GizmoSideLength / 1.7f, zoom).ToMM();
                Shape.Shape.RadiusY = Shape.Shape.RadiusX = origSize;
            }
        }

        public class PinGizmo : IPickableItem, ICloneable<IPickableItem>
        {
            public readonly IUiAdapterShape<Pie> Shape;

            public PinGizmo(IUiAdapterShape<Pie> shape)
            {
                Shape = shape;
            }

            public IPickableItem Clone()
            {
                var clone = new PinGizmo(new UiAdapterShape<Pie>(Shape.Shape.Clone(), ZIndexHint.Gizmo));
                clone.Shape.Tags.Add(Shape.Tags.ToArray());
                return clone;
            }
            public bool IsSelectable => true;

            /// <summary>
            /// Like the offset handle, but sized from `RegionOffsetKeyPointRadius`.
            /// </summary>
            public void SetLocation(Float2 location, float zoom)
            {
                Shape.Shape.Location = location;
                var screenScaledRegionOffsetSize = CoordinateSpaceConverter.ScreenToWorld(Settings.RegionOffsetKeyPointRadius, zoom).ToMM();
                Shape.Shape.RadiusY = Shape.Shape.RadiusX = screenScaledRegionOffsetSize;
            }
        }
}
