/*
 * Text shape holding a base point with its position rule, a brush, a rotation, an integer size,
 * the string and a kerning factor. Each of these setters stores the value and then raises the
 * change notification, while IsEditable is a plain auto-property and raises none. The shape
 * reports no bounding box and is never hit by ContainsPoint.
 */
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing.Shapes
{
    public class Text : ShapeBase<Text>
    {
        private Float2 _basePoint;
        private BasePointPosition _basePointPosition;
        private Brush _brush;
        private Angle _rotation;
        private int _size;
        private string _theText;
        /// <summary>
        /// Kerning starts at 1; the other fields start at their defaults, so TheText is null and
        /// Size is 0 until set.
        /// </summary>
        private float _kerningMultiplier = 1f;

        public Text()
        {
        }

        public Float2 BasePoint
        {
            get { return _basePoint; }
            set
            {
                _basePoint = value;
                NotifyChanged();
            }
        }

        public BasePointPosition BasePointPosition
        {
            get { return _basePointPosition; }
            set
            {
                _basePointPosition = value;
                NotifyChanged();
            }
        }

        public Brush Brush
        {
            get { return _brush; }
            set
            {
                _brush = value;
                NotifyChanged();
            }
        }

        public bool IsEditable { get; set; }

        public float KerningMultiplier
        {
            get { return _kerningMultiplier; }
            set
            {
                _kerningMultiplier = value;
                NotifyChanged();
            }
        }

        public Angle Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                NotifyChanged();
            }
        }

        public int Size
        {
            get { return _size; }
            set
            {
                _size = value;
                NotifyChanged();
            }
        }

        public string TheText
        {
            get { return _theText; }
            set
            {
                _theText = value;
                NotifyChanged();
            }
        }

        public override Text Clone()
        {
            // The object initializer writes the backing fields directly, so building the copy
            // raises no notifications; BackgroundObject is not copied and no listener is attached.
            return new Text
                   {
                       _basePointPosition = _basePointPosition,
                       _basePoint = _basePoint,
                       _brush = _brush,
                       _theText = _theText,
                       _size = _size,
                       _rotation = _rotation,
                       _kerningMultiplier = _kerningMultiplier,
                       IsEditable = IsEditable
                   };
        }

        /// <summary>
        /// Every call throws, whatever the state of the text.
        /// </summary>
        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            // Our new text-logic computes bounding rects only after the text has been layouted.
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Always false, so hit-testing through this method never selects a Text.
        /// </summary>
        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            return false;
        }
    }
}
