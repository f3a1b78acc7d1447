using GalmeRel;
using UnityEngine;

namespace FrontEnd.UnityGL
{
    public static class Float4ColorExtensions
    {
        /// <summary>
        /// A Float4 colour holds red, green, blue and alpha from 0 to 1, as Unity's Color does.
        /// </summary>
        public static Color ToColor(this Float4 color)
        {
            return new Color(color.X, color.Y, color.Z, color.W);
        }
    }
}
