using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes.Tools
{
    /// <summary>
    /// Splits an area into its separate parts, each an outer ring with its holes.
    /// </summary>
    public class AreaSplitter
    {
        public static List<Area> Process(Area a)
        {
            return a.GetSplitCopy();
        }
    }
}
