/*
 * Pairs a required shape with an outline value, exposing only the corner type publicly.
 */
using System;

namespace Priteza.Geom2D.Shapes.Outline
{
    public sealed class ShapeOutline
    {
        private Shape m_shape;
        private double m_outlineValue;
        private CornerType m_cornerType;

        public ShapeOutline(Shape shape, Double value)
        {
            // A null shape is rejected here, so the private Shape getter never returns null; the
            // value itself is stored unchecked.
            if (shape == null)
            {
                throw new ArgumentNullException("shape");
            }
            m_shape = shape;
            m_outlineValue = value;
        }

        private Shape Shape
        {
            get { return m_shape; }
        }

        private Double OutlineValue
        {
            get { return m_outlineValue; }
        }

        public CornerType CornerType
        {
            get { return m_cornerType; }
        }
    }
}
