/*
 * Texture descriptor for a material library texture, carrying a manufacturer id next to the path
 * held by TextureDescriptorBase.
 */
using GalmeRel;

namespace Priteza.WP.Shared.Geometry
{
    public class MaterialLibraryTextureDescriptor : TextureDescriptorBase
    {
        public MaterialLibraryTextureDescriptor(string manufacturerId, string texturePath) : base(texturePath)
        {
            ManufacturerId = manufacturerId;
        }

        public string ManufacturerId { get; private set; }

        public override bool IgnoreCache
        {
            get { return false; }
        }

        public override void Accept(ITextureDescriptorVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Two such descriptors are equal when their paths match, whatever their manufacturer ids.
        /// Any other object goes to the base comparison, which is reference equality because
        /// TextureDescriptorBase does not override Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MaterialLibraryTextureDescriptor))
                return base.Equals(obj);
            return TexturePath == ((MaterialLibraryTextureDescriptor) obj).TexturePath;
        }

        /// <summary>
        /// Hashes only the path, in line with Equals; a null path hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return TexturePath != null ? TexturePath.GetHashCode() : 0;
        }
    }
}
