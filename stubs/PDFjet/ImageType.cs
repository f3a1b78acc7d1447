// Stands in for PDFjet.NET's ImageType constants: the format of an Image's stream.
namespace PDFjet.NET
{
	public static class ImageType
	{
		public const int PNG = 1;
	}
}
