using System;
#if WIN8_7
#endif

namespace Priteza.Geom2D.Shapes
{
    public class InternalError : System.Exception
    {
        public InternalError(String message) : base(message)
        {
        }
    }
}
