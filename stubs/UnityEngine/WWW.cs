// Stands in for Unity's UnityEngine.WWW: a download started on construction (http(s) through
// HttpClient, file:// from disk). A coroutine that yields it resumes in the next frame with the
// download finished (the engine waits for it there).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		private readonly Task _task;
		private byte[] _bytes = new byte[0];
		private string _error;

		public WWW(string url)
		{
			this.url = url;
			_task = Task.Run(() => Fetch(url));
		}

		public string url { get; }

		public bool isDone { get { return _task.IsCompleted; } }

		public float progress { get { return isDone ? 1f : 0f; } }

		/// <summary>
		/// Null on success; else a message such as "404 Not Found". Waits for the download.
		/// </summary>
		public string error
		{
			get
			{
				WaitForCompletion();
				return _error;
			}
		}

		public byte[] bytes
		{
			get
			{
				WaitForCompletion();
				return _bytes;
			}
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		/// <summary>
		/// A new texture of the downloaded image.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}

		internal void WaitForCompletion()
		{
			_task.Wait();
		}

		private async Task Fetch(string address)
		{
			try
			{
				var uri = new Uri(address);
				if (uri.IsFile)
				{
					_bytes = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				using (HttpResponseMessage response = await _client.GetAsync(uri))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
					{
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
		}

		public void Dispose()
		{
		}
	}
}
