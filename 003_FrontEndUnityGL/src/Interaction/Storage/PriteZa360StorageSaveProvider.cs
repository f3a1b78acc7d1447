using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Priteza.WP.Utils.Logging;
using UnityEngine;

namespace FrontEnd.UnityGL.Interaction.Storage
{
    /// <summary>
    /// The PriteZa360 cloud storage client, on "DataReader". A user logs in for a token, and his
    /// designs are kept on the server under their names with a PNG preview; projects can be sent
    /// by e-mail through the server too.
    /// The server's HTTP interface, relative to ServiceURL (JSON bodies, the token as
    /// "Authorization: Bearer"):
    ///   GET protocol -> the protocol version as text;
    ///   POST login {login, password} -> {token} (401 when refused); GET validate -> 200 while the
    ///   token is valid; POST logout;
    ///   GET files -> [{name, preview}]; GET files/NAME -> the design's bytes;
    ///   PUT files/NAME {data, preview}; DELETE files/NAME; POST files/NAME/rename {name};
    ///   POST email {to, subject, body, attachments: [{name, data}]}.
    /// Binary data and previews travel as base64. Callbacks run on the frame loop.
    /// </summary>
    public class PriteZa360StorageSaveProvider : MonoBehaviour, IFileSaveProvider
    {
        public const string ProtocolVersion = "1";
        private const string TokenKey = "PriteZa360Token";

        public static PriteZa360StorageSaveProvider Instance { get; private set; }

        public string ServiceURL = "http://127.0.0.1:8360/";
        /// <summary>
        /// Shown when a request to the server fails.
        /// </summary>
        public GameObject SaveErrorPanel;

        private readonly HttpClient _client = new HttpClient();
        private CancellationTokenSource _cancellation = new CancellationTokenSource();
        private HashSet<string> _knownFiles = new HashSet<string>();

        public void Awake()
        {
            Instance = this;
        }

        public void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        private string Token
        {
            get { return PlayerPrefs.GetString(TokenKey, string.Empty); }
            set
            {
                PlayerPrefs.SetString(TokenKey, value);
                PlayerPrefs.Save();
            }
        }

        public void ValidateProtocol(Action<bool> onDone)
        {
            Send(HttpMethod.Get, "protocol", null, false,
                body => onDone(Encoding.UTF8.GetString(body).Trim() == ProtocolVersion),
                () => onDone(false));
        }

        public void ValidateToken(Action<bool> onDone)
        {
            if (string.IsNullOrEmpty(Token))
            {
                onDone(false);
                return;
            }
            Send(HttpMethod.Get, "validate", null, false, body => onDone(true), () => onDone(false));
        }

        /// <summary>
        /// A refused login leaves no token behind.
        /// </summary>
        public void Login(string login, string password, Action<bool> onDone)
        {
            var request = new JObject { { "login", login }, { "password", password } };
            Send(HttpMethod.Post, "login", request, false,
                body =>
                {
                    Token = (string)JObject.Parse(Encoding.UTF8.GetString(body))["token"];
                    onDone(true);
                },
                () =>
                {
                    Token = string.Empty;
                    onDone(false);
                });
        }

        public void Logout()
        {
            Send(HttpMethod.Post, "logout", null, false, body => { }, () => { });
            Token = string.Empty;
            _knownFiles.Clear();
        }

        /// <summary>
        /// The list also answers FileExists until the next listing.
        /// </summary>
        public void GetAvailableFiles(Action<IEnumerable<FileData>> onDone)
        {
            Send(HttpMethod.Get, "files", null, true, body =>
            {
                var result = new List<FileData>();
                foreach (var item in JArray.Parse(Encoding.UTF8.GetString(body)))
                {
                    Texture2D preview = null;
                    var previewData = (string)item["preview"];
                    if (!string.IsNullOrEmpty(previewData))
                    {
                        preview = new Texture2D(128, 128);
                        preview.LoadImage(Convert.FromBase64String(previewData));
                    }
                    result.Add(new FileData(preview, (string)item["name"]));
                }
                _knownFiles = new HashSet<string>(result.Select(t => t.Name));
                onDone(result);
            }, () => { });
        }

