using System;

namespace FrontEnd.UnityGL.Scaling
{
    /// <summary>
    /// An image as rows of colours, resampled to another size with a Lanczos filter (three lobes),
    /// first along the rows, then along the columns.
    /// </summary>
    public class ScaleImage
    {
        private const int Lobes = 3;

        private readonly SColor[] _colors;
        private readonly int _width;
        private readonly int _height;

        public ScaleImage(SColor[] colors, int width)
        {
            _colors = colors;
            _width = width;
            _height = colors.Length / width;
        }

        public SColor[] ScaleLanczos(int newWidth, int newHeight)
        {
            var rows = Resample(_colors, _width, _height, newWidth, true);
            return Resample(rows, newWidth, _height, newHeight, false);
        }

        /// <summary>
        /// Resamples along x (horizontal) or y to newLength. When shrinking, the filter is widened
        /// by the scale so every source pixel contributes. Results are clamped to 0..1, since the
        /// filter's negative lobes can overshoot.
        /// </summary>
        private static SColor[] Resample(SColor[] source, int width, int height, int newLength, bool horizontal)
        {
            var length = horizontal ? width : height;
            var lines = horizontal ? height : width;
            var resultWidth = horizontal ? newLength : width;
            var result = new SColor[resultWidth * (horizontal ? height : newLength)];

            var scale = (float)newLength / length;
            var filterScale = Math.Min(scale, 1f);
            var support = Lobes / filterScale;

            for (var i = 0; i < newLength; i++)
            {
                var center = (i + 0.5f) / scale - 0.5f;
                var first = (int)Math.Floor(center - support) + 1;
                var last = (int)Math.Floor(center + support);

                for (var line = 0; line < lines; line++)
                {
                    float r = 0, g = 0, b = 0, a = 0, total = 0;
                    for (var j = first; j <= last; j++)
                    {
                        var weight = Lanczos((j - center) * filterScale);
                        if (weight == 0)
                            continue;
                        var k = Math.Min(Math.Max(j, 0), length - 1);
                        var c = horizontal ? source[line * width + k] : source[k * width + line];
                        r += c.r * weight;
                        g += c.g * weight;
                        b += c.b * weight;
                        a += c.a * weight;
                        total += weight;
                    }

                    var index = horizontal ? line * resultWidth + i : i * resultWidth + line;
                    result[index] = new SColor(Clamp(r / total), Clamp(g / total), Clamp(b / total), Clamp(a / total));
                }
            }

            return result;
        }

        private static float Lanczos(float x)
        {
            if (x == 0)
                return 1;
            if (x <= -Lobes || x >= Lobes)
                return 0;
            var px = Math.PI * x;
            return (float)(Lobes * Math.Sin(px) * Math.Sin(px / Lobes) / (px * px));
        }

        private static float Clamp(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }
    }
}
