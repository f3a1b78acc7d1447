namespace Priteza.WP.Views.Helpers
{
    /// <summary>
    ///     Determines the state of an ongoing transformation.
    /// </summary>
    public enum TransformState
    {
        /// <summary>
        ///     No transformation is occurring.
        /// </summary>
        None,

        /// <summary>
        ///     An element is being moved.
        /// </summary>
        Moving,

        /// <summary>
        ///     An element is being resized.
        /// </summary>
        Sizing,

        /// <summary>
        ///     An element is being rotated.
        /// </summary>
        Rotating,

        /// <summary>
        ///     An element is being offset.
        /// </summary>
        Offseting,
    }
}
