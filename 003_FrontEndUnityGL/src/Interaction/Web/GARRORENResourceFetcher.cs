/*
 * Implements IResourceFetcher by handing out small downloader objects that, once started, read
 * files from the vendor packages held by the three catalogue services. Geometry, room-object top
 * views, Sani textures and muraling data go through the room object service. Tile materials and
 * textures go through the tile service, and library materials and textures go through the material
 * library service. Previews are delegated to whichever service the descriptor carries. Every
 * downloader that completes sets Result, marks itself done and then calls onCompleted. Textures
 * pick their source with a visitor over the descriptor type, and the three sidebrowser list
 * downloaders are built from the identifier alone, without this fetcher.
 */
using System.Linq;
using FrontEnd.UnityGL.Interaction.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Priteza.WP.Resources;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Resources.UniversalDownloaders;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Materials;
using static Priteza.WP.Shared.WebProtocol.GARROREN;
using Priteza.WP.Utils.Encryption;
using Material = Priteza.WP.Shared.Geometry.Material;

namespace FrontEnd.UnityGL.Interaction.Web
{
    /// <summary>
    /// Serves scene resources straight from local vendor packages. It needs the three GARROREN catalogue
    /// services on the same GameObject, because Awake looks them up with GetComponent and the
    /// downloaders reach them through the owner.
    /// </summary>
    public class GARRORENResourceFetcher : MonoBehaviour, IResourceFetcher
    {
        #region Private Fields

        /// <summary>
        /// These are null until Awake. Downloaders read them only when Start runs, so a downloader
        /// may be created earlier but must not be started before Awake.
        /// </summary>
        private GARRORENRoomObjectCatalogService _roomObjectCatalogService;
        private GARRORENTileCatalogService _tileCatalogService;
        private GARRORENMaterialLibraryCatalogService _materialLibraryCatalogService;

        #endregion

        #region Private Methods

        public void Awake()
        {
            _roomObjectCatalogService = GetComponent<GARRORENRoomObjectCatalogService>();
            _tileCatalogService = GetComponent<GARRORENTileCatalogService>();
            _materialLibraryCatalogService = GetComponent<GARRORENMaterialLibraryCatalogService>();
        }

        #endregion

        #region Public Methods

        public IResourceDownloader<IGeometry> FetchGeometry(GeometryIdentifier identifier)
        {
            return new GeometryResourceDownload(this, identifier);
        }
        
        public IResourceDownloader<ITexture> FetchTexture(TextureIdentifier identifier)
        {
            return new TextureResourceDownload(this, identifier);
        }

        /// <summary>
        /// Previews share the texture downloader, and the descriptor inside the identifier decides
        /// where the image comes from.
        /// </summary>
        public IResourceDownloader<ITexture> FetchTexture(PreviewIdentifier identifier)
        {
            return new TextureResourceDownload(this, identifier);
        }

        /// <summary>
        /// The identifier's runtime type, either library or tile, is checked only later in Start.
        /// </summary>
        public IResourceDownloader<Material> FetchMaterial<T>(T identifier) where T : MaterialIdentifier<T>
        {
            return new MaterialResourceDownloader<T>(this, identifier);
        }

        public IResourceDownloader<RootSidebrowserCategoryNode[]> FetchManufacturers(SidebrowserRootNodeItemListIdentifier identifier)
        {
            // Unlike the other fetch methods, the three sidebrowser downloaders get no reference
            // to this fetcher or its services.
            return new SidebrowserManufacturerDownloader(identifier);
        }
        
        public IResourceDownloader<ChildSidebrowserCategoryNode[]> FetchSeries(SidebrowserChildNodeItemListIdentifier identifier)
        {
            return new SidebrowserSeriesDownloader(identifier);
        }
        
        public IResourceDownloader<ICatalogItem[]> FetchItemList(SidebrowserItemListIdentifier identifier)
        {
            return new SidebrowserItemsDownloader(identifier);
        }

        public IResourceDownloader<Priteza.WP.DataModel.Sani.SaniMuralingData> FetchMuralingData(SaniMuralingIdentifier identifier)
        {
            return new SaniMuralingDataResourceDownload(this, identifier);
        }
        
        #endregion

        #region Helper Classes

        /// <summary>
        /// Loads one material's data file from the package of the identifier's manufacturer,
        /// picking the tile or library service by identifier type.
        /// </summary>
        private class MaterialResourceDownloader<T> : ResourceDownloaderBase<Material> where T : MaterialIdentifier<T>
        {
            #region Private Fields

