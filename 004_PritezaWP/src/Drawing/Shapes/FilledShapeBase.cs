/*
 * Base for shapes with a brush and a pen, where T is the concrete shape type, so Clone returns
 * that type. Clone follows a fixed sequence: the subclass creates an empty instance in Construct,
 * the base copies the pen and brush, and then FillCloned copies the subclass state.
 */
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    public abstract class FilledShapeBase<T> : ShapeBase<T>, IFilledShape where T : FilledShapeBase<T>
    {
        private Brush _brush;
        private Pen _pen;

        protected FilledShapeBase()
        {
        }

        public Brush Brush
        {
            get { return _brush; }
            set { _brush = value; NotifyChanged(); }
        }

        public Pen Pen
        {
            get { return _pen; }
            set { _pen = value; NotifyChanged(); }
        }

        protected abstract T Construct();
        protected abstract void FillCloned(T clone);

        public sealed override T Clone()
        {
            var newInstance = Construct();

            // The fields are set directly, bypassing the setters, so the new clone raises no
            // change notification. The Pen and Brush instances are shared, and both expose only
            // readonly fields.
            newInstance._pen = _pen;
            newInstance._brush = _brush;
            FillCloned(newInstance);

            return newInstance;
        }
    }
}
