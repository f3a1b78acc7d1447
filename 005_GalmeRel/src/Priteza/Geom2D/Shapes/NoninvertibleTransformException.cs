using System;
#if WIN8_7
#endif

namespace Priteza.Geom2D.Shapes
{
    public class NoninvertibleTransformException : System.Exception
    {
        public NoninvertibleTransformException(String message):base(message)
        {
        }
    }
}
