/*
 * Defines the cache keys that ResourceDownloadManager uses to find and share downloads, with one
 * class per kind of resource. Each key derives from ResourceIdentifierBase and supplies equality
 * and a hash from its fields, so two requests built from equal parameters reach the same listed
 * download. The IdentifierLimit attribute on a key class sets how many entries of that class the
 * manager keeps. A class without the attribute, or with -1, is never trimmed. Texture and preview
 * keys take SkipCache from the descriptor's IgnoreCache, and every other key passes false.
 */
using System;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources.Identifiers
{
    /// <summary>
    /// ResourceDownloadManager.EnforceElementLimit reads this from the identifier's runtime type,
    /// and a Maximum of -1 switches trimming off.
    /// </summary>
    public class IdentifierLimit : Attribute
    {
        public int Maximum;

        public IdentifierLimit(int maximumNumberOfElements)
        {
            Maximum = maximumNumberOfElements;
        }
    }

    /// <summary>
    /// Keeps at most 30 geometry entries once their downloads have no tokens. Entries still held by
    /// tokens stay past the limit.
    /// </summary>
    [IdentifierLimit(30)]
    public class GeometryIdentifier : ResourceIdentifierBase<GeometryIdentifier>
    {
        public readonly GenericIdentificationParameters Parameters;

        public GeometryIdentifier(GenericIdentificationParameters parameters)
            : base(false)
        {
            Parameters = parameters;
        }

        protected override int GetHashCodeImpl()
        {
            return Parameters.GetHashCode();
        }

        /// <summary>
        /// The two-argument call is the static object.Equals, so null Parameters on both sides
        /// count as equal instead of throwing.
        /// </summary>
        protected override bool Equals(GeometryIdentifier other)
        {
            return Equals(Parameters, other.Parameters);
        }
    }

    /// <summary>
    /// Generic over the concrete subclass so that Equals(T) overrides the typed hook of
    /// ResourceIdentifierBase. Keys compare by manufacturer and object id, and null strings are
    /// allowed.
    /// </summary>
    public abstract class MaterialIdentifier<T> : ResourceIdentifierBase<T> where T : MaterialIdentifier<T>
    {
        public readonly string Manufacturer;
        public readonly string ObjectId;

        public MaterialIdentifier(string manufacturer, string objectID)
            : base(false)
        {
            Manufacturer = manufacturer;
            ObjectId = objectID;
        }

        protected override int GetHashCodeImpl()
        {
            // Null strings hash as 0. The manufacturer hash is scaled by 397 before the XOR, so
            // swapping the two strings usually changes the result.
            return ((Manufacturer != null ? Manufacturer.GetHashCode() : 0) * 397) ^ (ObjectId != null ? ObjectId.GetHashCode() : 0);
        }

        protected override bool Equals(T other)
        {
            return Equals(ObjectId, other.ObjectId) && Equals(Manufacturer, other.Manufacturer);
        }
    }

    public class TileMaterialIdentifier : MaterialIdentifier<TileMaterialIdentifier>
    {
        public readonly int TileVariantIndex;

        public TileMaterialIdentifier(string manufacturer, string objectID, int variantIndex)
            : base(manufacturer, objectID)
        {
            TileVariantIndex = variantIndex;
        }

        protected override int GetHashCodeImpl()
        {
            // Multiplication binds before XOR, so this is the base hash XORed with the variant
            // index. An int hashes to its own value, so variants 0 and 1 of one object differ only
            // in the lowest bit.
            return (Manufacturer != null ? Manufacturer.GetHashCode() : 0) * 397 ^ (ObjectId != null ? ObjectId.GetHashCode() : 0) ^ TileVariantIndex.GetHashCode();
        }

        protected override bool Equals(TileMaterialIdentifier other)
        {
            // The variant index takes part in equality, so each variant of a tile is its own
            // download.
            return Equals(ObjectId, other.ObjectId) && Equals(Manufacturer, other.Manufacturer) && Equals(TileVariantIndex, other.TileVariantIndex);
        }
    }

    /// <summary>
    /// Adds nothing to the base key and carries no IdentifierLimit, so library material entries are
    /// never trimmed.
    /// </summary>
    public class LibraryMaterialIdentifier : MaterialIdentifier<LibraryMaterialIdentifier>
    {
        public LibraryMaterialIdentifier(string manufacturer, string objectID)
            : base(manufacturer, objectID)
        {
        }
    }

    [IdentifierLimit(200)]
    public class PreviewIdentifier : ResourceIdentifierBase<PreviewIdentifier>
    {
        public readonly ITextureDescriptor TextureDescriptor;

        /// <summary>
        /// The descriptor is read inside the constructor call, so it must not be null. Its
        /// IgnoreCache becomes SkipCache, which keeps such a preview out of the cache list.
        /// </summary>
        public PreviewIdentifier(ITextureDescriptor textureDescriptor)
            : base(textureDescriptor.IgnoreCache)
        {
            TextureDescriptor = textureDescriptor;
        }

        protected override int GetHashCodeImpl()
        {
            return TextureDescriptor.GetHashCode();
        }

        protected override bool Equals(PreviewIdentifier other)
        {
            return TextureDescriptor.Equals(other.TextureDescriptor);
        }
    }

    /// <summary>
    /// Carries no IdentifierLimit, so these entries are never trimmed.
    /// </summary>
    public class SaniMuralingIdentifier : ResourceIdentifierBase<SaniMuralingIdentifier>
    {
        public readonly GenericIdentificationParameters Parameters;

        public SaniMuralingIdentifier(GenericIdentificationParameters parameters)
            : base(false)
        {
            Parameters = parameters;
        }

        protected override int GetHashCodeImpl()
        {
            return Parameters.GetHashCode();
        }

        protected override bool Equals(SaniMuralingIdentifier other)
        {
            return Parameters.Equals(other.Parameters);
        }
    }

    /// <summary>
    /// An explicit -1 means the series lists under a root node are never trimmed.
    /// </summary>
    [IdentifierLimit(-1)]
    public class SidebrowserChildNodeItemListIdentifier : ResourceIdentifierBase<SidebrowserChildNodeItemListIdentifier>
    {
        public readonly RootSidebrowserCategoryNode RootNode;
        public readonly ICatalogService Service;

        public SidebrowserChildNodeItemListIdentifier(ICatalogService service, RootSidebrowserCategoryNode childNode)
            : base(false)
        {
            Service = service;
            RootNode = childNode;
        }

        protected override bool Equals(SidebrowserChildNodeItemListIdentifier other)
        {
            // Service is compared by reference, so the same root node under two service instances
            // gives two separate entries.
            return ReferenceEquals(Service, other.Service) && RootNode.Equals(other.RootNode);
        }

        protected override int GetHashCodeImpl()
        {
            return Service.GetHashCode() + RootNode.GetHashCode();
        }
    }

    [IdentifierLimit(-1)]
    public class SidebrowserItemListIdentifier : ResourceIdentifierBase<SidebrowserItemListIdentifier>
    {
        /// <summary>
        /// These fields are writable and feed both Equals and the hash. Changing them after
        /// AddDownload changes which later requests match this entry.
        /// </summary>
        public RootSidebrowserCategoryNode RootNode;
        public ChildSidebrowserCategoryNode ChildNode;
        public ICatalogService Service;

        public SidebrowserItemListIdentifier(ICatalogService service, RootSidebrowserCategoryNode manufacturerId, ChildSidebrowserCategoryNode seriesId)
            : base(false)
        {
            RootNode = manufacturerId;
            ChildNode = seriesId;
            Service = service;
        }

        protected override bool Equals(SidebrowserItemListIdentifier other)
        {
            return ReferenceEquals(Service, other.Service) && RootNode.Equals(other.RootNode) && ChildNode.Equals(other.ChildNode);
        }

        protected override int GetHashCodeImpl()
        {
            return Service.GetHashCode() + RootNode.GetHashCode() + ChildNode.GetHashCode();
        }
    }

    [IdentifierLimit(-1)]
    public class SidebrowserRootNodeItemListIdentifier : ResourceIdentifierBase<SidebrowserRootNodeItemListIdentifier>
    {
        public readonly ICatalogService Service;

        public SidebrowserRootNodeItemListIdentifier(ICatalogService service)
            : base(false)
        {
            Service = service;
        }

        protected override bool Equals(SidebrowserRootNodeItemListIdentifier other)
        {
            // Only the service instance identifies the manufacturer list.
            return ReferenceEquals(other.Service, Service);
        }

        protected override int GetHashCodeImpl()
        {
            return Service.GetHashCode();
        }
    }

    /// <summary>
    /// Keeps at most 100 texture entries without tokens. A texture whose descriptor has IgnoreCache
    /// set is never listed.
    /// </summary>
    [IdentifierLimit(100)]
    public class TextureIdentifier : ResourceIdentifierBase<TextureIdentifier>
    {
        public readonly ITextureDescriptor TextureDescriptor;

        public TextureIdentifier(ITextureDescriptor textureDescriptor)
            : base(textureDescriptor.IgnoreCache)
        {
            TextureDescriptor = textureDescriptor;
        }

        protected override int GetHashCodeImpl()
        {
            return TextureDescriptor.GetHashCode();
        }

        protected override bool Equals(TextureIdentifier other)
        {
            return TextureDescriptor.Equals(other.TextureDescriptor);
        }
    }
}
