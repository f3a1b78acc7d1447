// Starts the stand-in for the PriteZa360 cloud storage server (see StorageServer):
//   dotnet run --project stubs/StorageServer -- [--urls http://127.0.0.1:8360/] [--config users.json] [--data FOLDER]
// The data folder (default "priteza360-storage" in the temp folder) gets users/LOGIN/ and outbox/.
using System;
using System.IO;
using System.Threading;

namespace Priteza.StorageServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var url = Option(args, "--urls", "http://127.0.0.1:8360/");
            var config = Option(args, "--config", Path.Combine(AppContext.BaseDirectory, "users.json"));
            var data = Option(args, "--data", Path.Combine(Path.GetTempPath(), "priteza360-storage"));
            using (var server = new StorageServer(config, data))
            {
                server.Start(url);
                Console.WriteLine("PriteZa360 storage stand-in at " + server.Url + ", data in " + data);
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
