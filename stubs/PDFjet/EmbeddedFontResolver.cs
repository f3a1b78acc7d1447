// Stands in for PDFjet.NET's handling of font files: hands the TTF bytes given to Font over to PDFsharp.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using PdfSharp.Fonts;

namespace PDFjet.NET
{
	/// <summary>
	/// PDFsharp finds fonts only through a resolver; this one serves the TTF data that Font
	/// objects were made from, each under a family name taken from a hash of its bytes, so the
	/// same file always gets the same name.
	/// </summary>
	internal class EmbeddedFontResolver : IFontResolver
	{
		private static readonly Dictionary<string, byte[]> _faces = new Dictionary<string, byte[]>();

		/// <summary>
		/// Returns the family name under which the bytes are served, installing the resolver the
		/// first time.
		/// </summary>
		internal static string Register(byte[] fontData)
		{
			var name = "PdfJet-" + Convert.ToHexString(SHA256.HashData(fontData), 0, 8);
			lock (_faces)
			{
				_faces[name] = fontData;
				if (GlobalFontSettings.FontResolver == null)
					GlobalFontSettings.FontResolver = new EmbeddedFontResolver();
			}
			return name;
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
		{
			lock (_faces)
			{
				return _faces.ContainsKey(familyName) ? new FontResolverInfo(familyName) : null;
			}
		}

		public byte[] GetFont(string faceName)
		{
			lock (_faces)
			{
				return _faces.TryGetValue(faceName, out var data) ? data : null;
			}
		}
	}
}