        public void SaveFile(string name, byte[] data, Texture2D preview, Action onDone)
        {
            var request = new JObject
            {
                { "data", Convert.ToBase64String(data) },
                { "preview", preview != null ? Convert.ToBase64String(preview.EncodeToPNG()) : null }
            };
            Send(HttpMethod.Put, "files/" + Uri.EscapeDataString(name), request, true, body =>
            {
                _knownFiles.Add(name);
                onDone();
            }, () => { });
        }

        public void OpenFile(string name, Action<byte[]> onDone)
        {
            Send(HttpMethod.Get, "files/" + Uri.EscapeDataString(name), null, true, onDone, () => { });
        }

        public void DeleteFile(string name, Action onDone)
        {
            Send(HttpMethod.Delete, "files/" + Uri.EscapeDataString(name), null, true, body =>
            {
                _knownFiles.Remove(name);
                onDone();
            }, () => { });
        }

        public bool FileExists(string name)
        {
            return _knownFiles.Contains(name);
        }

        public void RenameFile(string oldName, string newName, Action onDone)
        {
            var request = new JObject { { "name", newName } };
            Send(HttpMethod.Post, "files/" + Uri.EscapeDataString(oldName) + "/rename", request, true, body =>
            {
                _knownFiles.Remove(oldName);
                _knownFiles.Add(newName);
                onDone();
            }, () => { });
        }

        /// <summary>
        /// Pending requests are dropped; their callbacks never run.
        /// </summary>
        public void StopAllAsyncOperations()
        {
            _cancellation.Cancel();
            _cancellation = new CancellationTokenSource();
            StopAllCoroutines();
        }

        /// <summary>
        /// Sends the design (and the plan PDF when there is one) to an address; the subject comes
        /// base64 encoded, as the pages give it.
        /// </summary>
        public void SendEmail(string to, string subject, string body, byte[] projectData, MemoryStream pdf,
            Action onDone, Action onError)
        {
            var attachments = new JArray
            {
                new JObject { { "name", "project.vwp" }, { "data", Convert.ToBase64String(projectData) } }
            };
            if (pdf != null)
            {
                attachments.Add(new JObject { { "name", "plan.pdf" }, { "data", Convert.ToBase64String(pdf.ToArray()) } });
            }
            var request = new JObject
            {
                { "to", to },
                { "subject", Encoding.UTF8.GetString(Convert.FromBase64String(subject)) },
                { "body", body },
                { "attachments", attachments }
            };
            Send(HttpMethod.Post, "email", request, true, response => onDone(), onError);
        }

        /// <summary>
        /// Runs the request off the frame loop and calls back from a coroutine when it ends. A
        /// failed request shows the error panel when it was meant to succeed (showError).
        /// </summary>
        private void Send(HttpMethod method, string path, JObject content, bool showError, Action<byte[]> onDone, Action onFailed)
        {
            var request = new HttpRequestMessage(method, ServiceURL.TrimEnd('/') + "/" + path);
            if (!string.IsNullOrEmpty(Token))
                request.Headers.Add("Authorization", "Bearer " + Token);
            if (content != null)
                request.Content = new StringContent(content.ToString(), Encoding.UTF8, "application/json");

            var task = SendAsync(request, _cancellation.Token);
            StartCoroutine(WaitFor(task, showError, onDone, onFailed));
        }

        private async Task<byte[]> SendAsync(HttpRequestMessage request, CancellationToken cancellation)
        {
            using (var response = await _client.SendAsync(request, cancellation))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        private IEnumerator WaitFor(Task<byte[]> task, bool showError, Action<byte[]> onDone, Action onFailed)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.Status == TaskStatus.RanToCompletion)
            {
                onDone(task.Result);
                yield break;
            }

            ViLogger.Error("PriteZa360 request failed: " + (task.Exception != null ? task.Exception.GetBaseException().Message : "cancelled"));
            if (showError && SaveErrorPanel != null)
                SaveErrorPanel.SetActive(true);
            onFailed();
        }
    }
}
