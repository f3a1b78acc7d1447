using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Priteza.Host;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Xunit;

namespace Priteza.Tests.Jobs
{
    /// <summary>
    /// Jobs 60 and 61: the bundled catalogs installed at start, and the online catalogs from the
    /// catalog web service (stubs/CatalogServer).
    /// </summary>
    [Collection("Program")]
    public class CatalogJobTests
    {
        private static string ThisFolder([CallerFilePath] string thisFile = "")
        {
            return Path.GetDirectoryName(thisFile);
        }

        [Fact]
        public void BundledCatalogsAreInstalledAndAnInvalidPackageReplaced()
        {
            using (var program = new ProgramRun())
            {
                var package = Path.Combine(program.DataPath, "Tile", "ceramica.garroren");
                Assert.True(File.Exists(Path.Combine(program.DataPath, "Tile", "tile_vendors.data")));
                Assert.True(File.Exists(Path.Combine(program.DataPath, "Material", "categories.data")));
                var bundled = File.ReadAllBytes(package);
                File.WriteAllText(package, "broken");

                Assert.True(Scenes.StartToEditor());
                Assert.Equal(bundled, File.ReadAllBytes(package));

                // The device's vendor list is replaced by the bundled one only when that is newer.
                var vendors = Path.Combine(program.DataPath, "Tile", "tile_vendors.data");
                var list = JObject.Parse(StringCompressor.Decompress(File.ReadAllBytes(vendors)));
                var version = list["version"].ToObject<double>();
                list["version"] = version + 1;
                var newer = StringCompressor.Compress(list.ToString());
                File.WriteAllBytes(vendors, newer);
                Assert.True(Scenes.StartToEditor());
                Assert.Equal(newer, File.ReadAllBytes(vendors));

                list["version"] = version - 1;
                File.WriteAllBytes(vendors, StringCompressor.Compress(list.ToString()));
                Assert.True(Scenes.StartToEditor());
                Assert.Equal(version, JObject.Parse(StringCompressor.Decompress(File.ReadAllBytes(vendors)))["version"].ToObject<double>());
            }
        }

        [Fact]
        public void OnlineTileCatalogComesFromTheCatalogService()
        {
            var resources = CatalogServer.CatalogServer.FindResources(ThisFolder());
            using (var server = new CatalogServer.CatalogServer(resources))
            {
                server.Start();
                Environment.SetEnvironmentVariable("PRITEZA_CATALOG_URL", server.Url);
                try
                {
                    using (var program = new ProgramRun())
                    {
                        program.Run("click RegionTabButton", "click \"Rectangular region\"", "move 500 300", "press", "move 700 450", "release");
                        var log = program.Run("click TileTabButton", "wait 10 \"Grigio (30x30)\"", "click \"Grigio (30x30)\"", "frames 30");
                        Assert.Contains(server.Url + "objectlist/tiles/", log);
                        var region = (TiledSurfaceRegion)program.Proxy.Room.Floor.Face.Regions.Single();
                        Assert.Equal("tile_grey_30x30", region.TilingSchema.Tiles[0].Metadata.GetInfo().Id);
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PRITEZA_CATALOG_URL", null);
                }
            }
        }
    }
}
