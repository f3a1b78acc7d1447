/*
 * Immutable pair of a saved file's display name and its preview texture, which may be null.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.Interaction.Storage
{
    public class FileData
    {
        public readonly string Name;
        public readonly Texture2D Preview;

        public FileData(Texture2D preview, string name)
        {
            Preview = preview;
            Name = name;
        }
    }
}
