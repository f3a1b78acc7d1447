/*
 * Texture descriptor for a catalogue item's preview image, identified by the catalogue service
 * instance together with the item.
 */
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Shared.Geometry
{
    public class PreviewTextureDescriptor : ITextureDescriptor
    {
        public readonly ICatalogService Service;
        public readonly IPrevievableItem Item;

        public PreviewTextureDescriptor(ICatalogService catalogService, IPrevievableItem item)
        {
            Service = catalogService;
            Item = item;
        }

        public bool IgnoreCache { get { return false; } }

        public void Accept(ITextureDescriptorVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Equal only for the exact same runtime type, the same service instance by reference, and
        /// item infos with equal Id and ManufacturerId. The item objects themselves may be
        /// different instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType())
                return false;
            var desc = obj as PreviewTextureDescriptor;
            if (desc != null)
            {
                if (!ReferenceEquals(Service, desc.Service))
                    return false;
                var iInfo = Item.GetInfo();
                var iInfo2 = desc.Item.GetInfo();
                return iInfo.Id.Equals(iInfo2.Id) && iInfo.ManufacturerId.Equals(iInfo2.ManufacturerId);
            }
            return false;
        }

        /// <summary>
        /// Sums the service hash and both info ids. Descriptors that Equals treats as equal share
        /// the service instance and ids, so they get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            var iInfo = Item.GetInfo();
            return Service.GetHashCode() + iInfo.Id.GetHashCode() + iInfo.ManufacturerId.GetHashCode();
        }
    }
}
