using System.Collections.Generic;

namespace Priteza.Geom2D
{
    public class Vector2DCollection : List<Vector2D>
    {
    }
}
