using System;

namespace Priteza.Geom2D
{
    [Serializable]
    public struct Point2DF
    {
        public float X;
        public float Y;

        public Point2DF(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
