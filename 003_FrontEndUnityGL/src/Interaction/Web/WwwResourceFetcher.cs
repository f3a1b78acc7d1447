/*
 * Turns resource requests into downloader objects: geometry, textures, previews and materials,
 * plus muraling data and sidebrowser lists. The downloaders shown here fetch over WWW, and their
 * URLs come from the static helpers of the catalog services. The nested downloaders are plain
 * classes, so they run their coroutines on this MonoBehaviour through CoroutineStarter. On success
 * a downloader stores Result, sets its completed flag and calls onCompleted. On a request error it
 * calls onError with DownloadFailedException and stays incomplete. Muraling data instead goes
 * through the WwwRoomObjectCatalogService found on the same GameObject.
 */
using System;
using System.Collections;
using FrontEnd.UnityGL.Interaction.Core;
using UnityEngine;
using Priteza.WP.DataModel.Sani;
using Priteza.WP.Resources;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Resources.UniversalDownloaders;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Serialization.Readers;
using Material = Priteza.WP.Shared.Geometry.Material;


namespace FrontEnd.UnityGL.Interaction.Web
{
	class WwwResourceFetcher : MonoBehaviour, IResourceFetcher
	{
		/// <summary>
		/// Set in Awake from the same GameObject. If that component is missing this is null, and
		/// starting a muraling download then throws.
		/// </summary>
		private WwwRoomObjectCatalogService _roomObjectCatalogService;

		public void Awake()
		{
			_roomObjectCatalogService = GetComponent<WwwRoomObjectCatalogService>();
		}

		public IResourceDownloader<IGeometry> FetchGeometry(GeometryIdentifier identifier)
		{
			return new GeometryResourceDownload(this, identifier);
		}

		public IResourceDownloader<ITexture> FetchTexture(TextureIdentifier identifier)
		{
			return new TextureResourceDownloader(this, identifier);
		}

		public IResourceDownloader<SaniMuralingData> FetchMuralingData(SaniMuralingIdentifier identifier)
		{
			return new SaniMuralingDataResourceDownloader(this, identifier);
		}

		public IResourceDownloader<Material> FetchMaterial<T>(T identifier) where T : MaterialIdentifier<T>
		{
			return new MaterialResourceDownloader<T>(this, identifier);
		}

		public IResourceDownloader<ITexture> FetchTexture(PreviewIdentifier identifier)
		{
			return new TextureResourceDownloader(this, identifier);
		}

