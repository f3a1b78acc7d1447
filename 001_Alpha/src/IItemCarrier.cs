namespace Alpha {
    /**
     * An interface for classes that hold items of matching type. Such classes may still hold additional data (or be abstract), but should guarantee that they can be represented by the items they hold.
     */
    public interface IItemCarrier<T> {
        /// <summary>
        /// The held item should be able to represent the whole carrier.
        /// </summary>
        T Item {
            get;
        }
    }
}
