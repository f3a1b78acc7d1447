/*
 * Holds a 2D outline as a flat point list plus an index list, converts it to and from path shapes,
 * and serialises it to text. Each index entry names the last point of a segment. The gap from the
 * previous entry tells the segment kind: 1 is a line, 2 a quadratic and 3 a cubic, with the
 * control points stored in between. A negative entry closes the current subpath. FromShape builds
 * this encoding from a path iterator and GetPath replays it. ToString writes "y x" points, a
 * semicolon and then the indices, which is the form TryParseFromString reads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel {
    public class IndexedShape {
        /// <summary>
        /// The fixed "." decimal separator makes ToString and ToFloat read and write numbers the
        /// same way whatever the current culture.
        /// </summary>
        private static readonly NumberFormatInfo FormatInfo = new NumberFormatInfo {NumberDecimalSeparator = "."};

        public IndexedShape() {
            Coords=new List<Float2>();
            CoordIndex=new List<int>();
        }

        /// <summary>
        /// The given lists are stored without copying, so the caller and this shape share them.
        /// </summary>
        public IndexedShape(List<int> coordIndex, List<Float2> coords) {
            CoordIndex = coordIndex;
            Coords = coords;
        }

        public List<Int32> CoordIndex { get; private set; }
        public List<Float2> Coords { get; private set; }

        [Pure]
        public IndexedShape Scale(Float2 scale) {
            var coords = new List<Float2>(Coords.Select(t => t.Scale(scale)));

            // The new shape shares the CoordIndex list with this one, so calling Clear on either
            // also empties the other's index list.
            return new IndexedShape(CoordIndex, coords);
        }

        [Pure]
        public IndexedShape Translate(Float2 translate) {
            var coords = new List<Float2>(Coords.Select(t => t.Translate(translate)));

            return new IndexedShape(CoordIndex, coords);
        }

        [Pure]
        public IndexedShape Rotate(Angle angle) {
            var coords = new List<Float2>(Coords.Select(t => t.Rotate(angle)));

            return new IndexedShape(CoordIndex, coords);
        }

        public void Clear() {
            Coords.Clear();
            CoordIndex.Clear();
        }

        public override string ToString() {
            var builder = new StringBuilder();

            // This is false only before the first point is written, so the comma goes between
            // points.
            bool pointWritten = false;
            // Example: points (1,2) and (3,4) with indices 0, 1, -1 produce "2 1,4 3;0,1,-1", with
            // Y written before X.
            foreach (Float2 coord in Coords) {
                if (pointWritten) {
                    builder.Append(",");
                }

                builder.Append(Math.Round(coord.Y, 3).ToString(FormatInfo) + " " + Math.Round(coord.X, 3).ToString(FormatInfo));
                pointWritten = true;
            }


            builder.Append(";");

            foreach (int coordIndex in CoordIndex) builder.Append(coordIndex + ",");

            // This drops the trailing comma after the last index; when there are no indices it
            // drops the semicolon instead.
            return builder.ToString().Substring(0, builder.Length - 1);
        }

        public static IndexedShape FromShape(Shape shape) {
            return FromShape(shape, double.NaN, double.NaN);
        }

        public static IndexedShape FromShape(Shape shape, double width, double height) {
            int ptNo = 0;

            var coordList = new List<Float2>();
            var indexList = new List<Int32>();
            PathIterator p = shape.GetPathIterator(null);

            // Six slots hold up to three points, which is the most that a cubic segment fills.
            var coords = new double[6];
            while (!p.IsDone()) {
                switch (p.CurrentSegment(coords)) {
                    case PathIteratorSeg.MoveTo:
                    case PathIteratorSeg.LineTo: {
                        var v = new Float2((float) coords[0], (float) coords[1]);
                        coordList.Add(v);
                        indexList.Add(ptNo);
                        ptNo++;
                        break;
                    }
                    // The control point takes a coordinate slot but gets no index, so the end
                    // point's index lands two past the previous one; GetPath reads that gap as a
                    // quadratic. Example: MoveTo, LineTo, QuadTo and close give indices 0, 1, 3,
                    // -1.
                    case PathIteratorSeg.QuadTo: {
                        var c = new Float2((float) coords[0], (float) coords[1]);
                        var v = new Float2((float) coords[2], (float) coords[3]);
                        coordList.Add(c);
                        ptNo++;
                        coordList.Add(v);
                        indexList.Add(ptNo);
                        ptNo++;
                        break;
                    }
                    // Two control points without indices leave a gap of three, which GetPath reads
                    // as a cubic.
                    case PathIteratorSeg.CurveTo: {
                        var c1 = new Float2((float) coords[0], (float) coords[1]);
                        var c2 = new Float2((float) coords[2], (float) coords[3]);
                        var v = new Float2((float) coords[4], (float) coords[5]);
                        coordList.Add(c1);
                        ptNo++;
                        coordList.Add(c2);
                        ptNo++;
                        coordList.Add(v);
                        indexList.Add(ptNo);
                        ptNo++;
                        break;
                    }
                    // A close adds a -1 marker and no point.
                    case PathIteratorSeg.ClosePath:
                        indexList.Add(-1);
                        break;
                    default:
                        throw new NotImplementedException();
                }
                p.Next();
            }

            return new IndexedShape(indexList, coordList);
        }


        /// <summary>
        /// Parses comma-separated "x y" pairs of 16-bit integers, a semicolon, and then
        /// comma-separated indices. Unlike TryParseFromString, the first number of each pair is X
        /// here, and the index list must end with a negative close marker. Any conversion failure
        /// or out-of-range index returns null.
        /// </summary>
        public static IndexedShape TryParseFromIntString(string stringCoords) {
            if (stringCoords.Length == 0) return null;

            var coordList = new List<Float2>();
            var indexList = new List<Int32>();
            int substringStart = 0;
            bool searchCoords = true;

            try {
                // Starting the scan at 1 still keeps the first character, because substringStart
                // begins at 0.
                int i = 1;
                for (; i < stringCoords.Length; i++) {
                    if (searchCoords) {
                        if (stringCoords[i] == ';') {
                            string data = stringCoords.Substring(substringStart, i - substringStart);
                            // Each space splits the field into a pair, so a field with no space
                            // adds no point, and an extra space makes the conversion fail, which
                            // returns null.
                            for (int j = 0; j < data.Length; j++) {
                                if (data[j] == ' ') {
                                    coordList.Add(new Float2(Convert.ToInt16(data.Substring(0, j)),
                                        Convert.ToInt16(data.Substring(j + 1, data.Length - j - 1))));
                                }
                            }
                            searchCoords = false;
                            substringStart = i + 1;
                        } else if (stringCoords[i] == ',') {
                            string data = stringCoords.Substring(substringStart, i - substringStart);
                            for (int j = 0; j < data.Length; j++) {
                                if (data[j] == ' ') {
                                    coordList.Add(new Float2(Convert.ToInt16(data.Substring(0, j)),
                                        Convert.ToInt16(data.Substring(j + 1, data.Length - j - 1))));
                                }
                            }
                            substringStart = i + 1;
                        }
                    } else {
                        if (stringCoords[i] == ',') {
                            indexList.Add(Convert.ToInt16(stringCoords.Substring(substringStart, i - substringStart)));
                            substringStart = i + 1;
                        }
                    }
                }
                // The last index has no trailing comma, so it is converted after the loop ends.
                indexList.Add(Convert.ToInt16(stringCoords.Substring(substringStart, i - substringStart)));
            } catch {
                return null;
            }

            // The text must end with a close marker, for example "...;0,1,2,-1".
            if (indexList[indexList.Count - 1] >= 0) return null;
            foreach (int index in indexList) {
                // Indices must be -2 or higher and lie inside the point list; GetPath treats any
                // negative entry as a close.
                if ((index < -2) | (index >= coordList.Count)) return null;
            }

            return new IndexedShape(indexList, coordList);
        }

        public Area GetArea() {
            return new Area(GetPath());
        }

        /// <summary>
        /// The first index after the start or after a close becomes MoveTo, and later entries
        /// become LineTo, QuadTo or CurveTo according to their distance from the previous entry.
        /// Any other distance, including a backward step, throws InvalidOperationException.
        /// Example: points p0, p1, c, p2 with indices 0, 1, 3, -1 replay as MoveTo p0, LineTo p1,
        /// QuadTo(c, p2) and ClosePath.
        /// </summary>
        public GeneralPath GetPath() {
            var path = new GeneralPath();
            int lastmove = -1;
            foreach (int curcoord in CoordIndex) {
                if (curcoord < 0) {
                    path.ClosePath();
                    // Storing the negative value makes the next point start a new subpath with
                    // MoveTo.
                    lastmove = curcoord;
                } else {
                    Float2 v = Coords[curcoord];
                    if (lastmove < 0) {
                        path.MoveTo(v.X, v.Y);
                        lastmove = curcoord;
                        continue;
                    }

                    int coordsDifference = curcoord - lastmove;
                    switch (coordsDifference) {
                        case 1:
                            path.LineTo(v.X, v.Y);
                            break;
                        case 2: {
                            Float2 c1 = Coords[curcoord - 1];
                            path.QuadTo(c1.X, c1.Y, v.X, v.Y);
                            break;
                        }
                        case 3: {
                            Float2 c2 = Coords[curcoord - 1];
                            // The earlier of the two in-between points is the first control point.
                            Float2 c1 = Coords[curcoord - 2];
                            path.CurveTo(c1.X, c1.Y, c2.X, c2.Y, v.X, v.Y);
                            break;
                        }
                        default:
                            throw new InvalidOperationException("invalid state");
                    }
                    lastmove = curcoord;
                }
            }
            return path;
        }

        /// <summary>
        /// Reads the text ToString writes: "y x" float pairs, a semicolon, and 16-bit indices. It
        /// returns null for null or empty text, for an index that fails to convert, and for any
        /// index outside the range -2 to the point count minus one. Unlike TryParseFromIntString,
        /// it accepts an index list that does not end in a close marker.
        /// </summary>
        public static IndexedShape TryParseFromString(string stringCoords) {
            if (string.IsNullOrEmpty(stringCoords)) return null;

            var coordList = new List<Float2>();
            var indexList = new List<Int32>();
            int substringStart = 0;
            bool searchCoords = true;

            try {
                int i = 1;
                for (; i < stringCoords.Length; i++) {
                    if (searchCoords) {
                        if (stringCoords[i] == ';') {
                            string data = stringCoords.Substring(substringStart, i - substringStart);
                            for (int j = 0; j < data.Length; j++) {
                                if (data[j] == ' ') {
                                    coordList.Add(new Float2(ToFloat(data.Substring(j + 1, data.Length - j - 1)),
                                        ToFloat(data.Substring(0, j))));
                                }
                            }
                            searchCoords = false;
                            substringStart = i + 1;
                        } else if (stringCoords[i] == ',') {
                            string data = stringCoords.Substring(substringStart, i - substringStart);
                            for (int j = 0; j < data.Length; j++) {
                                // A coordinate that does not parse becomes NaN through ToFloat
                                // instead of making the whole parse return null.
                                if (data[j] == ' ') {
                                    coordList.Add(new Float2(ToFloat(data.Substring(j + 1, data.Length - j - 1)),
                                        ToFloat(data.Substring(0, j))));
                                }
                            }
                            substringStart = i + 1;
                        }
                    } else {
                        if (stringCoords[i] == ',') {
                            indexList.Add(Convert.ToInt16(stringCoords.Substring(substringStart, i - substringStart)));
                            substringStart = i + 1;
                        }
                    }
                }
                indexList.Add(Convert.ToInt16(stringCoords.Substring(substringStart, i - substringStart)));
            } catch {
                return null;
            }

            foreach (int index in indexList) {
                if ((index < -2) | (index >= coordList.Count)) return null;
            }

            return new IndexedShape(indexList, coordList);
        }

        /// <summary>
        /// Parses with NumberStyles.Any and the "." separator, and returns NaN instead of throwing
        /// when parsing fails.
        /// </summary>
        private static float ToFloat(string data) {
            float result;
            bool flag = float.TryParse(data, NumberStyles.Any, FormatInfo, out result);
            return flag ? result : float.NaN;
        }
    }
}
