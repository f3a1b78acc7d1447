/*
 * Image shape placed by a centre point, a rotation and a scale, with a texture descriptor. Scale
 * doubles as the size in drawing units: GetCorners builds the axis-aligned rectangle around
 * Location, and both bounds and picking rotate those four corners about Location before using
 * them. Every property setter stores the value first and then raises the change notification from
 * ShapeBase.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.Geometry;

namespace Priteza.WP.Drawing.Shapes
{
    public class Image : ShapeBase<Image>
    {
        private Float2 _location;
        private Angle _rotation;
        private Float2 _scale;
        private ITextureDescriptor _texture;

        /// <summary>
        /// Location and Rotation keep their default values and Texture stays null.
        /// </summary>
        public Image()
        {
            // Set default scale
            _scale = new Float2(1f);
        }

        public Image(Float2 location, Angle rotation, Float2 scale, ITextureDescriptor texture)
        {
            _location = location;
            _rotation = rotation;
            _scale = scale;
            _texture = texture;
        }

        public Float2 Location
        {
            get { return _location; }
            set
            {
                _location = value;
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

        public Float2 Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                NotifyChanged();
            }
        }

        public ITextureDescriptor Texture
        {
            get { return _texture; }
            set
            {
                _texture = value;
                NotifyChanged();
            }
        }

        /// <summary>
        /// The copy shares the texture descriptor reference and leaves BackgroundObject false with
        /// no Changed listener, since only the four Image fields are passed on.
        /// </summary>
        public override Image Clone()
        {
            return new Image(_location, _rotation, _scale, _texture);
        }

        /// <summary>
        /// Scale is returned unchanged, the same value that sizes the corners.
        /// </summary>
        public Float2 GetActualSize() { return _scale; }

        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            // Example: Location (10,10) and Scale (4,2) give corners (8,9), (12,9), (12,11),
            // (8,11); at a 90 degree rotation their box spans 2 in X and 4 in Y.
            IEnumerable<Float2> corners = GetCorners(_location, _scale.X, _scale.Y);
            IEnumerable<Float2> rotatedCorners = corners.Select(t => t.RotateAround(_location, _rotation));

            return BoundingBoxN.FromPoints(rotatedCorners);
        }

        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            IEnumerable<Float2> corners = GetCorners(_location, _scale.X, _scale.Y);
            // The rotated corners form the hull that PolygonTools tests; only an exact tolerance
            // of 0 selects the overload without tolerance.
            var hullVertices = corners.Select(t => t.RotateAround(_location, _rotation)).ToArray();

            return tolerance.Equals(0f) ? PolygonTools.ContainsPoint(hullVertices, point) : PolygonTools.ContainsPoint(hullVertices, point, tolerance);
        }

        /// <summary>
        /// Corners run in order around the rectangle, so consecutive entries share an edge:
        /// min-min, max-min, max-max, min-max.
        /// </summary>
        private static IEnumerable<Float2> GetCorners(Float2 center, float width, float height)
        {
            var corners = new Float2[4];

            corners[0] = new Float2(center.X - width / 2, center.Y - height / 2);
            corners[1] = new Float2(center.X + width / 2, center.Y - height / 2);
            corners[2] = new Float2(center.X + width / 2, center.Y + height / 2);
            corners[3] = new Float2(center.X - width / 2, center.Y + height / 2);

            return corners;
        }
    }
}
