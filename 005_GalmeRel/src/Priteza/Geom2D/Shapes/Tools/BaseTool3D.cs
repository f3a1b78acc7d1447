/*
 * Holds one shared, writable flatness default, initialised to 1.0.
 */
using System;

namespace Priteza.Geom2D.Shapes.Tools
{
    class BaseTool3D
    {
        public static Double DefaultFlatness = 1.0;
    }
}
