/*
 * A drawing layer that holds a single grid shape, drawn with separate pens for big and small lines
 * and given the grid z-index and a GridTag.
 */
using GalmeRel;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD
{
    internal class GridDrawingLayer : SimpleDrawingLayer2D
    {
        private readonly IUiAdapterShape<TheGridShape> _gridShape;

        public GridDrawingLayer(Float4 largeGridColor, Float4 smallGridColor)
        {
            Name = "grid drawing layer";
            var gridShape = new TheGridShape();
            gridShape.BigLinePen = new Pen(largeGridColor);
            gridShape.SmallLinePen = new Pen(smallGridColor);
            _gridShape = new UiAdapterShape<TheGridShape>(gridShape, ZIndexHint.Grid, new GridTag());
            AddItem(_gridShape);
        }

        /// <summary>
        /// Calls Touch on the existing adapter; no new shape is created.
        /// </summary>
        public void Refresh()
        {
            _gridShape.Touch();
        }
    }
}
