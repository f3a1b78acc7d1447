/*
 * A pickable square handle used to resize items in the wall view. It holds the multipliers that
 * control how a drag on it affects the constraint and the position. SetLocation rebuilds its
 * polygon as a square whose side is a fixed screen length converted to world units at the given
 * zoom. Clone copies the multipliers, clones the shape and copies its tags onto the new shape.
 */
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Alpha;
using Priteza.WP.Shared.DataModel;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.Gizmos
{
        public class WallViewSizeGizmo : IPickableItem
        {
            public readonly Float2 ConstraintMultiplier;
            public readonly Float2 PositionMultiplier;
            public readonly IUiAdapterShape<PolygonShape> Shape;
            /// <summary>
            /// The only mutable field; the other multipliers and the shape are fixed at
            /// construction.
            /// </summary>
            public GizmoMultiplierMatrix MatrixMultiplier;

            public WallViewSizeGizmo(GizmoMultiplierMatrix matrix, Float2 constraintMultiplier, Float2 positionMultiplier, IUiAdapterShape<PolygonShape> polygon)
            {
                MatrixMultiplier = matrix;
                ConstraintMultiplier = constraintMultiplier;
                PositionMultiplier = positionMultiplier;
                Shape = polygon;
            }

            public IPickableItem Clone()
            {
                // The cloned shape gets gizmo z-order and starts with no tags, so the original's
                // tags are added afterwards.
                var copy = new WallViewSizeGizmo(MatrixMultiplier, ConstraintMultiplier, PositionMultiplier,
                                                 new UiAdapterShape<PolygonShape>(Shape.Shape.Clone(), ZIndexHint.Gizmo));
                copy.Shape.Tags.Add(Shape.Tags.ToArray());
                return copy;
            }

            public void SetLocation(Float2 location, float zoom)
            {
                // The side is GizmoSideLength screen units converted at the current zoom, so the
                // handle keeps the same size on screen as the zoom changes.
                Shape.Shape.Path = PolygonBuilder.MakeRectangle(location,
                                                                CoordinateSpaceConverter.ScreenToWorld(Settings.GizmoSideLength,
                                                                                  zoom).ToMM(),
                                                                                  CoordinateSpaceConverter.ScreenToWorld(Settings.GizmoSideLength,
                                                                                  zoom).ToMM());
            }

            public bool IsSelectable
            {
                get
                {
                    // Every size gizmo reports itself as selectable.
                    return true;
                }
            }
        }
}
