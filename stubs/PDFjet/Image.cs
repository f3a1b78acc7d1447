// Stands in for PDFjet.NET's Image class: a picture read from a stream and placed on a page.
using System.IO;
using PdfSharp.Drawing;

namespace PDFjet.NET
{
	/// <summary>
	/// A picture placed by its top left corner. The callers pass the size the picture is to take
	/// on the page, in points, to SetScale; until then it takes its own size.
	/// </summary>
	public class Image
	{
		private readonly XImage _image;
		private float _x;
		private float _y;
		private int _degrees;
		private double _width;
		private double _height;

		/// <summary>
		/// PDFsharp reads the format from the data, so imageType is accepted as it is.
		/// </summary>
		public Image(PDF pdf, Stream inputStream, int imageType)
		{
			var data = new MemoryStream();
			inputStream.CopyTo(data);
			data.Position = 0;
			_image = XImage.FromStream(data);
			_width = _image.PointWidth;
			_height = _image.PointHeight;
		}

		public void SetLocation(float x, float y)
		{
			_x = x;
			_y = y;
		}

		/// <summary>
		/// Turns the picture clockwise on the page by degrees, around its centre.
		/// </summary>
		public void SetRotate(int degrees)
		{
			_degrees = degrees;
		}

		public void SetScale(double width, double height)
		{
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Returns the lower right corner of the unturned picture.
		/// </summary>
		public float[] DrawOn(Page page)
		{
			var image = _image;
			var x = _x;
			var y = _y;
			var width = _width;
			var height = _height;
			var degrees = _degrees;
			page.Draw(g =>
			{
				var state = g.Save();
				g.RotateAtTransform(degrees, new XPoint(x + width/2, y + height/2));
				g.DrawImage(image, x, y, width, height);
				g.Restore(state);
			});
			return new[] {(float) (x + width), (float) (y + height)};
		}
	}
}
