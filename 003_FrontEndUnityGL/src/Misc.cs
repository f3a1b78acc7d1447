namespace FrontEnd.UnityGL
{
    /// <summary>
    /// Small helpers of the legacy renderer.
    /// </summary>
    public static class Misc
    {
        /// <summary>
        /// Brings an angle in degrees into [0, 360): -90 gives 270, 450 gives 90.
        /// </summary>
        public static float NormalizeAngle(float degrees)
        {
            degrees %= 360f;
            return degrees < 0 ? degrees + 360f : degrees;
        }
    }
}
