// Stands in for Unity's UnityEngine.Texture2D: an image kept in memory as pixels, bottom row first.
// It loads PNG files (JPEG: size only) and encodes PNG; Apply uploads nothing.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color32[] _pixels;
		private readonly bool _mipChain;

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			_mipChain = mipChain;
			_pixels = new Color32[width * height];
		}

		public TextureFormat format { get; private set; }

		/// <summary>
		/// 1 without a mip chain, else one level per halving down to 1 pixel.
		/// </summary>
		public int mipmapCount
		{
			get
			{
				int levels = 1;
				for (int size = Math.Max(width, height); _mipChain && size > 1; size /= 2)
				{
					levels++;
				}
				return levels;
			}
		}

		/// <summary>
		/// Replaces size and pixels with the image file's (PNG becomes RGBA32, JPEG RGB24); data that is
		/// no image leaves the texture as it was and gives false.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			return LoadImage(data, false);
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (!ImageCodec.TryDecode(data, out int w, out int h, out Color32[] pixels, out bool isJpeg))
			{
				return false;
			}
			width = w;
			height = h;
			_pixels = pixels;
			format = isJpeg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return ImageCodec.EncodePng(width, height, _pixels);
		}

		public Color[] GetPixels()
		{
			return Array.ConvertAll(_pixels, c => (Color)c);
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])_pixels.Clone();
		}

		public Color GetPixel(int x, int y)
		{
			return _pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			_pixels[y * width + x] = color;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(colors, 0);
		}

		/// <summary>
		/// Sets all pixels; only level 0 is kept, other mip levels are ignored.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel)
		{
			if (miplevel == 0)
			{
				_pixels = Array.ConvertAll(colors, c => (Color32)c);
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			_pixels = (Color32[])colors.Clone();
		}

		/// <summary>
		/// Copies from the active render target, which holds no image here: the area becomes black.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px >= 0 && px < width && py >= 0 && py < height)
					{
						_pixels[py * width + px] = new Color32(0, 0, 0, 255);
					}
				}
			}
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}
	}
}
