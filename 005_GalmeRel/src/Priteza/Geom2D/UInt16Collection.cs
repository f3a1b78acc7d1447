/*
 * Stores ushort values, such as triangle indices, in an untyped list behind typed wrappers, and
 * moves them through binary streams as an Int32 count followed by that many UInt16 values.
 * ReadFrom appends data written by any WriteTo overload, and the contents can be copied out as
 * ushort or widened int arrays.
 */
using System;
using System.IO;
namespace Priteza.Geom2D
{
    [Serializable]
    public class UInt16Collection : System.Collections.CollectionBase
    {
        public UInt16Collection() { }

        public ushort this[int index]
        {
            get { return (ushort)base.InnerList[index]; }
            set { base.InnerList[index] = value; }
        }
        public int Add(ushort value)
        {
            return base.InnerList.Add(value);
        }
        /// <summary>
        /// With reversed true the indices are stored as given; with false the last two swap, so
        /// (0,1,2) becomes 0,2,1.
        /// </summary>
        public void AddTriangle(ushort i1, ushort i2, ushort i3, bool reversed)
        {
            base.InnerList.Add(i1);
            if (reversed)
            {
                base.InnerList.Add(i2);
                base.InnerList.Add(i3);
            }
            else
            {
                base.InnerList.Add(i3);
                base.InnerList.Add(i2);
            }
        }

        public void AddRange(UInt16Collection value)
        {
            base.InnerList.AddRange(value);
        }
        public void AddRange(ushort[] values)
        {
            base.InnerList.AddRange(values);
        }
        public bool Contains(ushort item)
        {
            return base.InnerList.Contains(item);
        }
        public void Insert(int index, ushort value)
        {
            base.InnerList.Insert(index, value);
        }
        public void Remove(ushort obj)
        {
            base.InnerList.Remove(obj);
        }
        public void CopyTo(ushort[] array)
        {
            base.InnerList.CopyTo(array, 0);
        }
        public static implicit operator ushort[](UInt16Collection collection)
        {
            ushort[] a = new ushort[collection.Count];
            collection.CopyTo(a);
            return a;
        }
        public void WriteTo(System.IO.BinaryWriter writer)
        {
            writer.Write(base.Count);
			foreach(ushort el in this)
				writer.Write(el);
        }
        public void WriteTo(System.IO.BinaryWriter writer, bool half)
        {
            // Half rounds down: with 7 elements, 3 is written as the header, then the first 3
            // values.
            WriteTo(writer, half ? base.Count / 2 : base.Count);
        }
        /// <summary>
        /// A count above Count makes the indexer throw after the header and earlier values are
        /// already written.
        /// </summary>
        public void WriteTo(System.IO.BinaryWriter writer, int count)
        {
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                writer.Write(this[i]);
            }
        }
        /// <summary>
        /// Adds to any existing contents rather than replacing them.
        /// </summary>
        public void ReadFrom(System.IO.BinaryReader reader)
        {
            int count = reader.ReadInt32();
            if (count < 0)
                throw new InvalidDataException("Negative element count in stream.");
            Stream stream = reader.BaseStream;
            if (stream.CanSeek)
            {
                // Each value takes 2 bytes, so a header of 10 needs 20 bytes left; the long cast
                // stops large counts overflowing.
                if ((long)count * sizeof(ushort) > stream.Length - stream.Position)
                    throw new EndOfStreamException();
                // Presets capacity once so the loop below does not regrow the list, skipped when
                // the total would exceed an int.
                if ((long)Count + count <= int.MaxValue)
                    Capacity = Count + count;
            }
            for (int i = 0; i < count; i++)
            {
                Add(reader.ReadUInt16());
            }
        }
        public ushort[] ToArray()
        {
            return base.InnerList.ToArray(typeof(ushort)) as ushort[];
        }
        public int[] ToInt32Array()
        {
            // Each value widens to int without change.
            int[] arr = new int[base.Count];
            for (int i = 0; i < base.Count; i++)
            {
                arr[i] = this[i];
            }
            return arr;
        }
    }
}
