namespace FrontEnd.UnityGL.Scaling
{
    /// <summary>
    /// A colour with channels from 0 to 1, as the resampler computes with it.
    /// </summary>
    public struct SColor
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public SColor(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
