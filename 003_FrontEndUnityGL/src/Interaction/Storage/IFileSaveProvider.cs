/*
 * File storage contract in which listing, saving with a preview texture, opening, deleting and
 * renaming report completion through Action callbacks, while FileExists returns its answer
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrontEnd.UnityGL.Interaction.Storage
{
    internal interface IFileSaveProvider
    {
        void GetAvailableFiles(Action<IEnumerable<FileData>> onDone);

        void SaveFile(String name, byte[] data, Texture2D preview, Action onDone);

        void OpenFile(String name, Action<byte[]> onDone);

        void DeleteFile(String name, Action onDone);

        Boolean FileExists(String name);

        void RenameFile(String oldName, String newName, Action onDone);

        void StopAllAsyncOperations();
    }
}
