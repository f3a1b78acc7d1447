/*
 * Hit-tests clicks against text shapes. Each text Id has one rotated polygon built from its box,
 * and adding an Id that already exists replaces its polygon. TryGetClickedText returns the first
 * stored text whose polygon contains the point.
 */
using Priteza.WP.Drawing.Shapes;
using GalmeRel;
using GalmeRel.Shapes2;
using System.Collections.Generic;
using System.Linq;

namespace FrontEnd.UnityGL
{
    public class TextInteractionLayer
    {
        private readonly Dictionary<long, ConvexHullTextContainer> _shapes = 
            new Dictionary<long, ConvexHullTextContainer>();

        public void AddTextShape(IUiAdapterShape<Text> text, 
            Float2 center, Float2 dimensions, Float2 rotationPoint, float rotation,
            float additionalScale)
        {
            // A repeated Id is sent to the update path, because Dictionary.Add would throw on a
            // duplicate key.
            if (_shapes.ContainsKey(text.Id))
            {
                UpdateTextShape(text, center, dimensions, rotationPoint, rotation, additionalScale);
                return;
            }

            // The box that BoundingBoxN.Inflate builds around center, using dimensions scaled by
            // additionalScale, is turned into a polygon and rotated about rotationPoint.
            var rotatedTextHull = BoundingBoxN.Inflate(center, dimensions.Scale(additionalScale)).GetPolygon()
                .RotateAround(rotationPoint, rotation);

            _shapes.Add(text.Id, 
                new ConvexHullTextContainer
                {
                    TextHull = rotatedTextHull, 
                    TextShape = text
                });
        }

        public void UpdateTextShape(IUiAdapterShape<Text> text, 
            Float2 center, Float2 dimensions, Float2 rotationPoint, float rotation,
            float additionalScale)
        {
            var rotatedTextHull = BoundingBoxN.Inflate(center, dimensions.Scale(additionalScale)).GetPolygon()
                .RotateAround(rotationPoint, rotation);

            // The indexer inserts as well as replaces, so this also works for an Id not yet
            // stored.
            _shapes[text.Id] = new ConvexHullTextContainer
            {
                TextHull = rotatedTextHull, 
                TextShape = text
            };
        }
        
        public void Remove(IUiAdapterShape<Text> text)
        {
            // Removing an Id that is not stored does nothing.
            _shapes.Remove(text.Id);
        }

        public void Clear()
        {
            _shapes.Clear();
        }

        public bool TryGetClickedText(Float2 mousePosition, out IUiAdapterShape<Text> shape)
        {
            // Dictionary order is not defined, so when hulls overlap, which text is returned is
            // not fixed.
            foreach (var item in _shapes.Where(item => item.Value.TextHull.ToArray().ContainsPoint(mousePosition)))
            {
                shape = item.Value.TextShape;
                return true;
            }

            shape = null;
            return false;
        }

        private class ConvexHullTextContainer
        {
            public IEnumerable<Float2> TextHull;
            public IUiAdapterShape<Text> TextShape;
        }
    }
}
