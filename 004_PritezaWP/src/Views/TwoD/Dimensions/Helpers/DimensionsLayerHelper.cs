/*
 * Keeps one shared composite drawing layer of dimension graphics for a set of keyed objects,
 * building each object's dimensions from the parameters the supplied function returns. Add, Update
 * and Remove create, rebuild or drop an object's child layer inside that composite, and a
 * dictionary maps each object to the index the composite returned along with its built dimensions.
 * Zoom changes from the view arrive through a weak subscription made in the constructor and are
 * pushed into every built dimension; Dispose ends that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;

namespace Priteza.WP.Views.TwoD.Dimensions.Helpers
{
    public class DimensionsLayerHelper<T>  : IDisposable, IWeakEventHandleOwner
    {
        private readonly CompositeDrawingLayer2D _dimensionsLayer;
        /// <summary>
        /// Maps each added object to its child layer index and built dimensions; Update, Remove,
        /// Clear and zoom handling all work through it.
        /// </summary>
        private readonly Dictionary<T, DimensionEntry> _drawingLayerIndexes = new Dictionary<T, DimensionEntry>();
        private readonly Func<T, IEnumerable<DimensionParameters>> _getDimensionsObject;
        private readonly IView2D _notifier;

        public DimensionsLayerHelper(IView2D zoomChangeNotifier, Func<T, IEnumerable<DimensionParameters>> getDimensions)
        {
            Handle = new WeakEventHandle();
            _getDimensionsObject = getDimensions;
            _notifier = zoomChangeNotifier;
            this.SubscribeTo(_notifier.ZoomChanged, OnZoomChanged);
            _dimensionsLayer = new CompositeDrawingLayer2D("Dimensions drawing layer");
        }

        public WeakEventHandle Handle { get; private set; }

        public void Add(T objectToAdd)
        {
            // An object may be added only once; a second Add with an equal key throws before the
            // getter runs.
            if (_drawingLayerIndexes.ContainsKey(objectToAdd)) throw new InvalidOperationException("Object already added");
            // Materialized once, so the same parameters build the dimensions and are stored in the
            // entry.
            var parameters = _getDimensionsObject(objectToAdd).ToArray();
            var entry = MakeEntryForParametersAndAddLayer(parameters);
            _drawingLayerIndexes.Add(objectToAdd, entry);
        }

        public void Clear()
        {
            // Keys are copied first because Remove changes the dictionary, and changing a
            // Dictionary while enumerating it throws.
            foreach (var key in _drawingLayerIndexes.Keys.ToArray())
            {
                Remove(key);
            }
        }

        public void Dispose()
        {
            Handle.UnsubscribeAll();
        }

        public IDrawingLayer<IUiAdapterShape> GetDrawingLayer()
        {
            return _dimensionsLayer;
        }

        public void Remove(T objectToRemove)
        {
            DimensionEntry entry;
            if (!_drawingLayerIndexes.TryGetValue(objectToRemove, out entry))
            {
                throw new ArgumentException("Object was not added.");
            }
            // Uses the index stored at Add or at the last Update to take the object's child layer
            // out of the composite.
            _dimensionsLayer.RemoveChildNode(entry.LayerIndex);
            _drawingLayerIndexes.Remove(objectToRemove);
        }

        public void Update()
        {
            // Each object's parameters are fetched again, its old child layer is removed and a new
            // one added; the existing entry object is overwritten field by field, so the
            // dictionary itself is left unchanged while it is enumerated.
            foreach (var item in _drawingLayerIndexes)
            {
                var parameters = _getDimensionsObject(item.Key).ToArray();
                _dimensionsLayer.RemoveChildNode(item.Value.LayerIndex);
                var newEntry = MakeEntryForParametersAndAddLayer(parameters);
                item.Value.LayerIndex = newEntry.LayerIndex;
                item.Value.Parameters = newEntry.Parameters;
                item.Value.Dimensions = newEntry.Dimensions;
            }
        }

        private Dimension2D MakeDimension(DimensionParameters parameter)
        {
            // Both stay null when the parameters carry no OnEdited callback, giving a dimension
            // with no edit handler and no subscriber.
            Action<GalmeRel.Measurements.Distance> onEdit = null;
            IDimensionEditEventSubscriber subscriber = null;
            if (parameter.OnEdited != null)
            {
                subscriber = _notifier.ShapeEditSubscriptionManager;
                // Parsed once, when the dimension is built, so the callback later reports the new
                // value together with the distance the label showed at that time.
                var oldDistance = Utils.DistanceParser.Parse(parameter.Text, System.Globalization.CultureInfo.InvariantCulture);
                onEdit = (GalmeRel.Measurements.Distance newDistance) =>
                {
                    parameter.OnEdited(newDistance, oldDistance);
                };
            }
            // Starts at the view's current zoom; later zoom changes are applied through
            // OnZoomChanged.
            return new Dimension2D(parameter.Type, parameter.Text, parameter.Point1, parameter.Point2, parameter.DimensionOffset, parameter.DimensionsColor, parameter.DimensionsTextColor, _notifier.Zoom, onEdit, subscriber);
        }

        /// <summary>
        /// Builds one Dimension2D per parameter, wraps their layers in a fresh composite and adds
        /// it to the shared layer; an empty array still adds an empty child.
        /// </summary>
        private DimensionEntry MakeEntryForParametersAndAddLayer(DimensionParameters[] dimensionsParameters)
        {
            var dimensions = new Dimension2D[dimensionsParameters.Length];
            for (int i = 0; i < dimensionsParameters.Length; ++i)
            {
                dimensions[i] = MakeDimension(dimensionsParameters[i]);
            }
            var layers = new IDrawingLayer<IUiAdapterShape>[dimensions.Length];
            for (int i = 0; i < dimensions.Length; ++i)
            {
                layers[i] = dimensions[i].GetDrawingLayer();
            }
            var dimensionsLayer = new CompositeDrawingLayer2D(layers);
            var layerIndex = _dimensionsLayer.AddChildNode(dimensionsLayer);
            return new DimensionEntry(dimensionsParameters, dimensions, layerIndex);
        }

        private void OnZoomChanged(float f)
        {
            foreach (var entry in _drawingLayerIndexes.Values)
            {
                foreach (var dimension in entry.Dimensions)
                {
                    dimension.UpdateZoom(f);
                }
            }
        }

        private class DimensionEntry
        {
            public Dimension2D[] Dimensions;
            public int LayerIndex;
            public DimensionParameters[] Parameters;

            public DimensionEntry(DimensionParameters[] parameters, Dimension2D[] dimensions, int layerIndex)
            {
                Parameters = parameters;
                Dimensions = dimensions;
                LayerIndex = layerIndex;
            }
        }
    }
}
