/*
 * Wraps one downloader as a shared download and counts its users through tokens handed out by
 * AcquireToken. When the downloader reports completion or failure, the download raises its own
 * event first. It then forwards the event to every token alive at that moment. Releasing the last
 * token raises AllTokensReleased, which ResourceDownloadManager uses to cancel, dequeue or destroy
 * the download. Start and Destroy pass straight to the downloader, so the manager decides when
 * each happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Annotations;

namespace Priteza.WP.Resources
{
    public class ResourceDownload
    {
        private readonly IResourceDownloader _downloader;

        public readonly Type ResultType;

        /// <summary>
        /// Holds the live tokens. The count is the number of holders, and HasReferences is true
        /// while it is above zero.
        /// </summary>
        private readonly List<DownloadToken> _tokens = new List<DownloadToken>();

        public ResourceDownload(IResourceDownloader downloader, Type resultType)
        {
            _downloader = downloader;
            ResultType = resultType;
        }

        public event Action AllTokensReleased;

        public event Action DownloadFinished;

        public event Action<Exception> DownloadError;

        public void Start()
        {
            _downloader.Start(OnDownloadFinished, OnDownloadError);
        }

        public void Destroy()
        {
            // Hands the current Result back to the downloader for freeing. The manager calls this
            // only once no token holds the download.
            _downloader.DestroyNativeResource(_downloader.Result);
        }

        internal IDownloadToken AcquireToken()
        {
            var token = new DownloadToken(this);
            _tokens.Add(token);
            return token;
        }

        protected virtual void OnAllTokensReleased()
        {
            var handler = AllTokensReleased;
            if (handler != null) handler();
        }

        /// <summary>
        /// Download-level handlers run before the tokens, so the manager has already started the
        /// next queued download when tokens hear of this one. The array copy lets a token handler
        /// release its token without changing the list being walked.
        /// </summary>
        protected virtual void OnDownloadFinished()
        {
            var handler = DownloadFinished;
            if (handler != null) handler();

            var tokenCopy = _tokens.ToArray();

            foreach (var token in tokenCopy)
            {
                token.OnDownloadFinished();
            }
        }

        protected virtual void OnDownloadError(Exception obj)
        {
            var handler = DownloadError;
            if (handler != null) handler(obj);

            var tokenCopy = _tokens.ToArray();

            foreach (var token in tokenCopy)
            {
                token.OnDownloadError(obj);
            }
        }

        private void NotifyTokenReleased(DownloadToken token)
        {
            // Remove fails for a token that was already released, so a second Release throws.
            if (!_tokens.Remove(token))
            {
                throw new ArgumentException("Download token not associated with download. Was it released twice?");
            }

            // Fires only on the release that takes the count to zero.
            if (_tokens.Count == 0)
            {
                OnAllTokensReleased();
            }
        }

        public void Cancel()
        {
            _downloader.Cancel();
        }

        public bool HasReferences()
        {
            return _tokens.Count > 0;
        }

        private class DownloadToken : IDownloadToken
        {
            private readonly ResourceDownload _download;

            public DownloadToken([NotNull] ResourceDownload download)
            {
                if (download == null)
                {
                    throw new ArgumentNullException("download");
                }
                _download = download;
            }

            public void Release()
            {
                _download.NotifyTokenReleased(this);
            }

            /// <summary>
            /// Both properties read the shared downloader, so all tokens of one download see the
            /// same state and the same result object.
            /// </summary>
            public bool IsDownloaded => _download._downloader.IsCompleted;

            public object Result => _download._downloader.Result;

            public event Action DownloadFinished;

            public event Action<Exception> DownloadError;

            public virtual void OnDownloadFinished()
            {
                var handler = DownloadFinished;
                if (handler != null) handler();
            }

            public virtual void OnDownloadError(Exception obj)
            {
                var handler = DownloadError;
                if (handler != null) handler(obj);
            }
        }
    }
}
