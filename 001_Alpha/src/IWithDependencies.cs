namespace Alpha {
    /**
     * Interfaces allowing to query for dependent objects
     **/
    public interface IWithDependencies<T> where T: IWithDependencies<T> {
        /**
         * Returns all dependee objects. For relational system these include to-objects with a navigable relation. The resulting data structure may be cached and must not be modified by the caller.
         **/
        T[] GetDependees();
    }
}
