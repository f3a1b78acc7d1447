/*
 * Wraps a Unity Texture2D as the core ITexture, built either from an existing texture or from
 * encoded image bytes read from a stream, and offers copies and PNG export.
 */
using System.IO;
using Priteza.WP.Shared;
using Priteza.WP.Utils.Logging;
using GalmeRel;
using UnityEngine;

namespace FrontEnd.UnityGL.Interaction.Core
{
    public class CoreTexture : ITexture
    {
        /// <summary>
        /// The stream constructor decodes into this 4x4 placeholder, which LoadImage resizes to the
        /// image; the texture constructor replaces it.
        /// </summary>
        public readonly Texture2D Image = new Texture2D(4, 4);

        public CoreTexture(Texture2D texture, bool canDestroy = true)
        {
            Image = texture;
            DestroyPermitted = canDestroy;
        }

        public CoreTexture(Stream stream, bool canDestroy = true)
        {
            // Needs a stream that reports its Length; a failed decode is only logged and leaves
            // the placeholder in place.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            if (!Image.LoadImage(buffer))
            {
                ViLogger.Error("Failed to load texture from stream!");
            }
            DestroyPermitted = canDestroy;
        }

        public bool DestroyPermitted { get; private set; }

        public Texture2D GetCopy()
        {
            Texture2D copy = new Texture2D(Image.width, Image.height, Image.format, Image.mipmapCount > 0);
            // Uses a GPU copy where the platform supports it and otherwise copies pixels on the
            // CPU; Apply uploads the result either way.
            if (SystemInfo.copyTextureSupport != UnityEngine.Rendering.CopyTextureSupport.None)
            {
                copy = new Texture2D(Image.width, Image.height, Image.format, Image.mipmapCount > 0);
                Graphics.CopyTexture(Image, 0, 0, copy, 0, 0);
            }
            else
            {
                copy.SetPixels32(Image.GetPixels32());
            }
            copy.Apply();

            return copy;
        }

        public Float2 Size
        {
            get
            {
                return new Float2(Image.height, Image.width);
            }
        }

        public Stream GetPngTexture()
        {
            return new MemoryStream(Image.EncodeToPNG());
        }
    }
}