            private readonly T _materialIdentifier;
            private readonly GARRORENResourceFetcher _owner;
            /// <summary>
            /// Set to true only after Result is assigned, so IsCompleted never reports a finished
            /// download with an empty Result.
            /// </summary>
            private bool _isDone;

            #endregion

            #region Constructors and Destructors

            public MaterialResourceDownloader(GARRORENResourceFetcher owner, T identifier)
            {
                _owner = owner;
                _materialIdentifier = identifier;
            }

            #endregion

            #region Public Properties

            public override bool IsCompleted => _isDone;

            public override Material Result { get; protected set; }

            #endregion

            #region Public Methods

            public override void DestroyNativeResource(object resource)
            {
            }

            public override void Cancel()
            {
            }

            /// <summary>
            /// Dispatches on the identifier's runtime type. An identifier that is neither a library
            /// nor a tile material starts no read.
            /// </summary>
            public override void Start(System.Action onCompleted, System.Action<System.Exception> onError)
            {
                LibraryMaterialIdentifier libraryMaterialIdentifier = _materialIdentifier as LibraryMaterialIdentifier;
                TileMaterialIdentifier tileMaterialIdentifier = _materialIdentifier as TileMaterialIdentifier;

                if (libraryMaterialIdentifier != null)
                    StartLoadingLibraryMaterial(libraryMaterialIdentifier, onCompleted, onError);
                else if (tileMaterialIdentifier != null)
                    StartLoadingTileMaterial(tileMaterialIdentifier, onCompleted, onError);
            }

            #endregion

            #region Non-Public Methods

            private void StartLoadingLibraryMaterial(LibraryMaterialIdentifier identifier, System.Action onCompleted, System.Action<System.Exception> onError)
            {
                Reader reader = _owner._materialLibraryCatalogService.GetGARRORENResource(identifier.Manufacturer);

                // The try covers only the ReadFile call itself. An exception thrown inside the
                // callback reaches this catch only if the reader runs the callback before ReadFile
                // returns.
                try
                {
                    // For example, ObjectId "A12" reads data/A12.data, which is parsed whole as
                    // one library material.
                    reader.ReadFile("data/" + identifier.ObjectId + ".data", s =>
                    {
                        Result = JSONReader.ReadLibraryMaterial(identifier.Manufacturer, identifier.ObjectId, s);
                        _isDone = true;

                        onCompleted();
                    });
                }
                catch (System.Exception e)
                {
                    onError(e);
                }
            }

            private void StartLoadingTileMaterial(TileMaterialIdentifier identifier, System.Action onCompleted, System.Action<System.Exception> onError)
            {
                Reader reader = _owner._tileCatalogService.GetGARRORENResource(identifier.Manufacturer);

                try
                {
                    reader.ReadFile("data/" + identifier.ObjectId + ".data", s =>
                    {
                        // A tile data file holds a JSON array of variants, and TileVariantIndex
                        // picks one. Index 2 takes the third element, and an index past the end
                        // throws inside the callback.
                        JArray array = JArray.Parse(s);

                        Result = JSONReader.ReadTileMaterial(identifier.Manufacturer, identifier.ObjectId, array[identifier.TileVariantIndex]);
                        _isDone = true;

                        onCompleted();
                    });
                }
                catch (System.Exception e)
                {
                    onError(e);
                }
            }

            #endregion
        }

        /// <summary>
        /// Loads room-object geometry from data/&lt;ObjectId&gt;.data in the package of the
        /// manufacturer named by the identifier's parameters.
        /// </summary>
        private class GeometryResourceDownload : ResourceDownloaderBase<IGeometry>
        {
            #region Private Fields

            private readonly GeometryIdentifier _geometryIdentifier;
            private readonly GARRORENResourceFetcher _owner;
            private bool _isDone;

            #endregion

            #region Constructors and Destructors

            public GeometryResourceDownload(GARRORENResourceFetcher owner, GeometryIdentifier identifier)
            {
                _owner = owner;
                _geometryIdentifier = identifier;
            }

            #endregion

            #region Public Properties

            public override bool IsCompleted => _isDone;

            public override void Start(System.Action onCompleted, System.Action<System.Exception> onError)
            {
                Reader reader = _owner._roomObjectCatalogService.GetGARRORENResource(_geometryIdentifier.Parameters.Manufacturer);

                try
                {
                    reader.ReadFile("data/" + _geometryIdentifier.Parameters.ObjectId + ".data", s =>
                    {
                        Result = JSONReader.ReadJSONGeometry(s, 1);
                        _isDone = true;
                        onCompleted();
                    });
                }
                catch (System.Exception e)
                {
                    onError(e);
                }
            }
            
            public override void DestroyNativeResource(object resource)
            {
            }
            
            public override void Cancel()
            {
            }

