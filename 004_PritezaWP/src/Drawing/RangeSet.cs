/*
 * A generic class whose private Entry pairs an item with integer Minimum and Maximum values.
 */
namespace Priteza.WP.Drawing
{
    public class RangeSet<T>
    {
        private class Entry
        {
            public readonly T Item;
            public int Maximum;
            public int Minimum;
        }
    }
}
