// Part of the Unity stand-in (not a Unity type): reads and writes the image files Texture2D loads
// and encodes. PNG is decoded fully (not interlaced; grey, RGB, palette, with alpha; 1-16 bits);
// JPEG only gives its size, its pixels stay grey. Rows are returned bottom row first, as textures
// keep them.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.StandIn
{
	internal static class ImageCodec
	{
		private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] _crcTable;

		public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels, out bool isJpeg)
		{
			isJpeg = false;
			if (data != null && data.Length > 8 && data.AsSpan(0, 8).SequenceEqual(PngSignature))
			{
				return TryDecodePng(data, out width, out height, out pixels);
			}
			if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8 && TryReadJpegSize(data, out width, out height))
			{
				isJpeg = true;
				pixels = new Color32[width * height];
				Array.Fill(pixels, new Color32(128, 128, 128, 255));
				return true;
			}
			width = height = 0;
			pixels = null;
			return false;
		}

		private static int ReadInt(byte[] d, int i)
		{
			return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
		}

		private static bool TryDecodePng(byte[] data, out int width, out int height, out Color32[] pixels)
		{
			width = height = 0;
			pixels = null;
			int bitDepth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, paletteAlpha = null;
			var idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int length = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (length < 0 || body + length > data.Length)
				{
					return false;
				}
				switch (type)
				{
					case "IHDR":
						width = ReadInt(data, body);
						height = ReadInt(data, body + 4);
						bitDepth = data[body + 8];
						colorType = data[body + 9];
						interlace = data[body + 12];
						break;
					case "PLTE":
						palette = data.AsSpan(body, length).ToArray();
						break;
					case "tRNS":
						paletteAlpha = data.AsSpan(body, length).ToArray();
						break;
					case "IDAT":
						idat.Write(data, body, length);
						break;
				}
				if (type == "IEND")
				{
					break;
				}
				pos = body + length + 4;
			}
			if (width <= 0 || height <= 0 || interlace != 0)
			{
				return false;
			}
			int channels = colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 1;
			int bitsPerPixel = channels * bitDepth;
			int stride = (width * bitsPerPixel + 7) / 8;
			int bpp = Math.Max(1, bitsPerPixel / 8);
			byte[] raw;
			try
			{
				idat.Position = 0;
				using (var z = new ZLibStream(idat, CompressionMode.Decompress))
				using (var output = new MemoryStream())
				{
					z.CopyTo(output);
					raw = output.ToArray();
				}
			}
			catch (InvalidDataException)
			{
				return false;
			}
			if (raw.Length < (stride + 1) * height)
			{
				return false;
			}
			var prior = new byte[stride];
			var line = new byte[stride];
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
				Unfilter(filter, line, prior, bpp);
				for (int x = 0; x < width; x++)
				{
					pixels[(height - 1 - y) * width + x] = ReadPixel(line, x, bitDepth, colorType, palette, paletteAlpha);
				}
				(prior, line) = (line, prior);
			}
			return true;
		}

		private static void Unfilter(int filter, byte[] line, byte[] prior, int bpp)
		{
			for (int i = 0; i < line.Length; i++)
			{
				int a = i >= bpp ? line[i - bpp] : 0;
				int b = prior[i];
				int c = i >= bpp ? prior[i - bpp] : 0;
				int add;
				switch (filter)
				{
					case 1: add = a; break;
					case 2: add = b; break;
					case 3: add = (a + b) / 2; break;
					case 4:
						int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
						add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
						break;
					default: add = 0; break;
				}
				line[i] = (byte)(line[i] + add);
			}
		}

		/// <summary>
		/// Sample number n of a row, scaled to a byte (16-bit samples keep their high byte).
		/// </summary>
		private static int Sample(byte[] line, int n, int bitDepth)
		{
			if (bitDepth == 8)
			{
				return line[n];
			}
			if (bitDepth == 16)
			{
				return line[n * 2];
			}
			int bit = n * bitDepth;
			int value = (line[bit / 8] >> (8 - bitDepth - bit % 8)) & ((1 << bitDepth) - 1);
			return value;
		}

		private static Color32 ReadPixel(byte[] line, int x, int bitDepth, int colorType, byte[] palette, byte[] paletteAlpha)
		{
			int scale = bitDepth < 8 ? 255 / ((1 << bitDepth) - 1) : 1;
			switch (colorType)
			{
				case 2:
					return new Color32((byte)Sample(line, x * 3, bitDepth), (byte)Sample(line, x * 3 + 1, bitDepth), (byte)Sample(line, x * 3 + 2, bitDepth), 255);
				case 3:
					int index = Sample(line, x, bitDepth);
					byte alpha = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
					return palette != null && index * 3 + 2 < palette.Length
						? new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha)
						: new Color32(0, 0, 0, alpha);
				case 4:
					byte ga = (byte)Sample(line, x * 2, bitDepth);
					return new Color32(ga, ga, ga, (byte)Sample(line, x * 2 + 1, bitDepth));
				case 6:
					return new Color32((byte)Sample(line, x * 4, bitDepth), (byte)Sample(line, x * 4 + 1, bitDepth), (byte)Sample(line, x * 4 + 2, bitDepth), (byte)Sample(line, x * 4 + 3, bitDepth));
				default:
					byte g = (byte)(Sample(line, x, bitDepth) * scale);
					return new Color32(g, g, g, 255);
			}
		}

		/// <summary>
		/// The size from a JPEG's start-of-frame marker.
		/// </summary>
		private static bool TryReadJpegSize(byte[] d, out int width, out int height)
		{
			int pos = 2;
			while (pos + 9 < d.Length)
			{
				if (d[pos] != 0xFF)
				{
					pos++;
					continue;
				}
				int marker = d[pos + 1];
				int length = (d[pos + 2] << 8) | d[pos + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = (d[pos + 5] << 8) | d[pos + 6];
					width = (d[pos + 7] << 8) | d[pos + 8];
					return width > 0 && height > 0;
				}
				pos += 2 + length;
			}
			width = height = 0;
			return false;
		}

		/// <summary>
		/// An 8-bit RGBA PNG of the pixels (bottom row first), unfiltered.
		/// </summary>
		public static byte[] EncodePng(int width, int height, Color32[] pixels)
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[width * 4 + 1];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[y * width + x];
						row[1 + x * 4] = c.r;
						row[2 + x * 4] = c.g;
						row[3 + x * 4] = c.b;
						row[4 + x * 4] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(PngSignature, 0, PngSignature.Length);
			var header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteInt(byte[] d, int i, int value)
		{
			d[i] = (byte)(value >> 24);
			d[i + 1] = (byte)(value >> 16);
			d[i + 2] = (byte)(value >> 8);
			d[i + 3] = (byte)value;
		}

		private static void WriteChunk(Stream s, string type, byte[] body)
		{
			var head = new byte[8];
			WriteInt(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), body, 0, body.Length) ^ 0xFFFFFFFFu;
			var tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		private static uint Crc(uint crc, byte[] d, int start, int count)
		{
			if (_crcTable == null)
			{
				var table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				_crcTable = table;
			}
			for (int i = start; i < start + count; i++)
			{
				crc = _crcTable[(crc ^ d[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}
	}
}
