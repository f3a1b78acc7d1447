using System;
#if WIN8_7
#endif

namespace Priteza.Geom2D.Shapes
{
    public class IllegalArgumentException : System.Exception
    {
        public IllegalArgumentException()
        {
        }
    }
}