            public override IGeometry Result { get; protected set; }

            #endregion
        }

        /// <summary>
        /// Delegates the whole load to the room object service. There is no try here, and onError
        /// is never called by this class.
        /// </summary>
        private class SaniMuralingDataResourceDownload : ResourceDownloaderBase<Priteza.WP.DataModel.Sani.SaniMuralingData>
        {
            private readonly GARRORENResourceFetcher _owner;
            private readonly SaniMuralingIdentifier _identifier;
            private bool _isDone;

            public SaniMuralingDataResourceDownload(GARRORENResourceFetcher owner, SaniMuralingIdentifier identifier)
            {
                _owner = owner;
                _identifier = identifier;
            }
            
            public override bool IsCompleted => _isDone;

            public override void Start(System.Action onCompleted, System.Action<System.Exception> onError)
            {
                _owner._roomObjectCatalogService.GetSaniMuralingData(_identifier.Parameters.Manufacturer, _identifier.Parameters.ObjectId, data =>
                {
                    Result = data;
                    _isDone = true;
                    onCompleted();
                });
            }
            
            public override void DestroyNativeResource(object resource)
            {
            }
            
            public override void Cancel()
            {
            }

            public override Priteza.WP.DataModel.Sani.SaniMuralingData Result { get; protected set; }
        }
        
        /// <summary>
        /// Loads a texture chosen by the descriptor's concrete type and owns releasing it through
        /// DestroyNativeResource.
        /// </summary>
        private class TextureResourceDownload : ResourceDownloaderBase<ITexture>
        {
            #region Private Fields

            private readonly ITextureDescriptor _identifier;
            private readonly GARRORENResourceFetcher _owner;
            /// <summary>
            /// Kept in a field so the completion callback can read the visitor's Result after the
            /// image loads.
            /// </summary>
            private TextureDescriptorVisitor _visitor;
            private bool _isDone;

            #endregion

            #region Constructors and Destructors

            /// <summary>
            /// Both public constructors unwrap their identifier's descriptor and pass it to the
            /// private constructor, so one code path serves textures and previews.
            /// </summary>
            public TextureResourceDownload(GARRORENResourceFetcher owner, TextureIdentifier identifier) : this(owner, identifier.TextureDescriptor)
            {
            }

            public TextureResourceDownload(GARRORENResourceFetcher owner, PreviewIdentifier identifier) : this(owner, identifier.TextureDescriptor)
            {
            }
            
            private TextureResourceDownload(GARRORENResourceFetcher owner, ITextureDescriptor identifier)
            {
                _identifier = identifier;
                _owner = owner;
            }

            #endregion

            #region Public Properties

            public override bool IsCompleted => _isDone;

            #endregion

            #region Public Methods

            public override void Start(System.Action onCompleted, System.Action<System.Exception> onError)
            {
                // The visitor must exist before Accept runs, because the Visit overload that
                // Accept selects starts the read.
                _visitor = new TextureDescriptorVisitor(this, () =>
                {
                    _isDone = true;
                    Result = _visitor.Result;

                    onCompleted();
                });

                // Double dispatch: the descriptor calls the Visit overload that matches its own
                // type.
                _identifier.Accept(_visitor);
            }

            /// <summary>
            /// A null resource is ignored and any type other than CoreTexture throws. The Unity
            /// image is destroyed only when the CoreTexture permits it.
            /// </summary>
            public override void DestroyNativeResource(object resource)
            {
                if (resource == null)
                    return;

                CoreTexture texture = resource as CoreTexture;

                if (texture == null)
                {
                    throw new System.InvalidOperationException("Resource type is not recognized!");
                }

                if (texture.DestroyPermitted)
                {
                    Object.Destroy(texture.Image);
                }
            }

            public override void Cancel()
            {
            }

            public override ITexture Result { get; protected set; }

            #endregion

            #region Helper Classes

            /// <summary>
            /// Each Visit overload reads bytes from the matching service's package, builds a
            /// CoreTexture into Result and then calls _onDone.
            /// </summary>
            private class TextureDescriptorVisitor : ITextureDescriptorVisitor
            {
                #region Public Fields

                /// <summary>
                /// Public so the owning downloader can copy it, and set in every Visit before
                /// _onDone is called.
                /// </summary>
                public ITexture Result;

                #endregion

                #region Private Fields

                private readonly TextureResourceDownload _owner;
                private readonly System.Action _onDone;

                #endregion

                #region Constructors and Destructors

                public TextureDescriptorVisitor(TextureResourceDownload owner, System.Action onDone)
                {
                    _owner = owner;
                    _onDone = onDone;
                }

                #endregion

                #region Public Methods

