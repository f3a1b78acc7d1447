/*
 * Keeps saved documents in one directory, each as name.vwp data with a name.png preview beside it.
 * Every operation runs synchronously and calls its callback before returning, so there is no
 * asynchronous work to stop.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

namespace FrontEnd.UnityGL.Interaction.Storage
{
    class LocalFileStorageSaveProvider : IFileSaveProvider
    {
        readonly string _dataDirectory;

        public LocalFileStorageSaveProvider(string dataDirectory)
        {
            _dataDirectory = dataDirectory;
        }

        public void GetAvailableFiles(Action<IEnumerable<FileData>> onDone)
        {
            List<FileData> result = new List<FileData>();

            // A .vwp file without a matching .png is still listed, with a null preview; LoadImage
            // resizes the 128x128 texture to the stored image.
            string[] fileNames = Directory.GetFiles(_dataDirectory, "*.vwp");
            foreach (string fileName in fileNames)
            {
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                Texture2D preview = null;
                if (File.Exists(Path.Combine(_dataDirectory, fileNameWithoutExtension + ".png")))
                {
                    preview = new Texture2D(128, 128);
                    preview.LoadImage(File.ReadAllBytes(Path.Combine(_dataDirectory, fileNameWithoutExtension + ".png")));
                }
                result.Add(new FileData(preview, fileNameWithoutExtension));
            }

            onDone(result);
        }

        public void SaveFile(string name, byte[] data, Texture2D preview, Action onDone)
        {
            string previewPath = name + ".png";
            string dataPath = name + ".vwp";

            // Existing files of that name are overwritten; preview must not be null, since it is
            // encoded unconditionally.
            File.WriteAllBytes(Path.Combine(_dataDirectory, dataPath), data);
            File.WriteAllBytes(Path.Combine(_dataDirectory, previewPath), preview.EncodeToPNG());
            onDone();
        }

        public bool FileExists(string name) {
            return File.Exists(Path.Combine(_dataDirectory, name + ".vwp"));
        }

        public void OpenFile(string name, Action<byte[]> onDone)
        {
            byte[] file = File.ReadAllBytes(Path.Combine(_dataDirectory, name + ".vwp"));
            onDone(file);
        }

        public void RenameFile(string oldName, string newName, Action onDone)
        {
            var oldDataPath = Path.Combine(_dataDirectory, oldName + ".vwp");
            var oldImagePath = Path.Combine(_dataDirectory, oldName + ".png");

            var newDataPath = Path.Combine(_dataDirectory, newName + ".vwp");
            var newImagePath = Path.Combine(_dataDirectory, newName + ".png");

            // The data file moves first; File.Move throws if a source is missing or a target
            // exists, so a failure on the preview leaves the data already under the new name and
            // onDone uncalled.
            File.Move(oldDataPath, newDataPath);
            File.Move(oldImagePath, newImagePath);

            onDone();
        }

        public void DeleteFile(string name, Action onDone)
        {
            var dataPath = Path.Combine(_dataDirectory, name + ".vwp");
            var imagePath = Path.Combine(_dataDirectory, name + ".png");

            if(!File.Exists(dataPath))
            {
                // A missing data file ends the call without invoking onDone; a missing preview is
                // harmless, since File.Delete ignores absent files.
                return;
            }

            File.Delete(dataPath);
            File.Delete(imagePath);
            onDone();
        }

        public void StopAllAsyncOperations()
        {
            
        }
    }
}
