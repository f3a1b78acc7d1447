// Stands in for the catalog web service (WwwCatalogServiceBase.Url, default
// http://catalog-server.example:9999/backend2/) that the online catalogs (WwwTileCatalogService,
// WwwRoomObjectCatalogService, WwwMaterialLibraryCatalogService, WwwResourceFetcher) ask: a small
// HTTP server on 127.0.0.1 serving the bundled catalog data (the GARROREN packages and vendor lists
// of 003_FrontEndUnityGL/Resources) in the forms those clients read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.CatalogServer
{
    /// <summary>
    /// GET under the base URL; ids in the path are Base64 (UTF-8) as the clients write them, the
    /// provider is tiles, roomobjects or materials. Lists and data come StringCompressor-compressed,
    /// previews as PNG, textures ImageEncryption-encoded as the packages hold them:
    /// vendors/P/LANG, series/P/M/LANG, objectlist/P/M/S/LANG, preview/P/M/ID/SIZE,
    /// texture/tiles/M/ID/PATH, texture/roomobjects/PATH, texture/materials/PATH, top/roomobjects/M/ID,
    /// data/tiles/ANY/ID/VARIANT, data/roomobjects/M/ID, data/materials/M/ID, muraling/roomobjects/M/ID;
    /// materials: categories/materials/LANG, vendors/materials/CAT/LANG, objectlist/materials/CAT/M/LANG
    /// (vendor "-1" is all brands, as the built-in catalog has it).
    /// </summary>
    public class CatalogServer : IDisposable
    {
        private const string AllBrands = "-1";

        private static readonly Dictionary<string, string> Folders = new Dictionary<string, string>
        {
            { "tiles", "Tile" },
            { "roomobjects", "Sani" },
            { "materials", "Material" },
        };

        private static readonly Dictionary<string, string> VendorLists = new Dictionary<string, string>
        {
            { "tiles", "tile_vendors.bytes" },
            { "roomobjects", "sani_vendors.bytes" },
            { "materials", "material_vendors.bytes" },
        };

        private readonly string _resources;
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _packagesLock = new object();
        private readonly Dictionary<string, GARROREN.Reader> _packages = new Dictionary<string, GARROREN.Reader>();
        private string _basePath;

        public CatalogServer(string resourcesFolder)
        {
            _resources = resourcesFolder;
        }

        public string Url { get; private set; }

        /// <summary>
        /// The repository's 003_FrontEndUnityGL/Resources above the folder.
        /// </summary>
        public static string FindResources(string folder)
        {
            for (var dir = new DirectoryInfo(folder); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "003_FrontEndUnityGL", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return Path.Combine(folder, "Resources");
        }

        /// <summary>
        /// Listens at the URL (e.g. http://127.0.0.1:8370/backend2/); without one, at /backend2/
        /// on a free local port.
        /// </summary>
        public void Start(string url = null)
        {
            Url = url ?? "http://127.0.0.1:" + FreePort() + "/backend2/";
            if (!Url.EndsWith("/"))
            {
                Url += "/";
            }
            _basePath = new Uri(Url).AbsolutePath;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Listen);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
            lock (_packagesLock)
            {
                foreach (var package in _packages.Values)
                {
                    package.Dispose();
                }
                _packages.Clear();
            }
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                var segments = path.Length > _basePath.Length
                    ? path.Substring(_basePath.Length).Split('/').Select(Uri.UnescapeDataString).ToArray()
                    : new string[0];
                var body = context.Request.HttpMethod == "GET" ? Serve(segments) : null;
                response.StatusCode = body != null ? 200 : 404;
                body = body ?? Encoding.UTF8.GetBytes("not found: " + path);
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("Catalog request " + context.Request.Url + " failed: " + e.Message);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// The reply to a request, or null for none (404).
        /// </summary>
        private byte[] Serve(string[] s)
        {
            if (s.Length < 2 || !Folders.ContainsKey(s[1]))
            {
                return null;
            }
            var provider = s[1];
            if (provider == "materials")
            {
                return ServeMaterials(s);
            }
            switch (s[0])
            {
                case "vendors" when s.Length == 3:
                    return Compress(new JArray(Vendors(provider)));
                case "series" when s.Length == 4:
                    return Entry(provider, Id(s[2]), "series.data");
                case "objectlist" when s.Length == 5:
                    return Entry(provider, Id(s[2]), "series/" + Id(s[3]) + ".data");
                case "preview" when s.Length == 5:
                    return Entry(provider, Id(s[2]), "binary_data/Previews/" + Id(s[3]) + ".png");
                case "texture" when provider == "tiles" && s.Length == 5:
                    return Entry(provider, Id(s[2]), "binary_data/Textures/" + TextureName(Id(s[4])) + ".bdata");
                case "texture" when provider == "roomobjects" && s.Length == 3:
                    var texturePath = Id(s[2]).Split('\\');
                    return Entry(provider, texturePath.First(), "binary_data/Textures/" + texturePath.Last());
                case "top" when s.Length == 4:
                    return Entry(provider, Id(s[2]), "binary_data/Top/" + Id(s[3]) + ".png");
                case "data" when provider == "tiles" && s.Length == 5:
                    return TileVariant(Id(s[3]), int.Parse(s[4]));
                case "data" when s.Length == 4:
                    return Entry(provider, Id(s[2]), "data/" + Id(s[3]) + ".data");
                case "muraling" when s.Length == 4:
                    return Entry(provider, Id(s[2]), "data/muraling/" + Id(s[3]) + ".data");
                default:
                    return null;
            }
        }

        private byte[] ServeMaterials(string[] s)
        {
            const string provider = "materials";
            switch (s[0])
            {
                case "categories" when s.Length == 3:
                    return File.ReadAllBytes(Path.Combine(_resources, "Material", "categories.bytes"));
                case "vendors" when s.Length == 4:
                    return Compress(MaterialVendors(Id(s[2]), s[3]));
                case "objectlist" when s.Length == 5:
                    var file = "categories/" + Id(s[2]) + ".data";
                    var vendors = Id(s[3]) == AllBrands ? Vendors(provider).Select(v => (string)v["id"]) : new[] { Id(s[3]) };
                    var items = new JArray();
                    foreach (var package in vendors.Select(v => Package(provider, v)).Where(p => p != null && p.FileExists(file)))
                    {
                        foreach (var item in JArray.Parse(Read(package, file)))
                        {
                            items.Add(item);
                        }
                    }
                    return Compress(items);
                case "preview" when s.Length == 5:
                    return Entry(provider, Id(s[2]), "binary_data/Previews/" + Id(s[3]) + ".png");
                case "texture" when s.Length == 3:
                    var entry = "binary_data/Textures/" + TextureName(Id(s[2])) + ".bdata";
                    return Vendors(provider).Select(v => Entry(provider, (string)v["id"], entry)).FirstOrDefault(b => b != null);
                case "data" when s.Length == 4:
                    return Entry(provider, Id(s[2]), "data/" + Id(s[3]) + ".data");
                default:
                    return null;
            }
        }

        /// <summary>
        /// The vendors of the provider's list that have a package, as the built-in catalogs list them.
        /// </summary>
        private IEnumerable<JToken> Vendors(string provider)
        {
            var list = JObject.Parse(StringCompressor.Decompress(File.ReadAllBytes(Path.Combine(_resources, VendorLists[provider]))));
            return list["vendors"].Where(v => File.Exists(PackageFile(provider, (string)v["id"])));
        }

        /// <summary>
        /// "All brands" first, then the material vendors whose package is of the category.
        /// </summary>
        private JArray MaterialVendors(string category, string language)
        {
            var result = new JArray { VendorItem(AllBrands, "All Brands", language, true) };
            foreach (var vendor in Vendors("materials"))
            {
                var data = JObject.Parse(Read(Package("materials", (string)vendor["id"]), "vendor.data"));
                if ((string)data["categoryId"] == category)
                {
                    result.Add(VendorItem((string)data["Id"], (string)data["Name"], language, false));
                }
            }
            return result;
        }

        private static JObject VendorItem(string id, string name, string language, bool isDefault)
        {
            var names = new JArray { new JObject { { "l", language }, { "v", name } } };
            return new JObject { { "id", id }, { "name", names.ToString() }, { "description", "" }, { "default", isDefault } };
        }

        /// <summary>
        /// One variant of a tile, from whichever tile package holds it.
        /// </summary>
        private byte[] TileVariant(string tileId, int variant)
        {
            var file = "data/" + tileId + ".data";
            var package = Vendors("tiles").Select(v => Package("tiles", (string)v["id"])).FirstOrDefault(p => p.FileExists(file));
            var variants = package != null ? JArray.Parse(Read(package, file)) : null;
            return variants != null && variant >= 0 && variant < variants.Count ? Compress(variants[variant]) : null;
        }

        /// <summary>
        /// The texture's file name without its folders (backslash-separated) and extension.
        /// </summary>
        private static string TextureName(string texturePath)
        {
            return Path.GetFileNameWithoutExtension(texturePath.Split('\\').Last());
        }

        private static string Id(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        private static byte[] Compress(JToken json)
        {
            return StringCompressor.Compress(json.ToString(Newtonsoft.Json.Formatting.None));
        }

        private byte[] Entry(string provider, string vendor, string file)
        {
            var package = Package(provider, vendor);
            if (package == null)
            {
                return null;
            }
            lock (_packagesLock)
            {
                return package.FileExists(file) ? package.ReadBinaryFile(file) : null;
            }
        }

        private string Read(GARROREN.Reader package, string file)
        {
            lock (_packagesLock)
            {
                return package.ReadFile(file);
            }
        }

        private string PackageFile(string provider, string vendor)
        {
            return Path.Combine(_resources, Folders[provider], vendor + ".bytes");
        }

        private GARROREN.Reader Package(string provider, string vendor)
        {
            var file = PackageFile(provider, vendor);
            if (!File.Exists(file))
            {
                return null;
            }
            lock (_packagesLock)
            {
                GARROREN.Reader package;
                if (!_packages.TryGetValue(file, out package))
                {
                    package = new GARROREN.Reader(file);
                    _packages[file] = package;
                }
                return package;
            }
        }
    }
}
