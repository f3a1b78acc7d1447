/*
 * Pairs an item with an integer z-order; both can be changed after construction.
 */
namespace Priteza.WP.Drawing
{
    public class ZIndexed<T>
    {
        public ZIndexed(int zIndex, T item)
        {
            ZIndex = zIndex;
            Item = item;
        }

        public int ZIndex { get; set; }
        public T Item { get; set; }
    }
}
