/*
 * Implements saving and loading for the web build by handing work to the hosting page. Saving
 * appends an extension and passes the bytes and name to the page's SaveFile function. Opening asks
 * the page to show an upload dialog, then creates a scene object with a receiver component that
 * holds onDone. Listing returns nothing, FileExists returns false, and delete and rename throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Priteza.WP;

namespace FrontEnd.UnityGL.Interaction.Storage
{
    // Used in WebGL: files to load come through the page's upload dialog, and saving hands the data to the page's SaveFile.

    class WebPlayerFileStorageSaveProvider : IFileSaveProvider
    {
        public void GetAvailableFiles(Action<IEnumerable<FileData>> onDone)
        {
            onDone(Enumerable.Empty<FileData>());
        }

        public void SaveFile(string name, byte[] data, Texture2D preview, Action onDone)
        {
            // For example, "kitchen" is sent to the page as "kitchen.vwp".
            name = name + ".vwp";
            Application.ExternalCall("SaveFile", data, name);
            // onDone is called as soon as ExternalCall returns; nothing here waits for a reply
            // from the page.
            onDone();
        }

        public bool FileExists(string name)
        {
            return false;
        }

        public void OpenFile(string name, Action<byte[]> onDone)
        {
            Application.ExternalCall("ShowUploadSavedRoomDialog");

            // The name argument is ignored, and each call creates a new receiver object that holds
            // that call's onDone.
            var go = new GameObject("FileRecieverTarget");
            var fileReciever = go.AddComponent<ExternalFileReciever>();
            fileReciever.Init(onDone);
        }

        public void DeleteFile(string name, Action onDone)
        {
            throw new InvalidOperationException("No deleting in web version");
        }

        public void RenameFile(string oldName, string newName, Action onDone)
        {
            throw new InvalidOperationException("No renaming in web version");
        }

        public void StopAllAsyncOperations()
        {
        }
    }
}
