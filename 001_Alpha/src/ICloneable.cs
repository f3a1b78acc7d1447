namespace Alpha {
    /**
     * Generic counterpart of ICloneable returning a typed copy.
     **/
    public interface ICloneable<T> {
        /// <summary>
        /// Unlike System.ICloneable.Clone, the copy comes back typed, needing no cast.
        /// </summary>
        T Clone();
    }
}
