/*
 * Places a region of fixed shape by letting the user drag a ready-made area around the view. The
 * area keeps its size and angle, and it is moved so that its transform's position follows the
 * pointer. A private drawing layer shows a preview that is created once and then updated in place.
 * GetSnappingPoints offers the rectangle corners at the cursor as snap targets. When input ends,
 * the base class's CreateRegion turns the current area into a region through GetRegionArea.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Alpha;
using Priteza.WP.Views.Input;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Area = Priteza.Geom2D.Shapes.Area;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
    public class PredefinedRegionCreateBehavior : RegionCreateBehavior
    {
        private readonly PredefinedRegionDrawingLayer _drawingLayer;
        private Area _predefinedArea;

        /// <summary>
        /// Preview layer holding at most one area shape, reused across updates so that moving does
        /// not add new shapes.
        /// </summary>
        private class PredefinedRegionDrawingLayer:SimpleDrawingLayer2D
        {
            private IUiAdapterShape<AreaShape> _area;

            public void UpdateAreaPreview(Area area)
            {
                // A new shape is built when none exists yet or when the previous one is no longer
                // among the layer's items, for example after the layer was cleared; otherwise only
                // the geometry is swapped.
                if (_area==null || !Items.Contains(_area))
                {
                    var shape = new AreaShape();
                    shape.Area = area;
                    shape.Brush=new Brush(Settings.RegionDrawingPreviewFillColor);
                    shape.Pen=new Pen(Settings.RegionDrawingStrokeColor);
                    _area = new UiAdapterShape<AreaShape>(shape, ZIndexHint.Gizmo, new RegionCreationPreviewTag());
                    AddItem(_area);
                }
                else
                {
                    _area.Shape.Area = area;
                }
            }
        }

        /// <summary>
        /// The preview is pushed immediately, so the area is visible before any pointer input
        /// arrives.
        /// </summary>
        public PredefinedRegionCreateBehavior(RegionFactory factory, Area predefinedArea, AffineTransform predefinedTransform) : base(factory)
        {
            _drawingLayer = new PredefinedRegionDrawingLayer();
            _predefinedArea = predefinedArea;
            CurrentAffineTransform = predefinedTransform;
            BehaviorDrawingLayer[1] = _drawingLayer;
            _drawingLayer.UpdateAreaPreview(predefinedArea);
        }

        protected override Area GetRegionArea()
        {
            return _predefinedArea;
        }

        /// <summary>
        /// Builds a transform with the current width, height and angle but positioned at the
        /// cursor, converted to native units. It then returns that rectangle's polygon corners
        /// converted back to Distance2.
        /// </summary>
        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            double w = CurrentAffineTransform.Width;
            double h = CurrentAffineTransform.Height;
            double angle = CurrentAffineTransform.Angle;
            var cursorPosition = AffineTransform.CreateTransform(w, h, angle,new Vector2D(mousePosition.World2DPosition.X.ToNativeUnits(),mousePosition.World2DPosition.Y.ToNativeUnits()));

            return RegionDrawer.GetRectangleRegionPolygon(cursorPosition).SelectArray<Float2, Distance2>(Distance2.FromNativeUnits);
        }

        /// <summary>
        /// The order matters: the area is first mapped back through the old transform to its
        /// untransformed form, and only then is the transform replaced and reapplied. Applying the
        /// new transform to the already placed area would compound the two. For example, with width
        /// 2, height 1 and angle 30, a pointer at (5, 3) yields a transform with the same 2, 1 and
        /// 30 positioned at (5, 3).
        /// </summary>
        protected override void InputUpdate(Distance2 world2DPosition)
        {
            Area oldArea = _predefinedArea.InverseTransform(CurrentAffineTransform);
            CurrentAffineTransform = AffineTransform.CreateTransform(CurrentAffineTransform.Width, CurrentAffineTransform.Height, CurrentAffineTransform.Angle, new Vector2D (world2DPosition.X.ToNativeUnits(),world2DPosition.Y.ToNativeUnits()));
            _predefinedArea = oldArea.Transform(CurrentAffineTransform);
            _drawingLayer.UpdateAreaPreview(_predefinedArea);
        }

        /// <summary>
        /// Nothing to set up on press, because the area already exists from construction.
        /// </summary>
        protected override void InputStarted(Distance2 worl2DPosition)
        {
        }

        /// <summary>
        /// Releasing the pointer commits whatever area the last InputUpdate produced.
        /// </summary>
        protected override void InputEnded(Distance2 worl2DPosition)
        {
            CreateRegion();
        }
    }
}
