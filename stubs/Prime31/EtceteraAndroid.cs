// Stands in for Prime31's Etcetera Android plugin: the device's toasts go to the log, and files
// meant for the gallery or the documents folder go to folders under ETCETERA_DEVICE_PATH (else
// "etcetera-device" in the temp folder): Gallery/ and Documents/.
using System;
using System.IO;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		private static string DeviceFolder(string name)
		{
			string root = Environment.GetEnvironmentVariable("ETCETERA_DEVICE_PATH")
				?? Path.Combine(Path.GetTempPath(), "etcetera-device");
			string folder = Path.Combine(root, name);
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// A short (or long) message on the screen; here a log line.
		/// </summary>
		public static void showToast(string text, bool useShortDuration)
		{
			Debug.Log("Toast: " + text);
		}

		/// <summary>
		/// Copies an image file into the gallery, under its file name; the caller may delete its
		/// own file afterwards.
		/// </summary>
		public static void saveImageToGallery(string pathToPhoto, string title)
		{
			string target = Path.Combine(DeviceFolder("Gallery"), Path.GetFileName(pathToPhoto));
			File.Copy(pathToPhoto, target, true);
			Debug.Log("Gallery: saved " + title + " as " + target);
		}

		/// <summary>
		/// Writes the bytes to a file of that name in the documents folder and returns its path.
		/// </summary>
		public static string saveFileToDocuments(string fileName, byte[] bytes)
		{
			string path = Path.Combine(DeviceFolder("Documents"), fileName);
			File.WriteAllBytes(path, bytes);
			return path;
		}
	}
}