                public void Visit(RoomObjectTopPreviewTextureDescriptor descriptor)
                {
                    Reader source = _owner._owner._roomObjectCatalogService.GetGARRORENResource(descriptor.ManufacturerId);
                    // Top-view images are plain PNG at binary_data/Top/<ObjectId>.png; the 100x100
                    // size is replaced by LoadImage.
                    source.ReadBinaryFile("binary_data/Top/" + descriptor.ObjectId + ".png", b =>
                    {
                        Texture2D texture2D = new Texture2D(100, 100);
                        UnityEngine.ImageConversion.LoadImage(texture2D, b);
                        texture2D.Apply();
                        Result = new CoreTexture(texture2D, true);
                        _onDone();
                    });
                }
                
                public void Visit(TileTextureDescriptor descriptor)
                {
                    Reader source = _owner._owner._tileCatalogService.GetGARRORENResource(descriptor.ManufacturerId);
                    // Keeps only the last backslash-separated segment and drops its extension. For
                    // example, "maps\\wood.jpg" becomes wood and reads
                    // binary_data/Textures/wood.bdata.
                    string textureName = System.IO.Path.GetFileNameWithoutExtension(descriptor.TexturePath.Split('\\').Last());
                    source.ReadBinaryFile("binary_data/Textures/" + textureName + ".bdata", b =>
                    {
                        Texture2D texture2D = new Texture2D(100, 100);
                        // .bdata bytes are decrypted before decoding. Apply(true) rebuilds
                        // mipmaps, and Repeat wrapping lets UVs beyond 0..1 tile the texture.
                        UnityEngine.ImageConversion.LoadImage(texture2D, ImageEncryption.Decrypt(b));
                        texture2D.Apply(true);
                        texture2D.wrapMode = TextureWrapMode.Repeat;
                        Result = new CoreTexture(texture2D, true);
                        _onDone();
                    });
                }

                public void Visit(SaniTextureDescriptor descriptor)
                {
                    // The first backslash segment selects the package and the last one is used
                    // unchanged as the file name. For example, "V1\\tex\\stone.png" reads
                    // binary_data/Textures/stone.png from package V1.
                    string tex = descriptor.TexturePath.Split('\\').Last();
                    Reader reader = _owner._owner._roomObjectCatalogService.GetGARRORENResource(descriptor.TexturePath.Split('\\').First());
                    reader.ReadBinaryFile("binary_data/Textures/" + tex, b =>
                    {
                        Texture2D texture2D = new Texture2D(100, 100);
                        UnityEngine.ImageConversion.LoadImage(texture2D, ImageEncryption.Decrypt(b));
                        texture2D.Apply(true);
                        texture2D.wrapMode = TextureWrapMode.Repeat;
                        Result = new CoreTexture(texture2D, true);
                        _onDone();
                    });
                }

                public void Visit(MaterialLibraryTextureDescriptor descriptor)
                {
                    // Same naming and decoding as tile textures, but the package comes from the
                    // material library service.
                    Reader source = _owner._owner._materialLibraryCatalogService.GetGARRORENResource(descriptor.ManufacturerId);
                    string textureName = System.IO.Path.GetFileNameWithoutExtension(descriptor.TexturePath.Split('\\').Last());

                    source.ReadBinaryFile("binary_data/Textures/" + textureName + ".bdata", b =>
                    {
                        Texture2D texture2D = new Texture2D(100, 100);
                        UnityEngine.ImageConversion.LoadImage(texture2D, ImageEncryption.Decrypt(b));
                        texture2D.Apply(true);
                        texture2D.wrapMode = TextureWrapMode.Repeat;
                        Result = new CoreTexture(texture2D, true);
                        _onDone();
                    });
                }

                public void Visit(PreviewTextureDescriptor descriptor)
                {
                    // Requests a 128-pixel preview from the service carried by the descriptor and
                    // passes its texture through unchanged.
                    descriptor.Service.GetPreview(descriptor.Item, 128, (texture) =>
                    {
                        Result = texture;
                        _onDone();
                    });
                }

                #endregion

                #region Non-Public Methods

                /// <summary>
                /// Climbs with GetDirectoryName until it returns null or empty and returns the last
                /// non-empty value. For example, "a/b/c.png" gives "a/b", then "a", then stops at
                /// "a".
                /// </summary>
                private static string GetRootFolder(string path)
                {
                    while (true)
                    {
                        string temp = System.IO.Path.GetDirectoryName(path);
                        if (string.IsNullOrEmpty(temp))
                            break;
                        path = temp;
                    }

                    return path;
                }

                #endregion
            }

            #endregion
        }

        #endregion
    }
}
