/*
 * Collects points from visited shapes and reports their overall bounds, either as a
 * Distance2Rectangle or as a BoundingBoxN. Each Accept overload adds the points of one kind of
 * shape to a shared list and skips shapes marked as background objects. Area shapes, pies and
 * images add the corners of their bounding rectangles, polygons and paths add their own points,
 * and lines, text, grids and empty shapes add nothing. Both properties rebuild their result from
 * the whole list on every read. The list is never cleared, so one instance measures one pass, as
 * FrameAll does by visiting every visible shape before it reads the rectangle.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
    public class ShapeBoundsCalculator : IUiAdapterShapesVisitor
    {
        public ShapeBoundsCalculator()
        {
        }

        /// <summary>
        /// Rebuilt from the full point cloud on each read, so it covers every shape visited up to
        /// that moment.
        /// </summary>
        public Priteza.WP.Drawing.Measurements.Distance2Rectangle Distance2Rectangle
        {
            get { return Priteza.WP.Drawing.Measurements.Distance2Rectangle.FromNativePoints(_pointCloud.ToArray()); }
        }

        public BoundingBoxN<Float2> BoundBox
        {
            get { return BoundingBoxN.FromPoints(_pointCloud.ToArray()); }
        }

        public void Accept(IUiAdapterShape<AreaShape> polygon)
        {
            // Background objects are skipped so they never widen the bounds.
            if (polygon.Shape.BackgroundObject)
                return;

            // The two corners are enough, because only the extreme points of the cloud decide its
            // bounds.
            var box = polygon.Shape.GetBoundingRect();
            _pointCloud.Add(box.Minimum);
            _pointCloud.Add(box.Maximum);
        }

        public void Accept(IUiAdapterShape<PolygonShape> polygon)
        {
            if (polygon.Shape.BackgroundObject)
                return;

            foreach (Float2 point in polygon.Shape.Path)
            {
                _pointCloud.Add(point);
            }
        }


        public void Accept(IUiAdapterShape<Pie> ellipse)
        {
            if (ellipse.Shape.BackgroundObject)
                return;

            // A pie adds the corners of its bounding rectangle, not points along its arc.
            foreach (var point in ellipse.Shape.GetBoundingRect().GetPolygon())
            {
                _pointCloud.Add(point);
            }
        }

        public void Accept(IUiAdapterShape<Path> path)
        {
            if (path.Shape.BackgroundObject)
                return;

            foreach (Float2 point in path.Shape.Points)
            {
                _pointCloud.Add(point);
            }
        }

        public void Accept(IUiAdapterShape<Image> image)
        {
            if (image.Shape.BackgroundObject)
                return;

            foreach (var point in image.Shape.GetBoundingRect().GetPolygon())
            {
                _pointCloud.Add(point);
            }
        }

        /// <summary>
        /// Lines, text, grids and empty shapes add no points, so they never change the bounds.
        /// </summary>
        public void Accept(IUiAdapterShape<LineShape> line)
        {
        }

        public void Accept(IUiAdapterShape<Text> text)
        {
        }

        public void Accept(IUiAdapterShape<TheGridShape> grid)
        {
        }

        public void Accept(EmptyShape emptyShape)
        {
        }

        #region Backing Stores

        /// <summary>
        /// Only grows; each Accept appends to it.
        /// </summary>
        private readonly List<Float2> _pointCloud = new List<Float2>();

        #endregion
    }
}
