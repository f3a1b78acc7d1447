// Starts the stand-in for the catalog web service (see CatalogServer):
//   dotnet run --project stubs/CatalogServer -- [--urls http://127.0.0.1:8370/backend2/] [--resources FOLDER]
// FOLDER is the bundled data it serves (default: 003_FrontEndUnityGL/Resources of the repository
// the current folder is in).
// The program finds it through CatalogServiceSelector.ServiceURL (the host: PRITEZA_CATALOG_URL).
using System;
using System.IO;
using System.Threading;

namespace Priteza.CatalogServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var url = Option(args, "--urls", "http://127.0.0.1:8370/backend2/");
            var resources = Option(args, "--resources", CatalogServer.FindResources(Environment.CurrentDirectory));
            using (var server = new CatalogServer(resources))
            {
                server.Start(url);
                Console.WriteLine("Catalog service stand-in at " + server.Url + ", serving " + resources);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.Wait();
            }
            return 0;
        }

        private static string Option(string[] args, string name, string fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }
    }
}
