/*
 * Builds the catalog services on its own GameObject when it wakes. The Type field decides whether
 * it adds network-backed components or local ones, and the results are exposed through properties
 * with private setters. The aperture and room template services are added in both modes. The
 * project files service is looked up rather than added. In online mode the backend URL is pushed
 * into the three web services at startup, and again whenever RecieveServiceIP delivers a new one.
 */
using UnityEngine;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Apertures;
using Priteza.WP.Shared.WebProtocol.Grouts;
using Priteza.WP.Shared.WebProtocol.Materials;
using Priteza.WP.Shared.WebProtocol.RoomObjects;
using Priteza.WP.Shared.WebProtocol.RoomTemplates;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP;
using Priteza.WP.Resources;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class CatalogServiceSelector : MonoBehaviour
    {
        public enum ServiceType { Online, Offline }
        /// <summary>
        /// Holds the backend base address given to the web services; it is set in the inspector or
        /// replaced by RecieveServiceIP.
        /// </summary>
        public string ServiceURL;
        /// <summary>
        /// Type is read only in Awake, so changing it later does not swap the services.
        /// </summary>
        public ServiceType Type;

        public void Awake()
        {
            AttachServices();
        }

        public IApertureCatalogService ApertureService { get; private set; }
        public IRoomTemplateCatalogService RoomTemplateCatalogService { get; private set; }
        public IRoomObjectCatalogService RoomObjectService { get; private set; }
        public ITileCatalogService TileCatalogService { get; private set; }
        public ICatalogService ProjectFilesService { get; private set; }
        public IGroutCatalogService GroutCatalogService { get; private set; }
        public IResourceFetcher ResourceFetcher { get; private set; }
        public IMaterialLibraryCatalogService MaterialLibraryCatalogService { get; private set; }

        /// <summary>
        /// This requires online mode, because SetServiceURLs casts the services to the web types;
        /// in offline mode those casts throw InvalidCastException.
        /// </summary>
        public void RecieveServiceIP(string URL)
        {
            Debug.Log("Recieving global backend url: " + URL + "; Setting it to catalog services");
            ServiceURL = URL;
            SetServiceURLs();
        }


        private void AttachServices()
        {
            if (Type == ServiceType.Online)
            {
                RoomObjectService = gameObject.AddComponent<WwwRoomObjectCatalogService>();
                TileCatalogService = gameObject.AddComponent<WwwTileCatalogService>();
                MaterialLibraryCatalogService = gameObject.AddComponent<WwwMaterialLibraryCatalogService>();
                ResourceFetcher = gameObject.AddComponent<WwwResourceFetcher>();
                GroutCatalogService = gameObject.AddComponent<GARRORENBuiltInGroutCatalogService>();

                SetServiceURLs();
            }
            else
            {
                TileCatalogService = gameObject.AddComponent<GARRORENTileCatalogService>();
                RoomObjectService = gameObject.AddComponent<GARRORENRoomObjectCatalogService>();
                MaterialLibraryCatalogService = gameObject.AddComponent<GARRORENMaterialLibraryCatalogService>();
                ResourceFetcher = gameObject.AddComponent<GARRORENResourceFetcher>();
                GroutCatalogService = gameObject.AddComponent<GARRORENFileBasedGroutCatalogService>();
            }


            ApertureService = gameObject.AddComponent<GARRORENApertureCatalogService>();
            RoomTemplateCatalogService = gameObject.AddComponent<BuiltInRoomTemplateCatalogService>();
            // This relies on a ProjectFilesCatalogService already being attached to the same
            // object; if none is there, the property is left null.
            ProjectFilesService = gameObject.GetComponent<ProjectFilesCatalogService>();
        }

        /// <summary>
        /// Only the room object, tile and material library services take a URL; grout and the
        /// resource fetcher are not updated.
        /// </summary>
        private void SetServiceURLs()
        {
            ((WwwRoomObjectCatalogService)RoomObjectService).SetBackendURL(ServiceURL);
            ((WwwTileCatalogService)TileCatalogService).SetBackendURL(ServiceURL);
            ((WwwMaterialLibraryCatalogService)MaterialLibraryCatalogService).SetBackendURL(ServiceURL);
        }
    }
}
