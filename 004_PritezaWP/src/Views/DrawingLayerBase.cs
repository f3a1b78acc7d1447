/*
 * Provides an abstract IDrawingLayer<T> base, with a settable Name and Items defined by
 * subclasses, and a shared layer with no items.
 */
using System.Collections.Generic;
using Alpha.HierarchicalContainer;

namespace Priteza.WP.Views
{
    public abstract class DrawingLayerBase<T> : IDrawingLayer<T>
    {
        public abstract IEnumerable<T> Items { get; }
        public string Name { get; set; }

        protected DrawingLayerBase()
        {
        }
    }

    public class EmptyDrawingLayer<T> : IDrawingLayer<T>
    {
        /// <summary>
        /// The private constructor keeps this the sole instance for each T.
        /// </summary>
        public static readonly EmptyDrawingLayer<T> Instance = new EmptyDrawingLayer<T>();

        private EmptyDrawingLayer()
        {
        }

        /// <summary>
        /// The yield break gives an empty sequence on every enumeration.
        /// </summary>
        public IEnumerable<T> Items { get { yield break; } }

        public string Name { get { return "Empty layer"; } }
    }
}
