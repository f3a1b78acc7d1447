// Stands in for the PriteZa360 cloud storage server that PriteZa360StorageSaveProvider talks to:
// a small HTTP server on 127.0.0.1. Users come from its config file (users.json); each login gets
// a token, and each user's designs are files in a folder of his own; each e-mail sent through it
// is written, with its attachments, into an outbox folder instead of being delivered.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Priteza.StorageServer
{
    /// <summary>
    /// The server's HTTP interface is the one the client's header gives: GET protocol; POST login,
    /// GET validate, POST logout; GET/PUT/DELETE files[/NAME], POST files/NAME/rename; POST email.
    /// Everything but protocol, login and email needs a token of a login ("Authorization: Bearer").
    /// </summary>
    public class StorageServer : IDisposable
    {
        private readonly string _protocol;
        private readonly Dictionary<string, string> _passwords;
        private readonly string _dataFolder;
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        private readonly HttpListener _listener = new HttpListener();
        private int _mailCount;

        /// <summary>
        /// The config file holds the protocol version the server speaks and the users with their
        /// passwords; the data folder gets a folder per user and the "outbox".
        /// </summary>
        public StorageServer(string configFile, string dataFolder)
        {
            var config = JObject.Parse(File.ReadAllText(configFile));
            _protocol = (string)config["protocol"];
            _passwords = config["users"].ToDictionary(u => (string)u["login"], u => (string)u["password"]);
            _dataFolder = dataFolder;
            Directory.CreateDirectory(OutboxFolder);
        }

        public string Url { get; private set; }

        public string OutboxFolder
        {
            get { return Path.Combine(_dataFolder, "outbox"); }
        }

        public string UserFolder(string login)
        {
            return Path.Combine(_dataFolder, "users", login);
        }

        /// <summary>
        /// Listens at the URL (e.g. http://127.0.0.1:8360/); without one, on a free local port.
        /// </summary>
        public void Start(string url = null)
        {
            Url = url ?? "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(Url.EndsWith("/") ? Url : Url + "/");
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
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var reply = Handle(context.Request);
                response.StatusCode = reply.Status;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (Exception e)
            {
                response.StatusCode = 400;
                Console.WriteLine("Bad request: " + e.Message);
            }
            response.Close();
        }

        private Reply Handle(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var method = request.HttpMethod;
            var body = request.HasEntityBody ? JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()) : null;
            Console.WriteLine(method + " " + request.Url.AbsolutePath);

            if (method == "GET" && path[0] == "protocol")
            {
                return Reply.Text(200, _protocol);
            }
            if (method == "POST" && path[0] == "login")
            {
                return Login((string)body["login"], (string)body["password"]);
            }
            if (method == "POST" && path[0] == "email")
            {
                return Email(body);
            }

            var login = LoginOf(request);
            if (login == null)
            {
                return Reply.Text(401, "no valid token");
            }
            if (method == "GET" && path[0] == "validate")
            {
                return Reply.Text(200, login);
            }
            if (method == "POST" && path[0] == "logout")
            {
                string ignored;
                _tokens.TryRemove(Token(request), out ignored);
                return Reply.Text(200, "");
            }
            if (path[0] != "files")
            {
                return Reply.Text(404, "unknown request");
            }

            var folder = UserFolder(login);
            Directory.CreateDirectory(folder);
            if (path.Length == 1 && method == "GET")
            {
                return Files(folder);
            }
            var name = FileName(path[1]);
            var file = Path.Combine(folder, name + ".vwp");
            if (path.Length == 3 && path[2] == "rename" && method == "POST")
            {
                var newName = FileName((string)body["name"]);
                if (!File.Exists(file) || File.Exists(Path.Combine(folder, newName + ".vwp")))
                {
                    return Reply.Text(409, "cannot rename");
                }
                File.Move(file, Path.Combine(folder, newName + ".vwp"));
                if (File.Exists(Path.ChangeExtension(file, ".png")))
                {
                    File.Move(Path.ChangeExtension(file, ".png"), Path.Combine(folder, newName + ".png"));
                }
                return Reply.Text(200, "");
            }
            switch (method)
            {
                case "GET":
                    return File.Exists(file) ? new Reply(200, File.ReadAllBytes(file)) : Reply.Text(404, "no such file");
                case "PUT":
                    File.WriteAllBytes(file, Convert.FromBase64String((string)body["data"]));
                    var preview = (string)body["preview"];
                    if (!string.IsNullOrEmpty(preview))
                    {
                        File.WriteAllBytes(Path.ChangeExtension(file, ".png"), Convert.FromBase64String(preview));
                    }
                    return Reply.Text(200, "");
                case "DELETE":
                    if (!File.Exists(file))
                    {
                        return Reply.Text(404, "no such file");
                    }
                    File.Delete(file);
                    File.Delete(Path.ChangeExtension(file, ".png"));
                    return Reply.Text(200, "");
            }
            return Reply.Text(405, "not allowed");
        }

        private Reply Login(string login, string password)
        {
            string known;
            if (login == null || !_passwords.TryGetValue(login, out known) || known != password)
            {
                return Reply.Text(401, "wrong login or password");
            }
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = login;
            return Reply.Text(200, new JObject { { "token", token } }.ToString());
        }

        private static string Token(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            return header != null && header.StartsWith("Bearer ") ? header.Substring("Bearer ".Length) : null;
        }

        private string LoginOf(HttpListenerRequest request)
        {
            var token = Token(request);
            string login;
            return token != null && _tokens.TryGetValue(token, out login) ? login : null;
        }

        private static Reply Files(string folder)
        {
            var list = new JArray();
            foreach (var file in Directory.GetFiles(folder, "*.vwp").OrderBy(f => f))
            {
                var preview = Path.ChangeExtension(file, ".png");
                list.Add(new JObject
                {
                    { "name", Path.GetFileNameWithoutExtension(file) },
                    { "preview", File.Exists(preview) ? Convert.ToBase64String(File.ReadAllBytes(preview)) : null }
                });
            }
            return Reply.Text(200, list.ToString());
        }

        /// <summary>
        /// Writes the mail into outbox/NNNN/: "mail.txt" (To and Subject), "body.html" and the
        /// attachments under their names.
        /// </summary>
        private Reply Email(JObject mail)
        {
            var to = (string)mail["to"];
            if (string.IsNullOrEmpty(to) || !to.Contains("@"))
            {
                return Reply.Text(400, "no address");
            }
            var folder = Path.Combine(OutboxFolder, System.Threading.Interlocked.Increment(ref _mailCount).ToString("D4"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "mail.txt"), "To: " + to + "\nSubject: " + (string)mail["subject"] + "\n");
            File.WriteAllText(Path.Combine(folder, "body.html"), (string)mail["body"] ?? "");
            foreach (var attachment in mail["attachments"] ?? new JArray())
            {
                File.WriteAllBytes(Path.Combine(folder, FileName((string)attachment["name"])),
                    Convert.FromBase64String((string)attachment["data"]));
            }
            return Reply.Text(200, "");
        }

        /// <summary>
        /// A name that stays inside its folder.
        /// </summary>
        private static string FileName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name == "." || name == "..")
            {
                throw new ArgumentException("bad file name: " + name);
            }
            return name;
        }

        private sealed class Reply
        {
            public Reply(int status, byte[] body)
            {
                Status = status;
                Body = body;
            }

            public int Status { get; private set; }

            public byte[] Body { get; private set; }

            public static Reply Text(int status, string text)
            {
                return new Reply(status, Encoding.UTF8.GetBytes(text));
            }
        }
    }
}
