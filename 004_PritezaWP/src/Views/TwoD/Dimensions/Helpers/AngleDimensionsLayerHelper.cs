/*
 * Keeps one composite drawing layer of angle dimensions for a set of objects. For each added
 * object it asks the supplied function for AngleDimensionParameters, builds one AngleDimension per
 * parameter and groups their layers into a single child of the shared layer. A dictionary maps
 * each object to an entry holding its dimensions and child index, which Remove, Update and zoom
 * handling rely on. Zoom changes from the view reach every built dimension through a subscription
 * that Dispose releases. Objects are dictionary keys, so their equality decides what counts as
 * already added.
 */
using System;
using Alpha;
using GalmeRel.Measurements;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.Dimensions.Helpers
{
    /// <summary>
    /// Класс, отвечающий за отрисовку размеров объектов. 
    /// Класс генерит дополнительный слой рисования, в который на угловые размеры по запросу. 
    /// При изменении экранного масштаба размеры обновляются автоматически.
    /// 
    /// Для обновления координат положения размеров нужно запросить их изменения у класса: он впросит функцию у всех добавленных объектов и перерендерит размеры.
    /// </summary>
    /// <typeparam name="T">Тип объектов, для которых строятся угловые размеры.</typeparam>
    public class AngleDimensionsLayerHelper<T> : IDisposable, IWeakEventHandleOwner
    {
        private readonly CompositeDrawingLayer2D _dimensionsLayer;
        private readonly Dictionary<T, DimensionEntry> _drawingLayerIndexes = new Dictionary<T, DimensionEntry>();
        private readonly Func<T, IEnumerable<AngleDimensionParameters>> _getDimensionsObject;
        private readonly IView2D _notifier;

        public AngleDimensionsLayerHelper(IView2D zoomChangeNotifier,
            Func<T, IEnumerable<AngleDimensionParameters>> getDimensions)
        {
            // Created before the subscription below, which is made through this owner.
            Handle = new WeakEventHandle();

            _getDimensionsObject = getDimensions;
            _notifier = zoomChangeNotifier;
            this.SubscribeTo<Action<float>>(_notifier.ZoomChanged, OnZoomChanged);
            _dimensionsLayer = new CompositeDrawingLayer2D("Dimensions drawing layer");
        }

        public void Dispose()
        {
            Handle.UnsubscribeAll();
        }

        public WeakEventHandle Handle { get; private set; }

        /// <summary>
        /// Добавляет объект и строит размер для него
        /// </summary>
        public void Add(T objectToAdd)
        {
            if (_drawingLayerIndexes.ContainsKey(objectToAdd))
            {
                throw new InvalidOperationException("Object already added");
            }
            // ToArray takes a snapshot, so the function runs once per Add. An empty sequence still
            // adds an empty composite child and an entry.
            AngleDimensionParameters[] dimensionsParameters = _getDimensionsObject(objectToAdd).ToArray();
            DimensionEntry entry = MakeEntryForParametersAndAddLayer(dimensionsParameters);
            _drawingLayerIndexes.Add(objectToAdd, entry);
        }

        /// <summary>
        /// Удаляет все размеры из слоя
        /// </summary>
        public void Clear()
        {
            // The keys are copied first because Remove changes the dictionary, which would break a
            // live enumeration.
            foreach (T v in _drawingLayerIndexes.Keys.ToArray())
            {
                Remove(v);
            }
        }

        /// <summary>
        /// возвращает слой, который нужно отрисовать.
        /// </summary>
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
            // Detaches the object's dimensions through the child index stored in its entry.
            _dimensionsLayer.RemoveChildNode(entry.LayerIndex);
            _drawingLayerIndexes.Remove(objectToRemove);
        }

        /// <summary>
        /// Запускает обновление положений добавленных размеров.
        /// </summary>
        public void Update()
        {
            // Entries are edited in place rather than replaced, so the dictionary itself is not
            // modified during enumeration. Each object's dimensions are rebuilt from fresh
            // parameters and its child is re-added, possibly at a new index, which the entry
            // records.
            foreach (System.Collections.Generic.KeyValuePair<T, DimensionEntry> e in _drawingLayerIndexes)
            {
                AngleDimensionParameters[] dimPars = _getDimensionsObject(e.Key).ToArray();
                _dimensionsLayer.RemoveChildNode(e.Value.LayerIndex);
                DimensionEntry entry = MakeEntryForParametersAndAddLayer(dimPars);
                e.Value.LayerIndex = entry.LayerIndex;
                e.Value.Parameters = entry.Parameters;
                e.Value.Dimensions = entry.Dimensions;
            }
        }

        private AngleDimension MakeDimension(AngleDimensionParameters parameter)
        {
            Action<Angle> action = null;
            if (parameter.OnEdited != null)
            {
                // The old angle is parsed from Text once, with invariant culture, when the
                // dimension is built. The callback receives that value together with the new
                // angle, and only a rebuild in Update refreshes it.
                Angle oldDistance = Angle.ParseDegrees(parameter.Text, System.Globalization.CultureInfo.InvariantCulture);
                action = (newDistance) =>
                {
                    parameter.OnEdited(newDistance, oldDistance);
                };
            }

            // The current view zoom is passed in so a new dimension starts at the right scale;
            // later changes arrive through OnZoomChanged.
            return new AngleDimension(parameter.Text,
                parameter.Position,
                parameter.Vector0,
                parameter.Vector1,
                parameter.DimensionOffset,
                parameter.DimensionsColor,
                parameter.DimensionsTextColor,
                parameter.Clockwize,
                _notifier.Zoom,
                action,
                null);
        }

        private DimensionEntry MakeEntryForParametersAndAddLayer(AngleDimensionParameters[] dimensionsParameters)
        {
            AngleDimension[] dimensions = new AngleDimension[dimensionsParameters.Length];
            for (int i = 0; i < dimensionsParameters.Length; i++)
            {
                dimensions[i] = MakeDimension(dimensionsParameters[i]);
            }

            IDrawingLayer<IUiAdapterShape>[] layers = new IDrawingLayer<IUiAdapterShape>[dimensions.Length];
            for (int i = 0; i < dimensions.Length; i++)
            {
                layers[i] = dimensions[i].GetDrawingLayer();
            }
            // All dimensions of one object share a single child node, so one index is enough to
            // remove them together.
            CompositeDrawingLayer2D resultDimensionsLayer = new CompositeDrawingLayer2D(layers);
            int layerIndex = _dimensionsLayer.AddChildNode(resultDimensionsLayer);
            return new DimensionEntry(dimensionsParameters, dimensions, layerIndex);
        }

        private void OnZoomChanged(float f)
        {
            // Only pushes the zoom to existing dimensions; it neither calls the parameter function
            // nor rebuilds layers.
            foreach (DimensionEntry entry in _drawingLayerIndexes.Values)
            {
                foreach (AngleDimension dimension in entry.Dimensions)
                {
                    dimension.UpdateZoom(f);
                }
            }
        }

        /// <summary>
        /// Mutable holder, so Update can swap in new dimensions and a new index without touching
        /// the dictionary.
        /// </summary>
        private class DimensionEntry
        {
            public AngleDimension[] Dimensions;
            public int LayerIndex;
            public AngleDimensionParameters[] Parameters;

            public DimensionEntry(AngleDimensionParameters[] parameters, AngleDimension[] dimensions, int layerIndex)
            {
                Parameters = parameters;
                Dimensions = dimensions;
                LayerIndex = layerIndex;
            }
        }
    }
}
