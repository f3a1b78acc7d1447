/*
 * Packs a string as UTF-8, then Base64, then gzip. The output is a 4-byte length of the Base64
 * text followed by the compressed ASCII bytes. Decompress reads that length first and then
 * inflates exactly that many bytes.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;

namespace Priteza.WP.Shared.WebProtocol
{
	public static class StringCompressor
	{
		public static byte[] Compress(string input)
		{
			//do base64
			String encodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes(input));

			byte[] finalBytes;
			using (var stream = new MemoryStream())
			{
				using (GZipOutputStream outputStream = new GZipOutputStream(stream))
				{

					int length = encodedString.Length;
					using (var writer = new BinaryWriter(stream, Encoding.ASCII))
					{
						// BinaryWriter writes the length as a little-endian Int32 straight into
						// the memory stream, ahead of the gzip output.
						writer.Write(length);
						outputStream.Write(Encoding.ASCII.GetBytes(encodedString), 0, encodedString.Length);
						// Closing the gzip stream flushes its remaining data, and this must happen
						// before ToArray captures the bytes.
						outputStream.Close();

						finalBytes = stream.ToArray();
						stream.Close();
						writer.Close();
					}
				}
			}
			return finalBytes;
		}

		public static string Decompress(byte[] input)
		{
			string encoded;
			using (var stream = new MemoryStream(input))
			using (var inputStream = new GZipInputStream(stream))
			using (var reader = new BinaryReader(stream, Encoding.ASCII))
			{

				// Reading the prefix first advances the shared stream by four bytes, so the gzip
				// reader starts at the compressed data.
				int totalLength = reader.ReadInt32();
				byte[] recoveryBytes = new byte[totalLength];
				inputStream.Read(recoveryBytes, 0, recoveryBytes.Length);
				inputStream.Close();
				stream.Close();
				encoded = Encoding.ASCII.GetString(recoveryBytes);
				reader.Close();
			}

			return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
		}
	}
}
