/*
 * Texture descriptor for a tile, holding manufacturer and object ids beside the texture path.
 */
using Priteza.WP.Shared;

namespace Priteza.WP.Shared.Geometry
{
    public class TileTextureDescriptor : TextureDescriptorBase
    {
        public TileTextureDescriptor(string manufacturerId, string objectId, string texturePath) : base(texturePath)
        {
            ManufacturerId = manufacturerId;
            ObjectId = objectId;
        }

        public string ManufacturerId { get; private set; }
        public string ObjectId { get; private set; }

        public override bool IgnoreCache
        {
            get { return false; }
        }

        public override void Accept(ITextureDescriptorVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Only the texture path decides equality, so two tiles with different manufacturer or
        /// object ids but the same path are equal. The hash below follows the same rule, giving 0
        /// for a null path.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is TileTextureDescriptor))
                return base.Equals(obj);
            return TexturePath == ((TileTextureDescriptor) obj).TexturePath;
        }

        public override int GetHashCode()
        {
            return TexturePath != null ? TexturePath.GetHashCode() : 0;
        }
    }
}
