namespace Priteza.WP.Views.TwoD.Snapping
{
    /// <summary>
    /// Weights attached to primitives by snapping source. They are static readonly fields, not
    /// constants, so their values are read when the program runs. Socket at 50 is far above every
    /// other weight, which range from 1.5 to 5.
    /// </summary>
    public static class SnappingWeights
    {
        public static readonly float Block              = 3.2f;
        public static readonly float Aperture           = 1.5f;
        public static readonly float TileKeyPoint       = 4.0f;
        public static readonly float Socket             = 50;
        public static readonly float Grid               = 3f;
        public static readonly float Wall               = 2f;
        public static readonly float WallViewWall       = 4f;
        public static readonly float WallKnot           = 4f;
        public static readonly float Rotation           = 2f;
        public static readonly float MountingHeight     = 2f;
        public static readonly float TilingGrid         = 5f;
        public static readonly float Region             = 4f;
    }
}
