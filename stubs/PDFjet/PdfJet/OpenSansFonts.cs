// Stands in for the Open Sans font data that PDFjet.NET callers take from PdfJet.OpenSansFonts: reads
// the TTF files installed by Debian's fonts-open-sans package.
using System.IO;

namespace PdfJet
{
	public static class OpenSansFonts
	{
		private const string FontFolder = "/usr/share/fonts/truetype/open-sans/";
		private static byte[] _regular;
		private static byte[] _bold;

		public static byte[] Regular
		{
			get { return _regular ?? (_regular = File.ReadAllBytes(FontFolder + "OpenSans-Regular.ttf")); }
		}

		public static byte[] Bold
		{
			get { return _bold ?? (_bold = File.ReadAllBytes(FontFolder + "OpenSans-Bold.ttf")); }
		}
	}
}
