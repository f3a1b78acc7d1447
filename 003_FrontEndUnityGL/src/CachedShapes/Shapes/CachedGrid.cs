/*
 * Draws a background grid with GL line calls. The constructor precomputes the two line colours and
 * the start positions. Draw lays vertical lines across the full height, stepping right from
 * _xStart, then horizontal lines across the full width, stepping down from _yStart.
 * CachedShapeRenderer calls Draw when it visits the grid.
 */
using System;
using UnityEngine;
using Priteza.WP;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Annotations;
namespace FrontEnd.UnityGL.CachedShapes.Shapes
{
    public class CachedGrid : ICachedShape
    {
        private readonly Color _bigLineColor;
        private readonly int _height;
        private readonly TheGridShape _shape;
        private readonly Color _smallLineColor;
        private readonly int _width;
        private readonly float _xStart;
        private readonly float _yStart;

        public CachedGrid([NotNull] TheGridShape shape, int height, int width)
        {
            if (shape == null)
                throw new ArgumentNullException("shape");
            _shape = shape;
            _height = height;
            _width = width;
            _bigLineColor = shape.BigLinePen.Color.ToColor();
            _smallLineColor = shape.SmallLinePen.Color.ToColor();
            // The offset is measured from the top edge. With a height of 600 and an offset of 10,
            // the first horizontal line is at y = 590.
            _yStart = height - shape.FirstHorizontalLineOffset;
            _xStart = shape.FirstVerticalLineOffset;
        }
        
        public void Visit(ICachedShapeVisitor visitor)
        {
            visitor.Accept(this);
        }

        public void Draw()
        {
            // All lines are emitted between BeginLines and EndLines.
            Renderer2D.BeginLines();
            Vector3 a = Vector3.zero;
            Vector3 b = Vector3.zero;
            float xPos = _xStart;

            a.y = _height;
            b.y = 0; 
            for (var i = 0; i < _shape.VerticalLines; i++)
            {
                a.x = xPos;
                b.x = xPos;
                bool isBigLine = (i - _shape.VerticalBigLineOffset) % Settings.BigGridLineEvery == 0;
                if (isBigLine)
                    GL.Color(_bigLineColor);
                else
                    GL.Color(_smallLineColor);

                // Both endpoints are snapped to pixels before drawing.
                var tuple = Helper.SnapGridToPixel(a, b);
                Renderer2D.Line(tuple.Item1, tuple.Item2);
                xPos += _shape.LinesStep;
            }
      
            float yPos = _yStart;
            a.x = 0;
            b.x = _width;
            for (var i = 0; i < _shape.HorizontalLines; i++)
            {
                a.y = yPos;
                b.y = yPos;
                bool isBigLine = (i - _shape.HorizontalBigLineOffset) % Settings.BigGridLineEvery == 0;
                if (isBigLine)
                    GL.Color(_bigLineColor);
                else
                    GL.Color(_smallLineColor);

                var tuple = Helper.SnapGridToPixel(a, b);
                Renderer2D.Line(tuple.Item1, tuple.Item2);
                // Moves downward, because horizontal lines start at the top.
                yPos -= _shape.LinesStep;
            }
            Renderer2D.EndLines();
        }
    }
}
