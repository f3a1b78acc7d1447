/*
 * A mutable pair whose two public fields can be reassigned after construction.
 */
namespace Alpha
{
    public class Tuple<T1, T2>
    {
        public T1 Item1;
        public T2 Item2;

        public Tuple(T1 item1, T2 item2)
        {
            this.Item1 = item1;
            this.Item2 = item2;
        }
    }
}
