/*
 * Texture descriptor that names its texture by file name and both compares and hashes by that path
 * alone.
 */
using System;

namespace Priteza.WP.Shared.Geometry
{
    public class SaniTextureDescriptor : TextureDescriptorBase
    {
        public SaniTextureDescriptor(string textureFileName) : base(textureFileName)
        {
        }

        public override void Accept(ITextureDescriptorVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Equal to any SaniTextureDescriptor with the same path; other objects go to the base
        /// reference comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SaniTextureDescriptor))
                return base.Equals(obj);
            return TexturePath == ((SaniTextureDescriptor) obj).TexturePath;
        }

        public override int GetHashCode()
        {
            return TexturePath != null ? TexturePath.GetHashCode() : 0;
        }
    }
}
