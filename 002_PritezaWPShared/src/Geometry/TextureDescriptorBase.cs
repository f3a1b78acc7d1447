/*
 * Common base for path-based texture descriptors: stores the path once at construction, reports
 * IgnoreCache as false unless overridden, and leaves visitor dispatch to subclasses.
 */
namespace Priteza.WP.Shared.Geometry
{
    public abstract class TextureDescriptorBase : ITextureDescriptor
    {
        protected TextureDescriptorBase(string textureFileName)
        {
            TexturePath = textureFileName;
        }

        public virtual bool IgnoreCache
        {
            get { return false; }
        }

        public string TexturePath { get; private set; }

        public abstract void Accept(ITextureDescriptorVisitor visitor);
    }
}
