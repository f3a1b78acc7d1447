using System;
using System.IO;
using System.Collections.Generic;
#if WIN8_7
#endif

namespace Priteza.Geom2D
{
    public class Point2DFCollection : List<Point2DF>
    {
        public Point2DFCollection()
        {
        }
        #region Method
        public int Add(Point2DF point)
        {
            base.Add(point);
            return base.Count - 1;
        }
        public Point2DFCollection Clone()
        {
            Point2DFCollection clone = new Point2DFCollection();
            clone.AddRange(this);
            return clone;
        }
        #endregion
        #region Stream

        public void WriteTo(System.IO.BinaryWriter writer)
        {
            writer.Write(base.Count);
            foreach (Point2DF p in this)
            {
                writer.Write(p.X);
                writer.Write(p.Y);
            }
        }

        public void WriteTo(System.IO.BinaryWriter writer, bool half)
        {
            WriteTo(writer, half ? base.Count / 2 : base.Count);
        }
        public void WriteTo(System.IO.BinaryWriter writer, int count)
        {
            writer.Write(count);
            for (Int32 i = 0; i < count; i++)
            {
                Point2DF p = base[i];
                writer.Write(p.X);
                writer.Write(p.Y);
            }
        }

        public void ReadFrom(System.IO.BinaryReader reader)
        {
            Int32 count = reader.ReadInt32();
            if (count < 0)
                throw new InvalidDataException("Point count cannot be negative.");
            Stream stream = reader.BaseStream;
            if (stream != null && stream.CanSeek)
            {
                long available = (stream.Length - stream.Position) / (2 * sizeof(float));
                long required = (long)base.Count + count;
                if (count <= available && required <= Int32.MaxValue && required > base.Capacity)
                    base.Capacity = (Int32)required;
            }
            for (Int32 i = 0; i < count; i++)
            {

                this.Add(new Point2DF(reader.ReadSingle(), reader.ReadSingle()));
            }
        }
        #endregion
    }
}
