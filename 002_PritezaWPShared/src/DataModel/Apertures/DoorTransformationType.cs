namespace Priteza.WP.Shared.DataModel.Apertures
{
    /// <summary>
    /// The values 1 and -2 are explicit, so they must be kept as written.
    /// </summary>
    public enum DoorTransformationType
    {
        none = 0, 

        Rotate = 1, 

        Slide = -2,

        /// <summary>A door with no rotating element: how it moves is not known.</summary>
        Unknown = 2
    }
}
