/*
 * Common base for drawable shapes, typed on the concrete shape so that Clone returns that type. It
 * holds a single change listener and a background flag, and NotifyChanged passes the shape itself
 * to the listener when one is set.
 */
using Alpha;
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    public abstract class ShapeBase<T> : IShape, IChangeNotifier where T : ShapeBase<T>
    {
        private ChangeNotificationListener _changed;
        private bool _backgroundObject;

        public ChangeNotificationListener Changed
        {
            get
            {
                return _changed;
            }
            set
            {
                // One listener at a time: assigning a new listener while one is attached throws,
                // and null can always be assigned to detach.
                if (_changed != null && value != null)
                {
                    throw new System.InvalidOperationException();
                }
                _changed = value;
            }
        }

        public bool BackgroundObject
        {
            get { return _backgroundObject; }
            // Raises the notification even when the new value equals the old one.
            set
            {
                _backgroundObject = value;
                NotifyChanged();
            }
        }

        public abstract BoundingBoxN<Float2> GetBoundingRect();
        public abstract bool ContainsPoint(Float2 point, float tolerance);
        public abstract T Clone();

        protected void NotifyChanged()
        {
            ChangeNotificationListener changed = Changed;
            changed?.Invoke(this);
        }
    }
}