		public IResourceDownloader<RootSidebrowserCategoryNode[]> FetchManufacturers(SidebrowserRootNodeItemListIdentifier identifier)
		{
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

		/// <summary>
		/// Chooses the endpoint and parser from the runtime type of the identifier: library
		/// material or tile material.
		/// </summary>
		private class MaterialResourceDownloader<T> : ResourceDownloaderBase<Material> where T : MaterialIdentifier<T>
		{
			private readonly T _materialIdentifier;
			private readonly WwwResourceFetcher _owner;

			private bool _isDone;

			public MaterialResourceDownloader(WwwResourceFetcher owner, T identifier)
			{
				_owner = owner;
				_materialIdentifier = identifier;
			}

			public override bool IsCompleted
			{
				get { return _isDone; }
			}

			public override Material Result { get; protected set; }

			public override void DestroyNativeResource(object resource)
			{
			}

			public override void Cancel()
			{
			}

			public override void Start(Action onCompleted, Action<Exception> onError)
			{
				_owner.CoroutineStarter(onCompleted, onError, DownloadDataImpl);
			}

			/// <summary>
			/// An identifier that is neither library nor tile falls through both checks. In that
			/// case the coroutine ends without calling either callback, and IsCompleted stays
			/// false.
			/// </summary>
			IEnumerator DownloadDataImpl(Action onCompleted, Action<Exception> onError)
			{

				LibraryMaterialIdentifier libraryIdentifier = _materialIdentifier as LibraryMaterialIdentifier;
				TileMaterialIdentifier tileIdentifier = _materialIdentifier as TileMaterialIdentifier;

				if (libraryIdentifier != null)
				{
					// Yielding the nested IEnumerator makes Unity run it as a sub-coroutine and
					// continue only after it finishes.
					yield return StartLoadingLibraryMaterial(libraryIdentifier, onCompleted, onError);
				}
				else if (tileIdentifier != null)
				{
					yield return StartLoadingTileMaterial(tileIdentifier, onCompleted, onError);
				}
			}

			IEnumerator StartLoadingLibraryMaterial(LibraryMaterialIdentifier identifier, Action onCompleted, Action<Exception> onError)
			{
				WWW www = new WWW(WwwMaterialLibraryCatalogService.GetMaterialDownloadURL(identifier.Manufacturer, identifier.ObjectId));
				while (!www.isDone)
				{
					yield return www;
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					onError(new DownloadFailedException(www.error));
					yield break;
				}
				string result = StringCompressor.Decompress(www.bytes);
				Result = JSONReader.ReadLibraryMaterial(identifier.Manufacturer, identifier.ObjectId, result);
				_isDone = true;
				onCompleted();
			}

			IEnumerator StartLoadingTileMaterial(TileMaterialIdentifier identifier, Action onCompleted, Action<Exception> onError)
			{
				// Tiles are addressed by object id and variant index. The manufacturer is used
				// only when parsing the response below.
				WWW www = new WWW(WwwTileCatalogService.GetMaterialDownloadURL(identifier.ObjectId, identifier.TileVariantIndex));
				while (!www.isDone)
				{
					yield return www;
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					onError(new DownloadFailedException(www.error));
					yield break;
				}
				string result = StringCompressor.Decompress(www.bytes);
				Result = JSONReader.ReadTileMaterial(identifier.Manufacturer, identifier.ObjectId, result);
				_isDone = true;
				onCompleted();
			}
		}

		private class GeometryResourceDownload : ResourceDownloaderBase<IGeometry>
		{
			private readonly GeometryIdentifier _geometryIdentifier;
			private readonly WwwResourceFetcher _owner;

			private bool _isDone;

			public GeometryResourceDownload(WwwResourceFetcher owner, GeometryIdentifier identifier)
			{
				_owner = owner;
				_geometryIdentifier = identifier;
			}

			public override bool IsCompleted
			{
				get { return _isDone; }
			}

			public override IGeometry Result { get; protected set; }

			/// <summary>
			/// The download starts only when Start is called, not when the fetcher creates the
			/// downloader.
			/// </summary>
			public override void Start(Action onCompleted, Action<Exception> onError)
			{
				_owner.CoroutineStarter(onCompleted, onError, DownloadDataImpl);
			}

			public override void DestroyNativeResource(object resource)
			{
			}

			IEnumerator DownloadDataImpl(Action onCompleted, Action<Exception> onError)
			{
				WWW www = new WWW(WwwRoomObjectCatalogService.GetGeometryDownloadURL(_geometryIdentifier.Parameters.Manufacturer, _geometryIdentifier.Parameters.ObjectId));
				while (!www.isDone)
				{
					yield return www;
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					onError(new DownloadFailedException(www.error));
					yield break;
				}
				string result = StringCompressor.Decompress(www.bytes);
				// The response is decompressed first, then parsed into geometry.
				Result = JSONReader.ReadJSONGeometry(result, 1f);
				_isDone = true;
				onCompleted();
			}

			public override void Cancel()
			{
			}
		}

		private class SaniMuralingDataResourceDownloader : ResourceDownloaderBase<SaniMuralingData>
		{
			private readonly WwwResourceFetcher _owner;
			private readonly SaniMuralingIdentifier _identifier;
			private bool _isDone;

			public SaniMuralingDataResourceDownloader(WwwResourceFetcher owner, SaniMuralingIdentifier identifier)
			{
				_owner = owner;
				_identifier = identifier;
			}

			public override bool IsCompleted
			{
				get { return _isDone; }
			}

			public override void Start(Action onCompleted, Action<Exception> onError)
			{
				// The catalog service does the request itself. This callback has no error path, so
				// onError is never called, and whatever value arrives becomes Result.
				_owner._roomObjectCatalogService.GetSaniMuralingData(_identifier.Parameters.Manufacturer, _identifier.Parameters.ObjectId, muralingData =>
				{
					Result = muralingData;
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

			public override SaniMuralingData Result { get; protected set; }
		}

		/// <summary>
		/// Common part of downloader for textures, expects that resource <see cref="ITexture"/>
		/// </summary>
		private class TextureResourceDownloader : ResourceDownloaderBase<ITexture>, ITextureDescriptorVisitor
		{
			private readonly WwwResourceFetcher _owner;
			private string _downloadUrl;
			private bool _isDone;
			private bool _requiresDecryption;
			private Action _onDone;

			/// <summary>
			/// Because Accept runs here, a preview descriptor's request begins at construction,
			/// before Start is ever called.
			/// </summary>
			private TextureResourceDownloader(WwwResourceFetcher owner, ITextureDescriptor identifier)
			{
				_owner = owner;
				identifier.Accept(this);
			}

			public TextureResourceDownloader(WwwResourceFetcher owner, TextureIdentifier identifier)
				: this(owner, identifier.TextureDescriptor)
			{
			}

			public TextureResourceDownloader(WwwResourceFetcher owner, PreviewIdentifier identifier)
				: this(owner, identifier.TextureDescriptor)
			{

			}

			public override bool IsCompleted
			{
				get { return _isDone; }
			}

			public override ITexture Result { get; protected set; }

			public void Visit(SaniTextureDescriptor descriptor)
			{
				_downloadUrl = WwwRoomObjectCatalogService.GetTextureDownloadURL(descriptor.TexturePath);
				_requiresDecryption = true;
			}

			public void Visit(TileTextureDescriptor descriptor)
			{
				_downloadUrl = WwwTileCatalogService.GetTextureDownloadURL(descriptor);
				_requiresDecryption = true;
			}

			public void Visit(MaterialLibraryTextureDescriptor descriptor)
			{
				_downloadUrl = WwwMaterialLibraryCatalogService.GetTextureDownloadURL(descriptor.TexturePath);
				_requiresDecryption = true;
			}

			public void Visit(RoomObjectTopPreviewTextureDescriptor descriptor)
			{
				_downloadUrl = WwwRoomObjectCatalogService.GetTopPreviewDownloadURL(descriptor.ManufacturerId, descriptor.ObjectId);
			}

			/// <summary>
			/// The empty URL keeps Start from launching a coroutine. If the service answers before
			/// Start, _onDone is still null, and Start then sees _isDone and completes at once. A
			/// failed preview arrives as a null texture and still marks the download done.
			/// </summary>
			public void Visit(PreviewTextureDescriptor descriptor)
			{
				_downloadUrl = string.Empty;
				descriptor.Service.GetPreview(descriptor.Item, 128, texture =>
				{
					Result = texture;
					_downloadUrl = string.Empty;
					_isDone = true;
					if (_onDone != null)
						_onDone();
				});
			}

			/// <summary>
			/// _onDone is stored before anything else so that a preview callback arriving after
			/// Start can report completion.
			/// </summary>
			public override void Start(Action onCompleted, Action<Exception> onError)
			{
				_onDone = onCompleted;
				if (_isDone)
				{
					onCompleted();
					return;
				}
				if (!string.IsNullOrEmpty(_downloadUrl))
				{
					_owner.CoroutineStarter(onCompleted, onError, DownloadDataImpl);
				}
			}

			/// <summary>
			/// A null resource is ignored, and anything other than a CoreTexture throws. The Unity
			/// texture is destroyed only when DestroyPermitted is set.
			/// </summary>
			public override void DestroyNativeResource(object resource)
			{
				if (resource == null)
				{
					return;
				}
				CoreTexture texture = resource as CoreTexture;
				if (texture == null)
				{
					throw new InvalidOperationException("Resource type is not recognized!");
				} 
				if (texture.DestroyPermitted)
				{
					UnityEngine.Object.Destroy(texture.Image);
				}
			}

			private IEnumerator DownloadDataImpl(Action onCompleted, Action<Exception> onError)
			{
				var www = new WWW(_downloadUrl);
				while (!www.isDone)
				{
					yield return www;
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					onError(new DownloadFailedException(www.error));
					yield break;
				}
				Texture2D texture;
				if (_requiresDecryption)
				{
					texture = new Texture2D(1, 1);
					// The decrypted bytes go into a 1x1 placeholder, and LoadImage resizes it to
					// the real image.
					texture.LoadImage(Priteza.WP.Utils.Encryption.ImageEncryption.Decrypt(www.bytes));
				}
				else
				{
					texture = www.texture;
				}
				// Repeat wrapping lets the texture tile when UVs run past 0..1.
				texture.wrapMode = TextureWrapMode.Repeat;
				Result = new CoreTexture(texture, true);
				_isDone = true;
				onCompleted();
			}

			public override void Cancel()
			{
			}
		}

		/// <summary>
		/// Any coroutine started this way belongs to this component, so it stops if the component's
		/// GameObject is destroyed or deactivated.
		/// </summary>
		internal void CoroutineStarter(Action onCompleted, Action<Exception> onError, Func<Action, Action<Exception>, IEnumerator> downloadImpl)
		{
			StartCoroutine(downloadImpl(onCompleted, onError));
		}
	}

	/// <summary>
	/// Carries the WWW error text. Message is overridden because the base constructor is called
	/// without a message.
	/// </summary>
	public class DownloadFailedException : Exception
	{
		private readonly string _message;

		public DownloadFailedException(string message)
		{
			_message = message;
		}

		public override string Message
		{
			get { return _message; }
		}
	}
}
