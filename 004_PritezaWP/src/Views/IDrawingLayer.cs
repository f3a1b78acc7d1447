using Alpha.HierarchicalContainer;

namespace Priteza.WP.Views
{
    /// <summary>
    /// A named set of items a view draws (shapes in 2D, scene objects in 3D). Layers nest, so a
    /// composite layer is itself a layer.
    /// </summary>
    public interface IDrawingLayer<T> : IHierarchicalContainer<T>
    {
    }
}
