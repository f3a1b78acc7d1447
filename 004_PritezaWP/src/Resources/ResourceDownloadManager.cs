/*
 * Runs resource downloads one at a time, shares one download among all requests for equal
 * identifiers, and keeps finished results cached per identifier type. AddDownload either reuses a
 * listed download and moves it to the front, or builds a new one from the callback. A new download
 * is listed unless its identifier skips the cache, and queued unless it is already complete. Each
 * queued download starts when the previous one finishes or fails, or when the queue becomes
 * non-empty while idle. Releasing the last token cancels or dequeues a download, and trimming to
 * the type's IdentifierLimit destroys the oldest results that no token holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Utils.Logging;

namespace Priteza.WP.Resources
{
    public class ResourceDownloadManager
    {
	    private readonly IResourceFetcher _fetcher;

        /// <summary>
        /// The one running download. It is null while idle, which is what lets BecameNonEmpty start
        /// the next one.
        /// </summary>
        private ResourceDownload _currentDownload;

	    /// <summary>
	    /// Holds one list per identifier runtime type, most recently used first. Lookups walk the
	    /// list with Equals, and the order decides what EnforceElementLimit trims.
	    /// </summary>
	    private readonly Dictionary<Type, List<KeyValuePair<ResourceIdentifier, ResourceDownload>>> _downloads = new Dictionary<Type, List<KeyValuePair<ResourceIdentifier, ResourceDownload>>>();

        private readonly DownloadQueue _downloadsQueue = new DownloadQueue();

        public ResourceDownloadManager(IResourceFetcher fetcher)
        {
            _fetcher = fetcher;
            _downloadsQueue.BecameNonEmpty += () =>
            {
                if (_currentDownload == null)
                {
                    StartDownloadingNext();
                }
            };
        }

	    private void StartDownloadingNext()
	    {
            if (_downloadsQueue.IsEmpty)
            {
                return;
            }

            var download = _downloadsQueue.Dequeue();
            // The handlers are attached and _currentDownload is set before Start. A downloader
            // that reports back inside Start therefore still clears the slot and moves on, instead
            // of having the slot overwritten afterwards.
            download.DownloadFinished += () =>
            {
                _currentDownload = null;
                StartDownloadingNext();
            };
            download.DownloadError += e =>
            {
                _currentDownload = null;
                StartDownloadingNext();
            };

            _currentDownload = download;
            download.Start();
	    }

        public IDownloadToken AddDownload<T>(ResourceIdentifier identifier, Func<IResourceFetcher, IResourceDownloader<T>> onDownloadStart)
        {
            if (!_downloads.ContainsKey(identifier.GetType()))
            {
                _downloads.Add(identifier.GetType(), new List<KeyValuePair<ResourceIdentifier, ResourceDownload>>());
            }

            var downloads = _downloads[identifier.GetType()];

            // KeyValuePair is a struct, so a miss yields a pair whose Value is null.
            var pair = downloads.FirstOrDefault(pair1 => pair1.Key.Equals(identifier));
            var download = pair.Value;

            if (download != null)
            {
                // The same key requested with another result type throws, rather than sharing a
                // download whose Result has a different type.
                if (download.ResultType != typeof (T))
                {
                    throw new ArgumentException("Download with specified key exists, but result types do not match.");
                }

                // Moving the hit to the front keeps it out of the next trim.
                PushUsedElementForward(downloads, pair);
                return download.AcquireToken();
            }

            var downloader = onDownloadStart(_fetcher);

            download = new ResourceDownload(downloader, typeof (T));
            // A failed download leaves the list, so the next request for the key starts a fresh
            // one.
            download.DownloadError += e => _downloads[identifier.GetType()].RemoveAll(t => ReferenceEquals(t.Value, download));
            if (!identifier.SkipCache)
            {
                downloads.Insert(0, new KeyValuePair<ResourceIdentifier, ResourceDownload>(identifier, download));
            }

            // A downloader that is already complete is never queued, so Start is never called for
            // it. Its tokens read IsDownloaded and Result straight away.
            if (!downloader.IsCompleted)
            {
                _downloadsQueue.Enqueue(download);
            }

            var token = download.AcquireToken();

            download.AllTokensReleased += () =>
            {
                var type = identifier.GetType();
                var currentIdentifier = identifier;

                // Only the running download needs Cancel. A queued one just leaves the queue.
                if (ReferenceEquals(_currentDownload, download))
                {
                    _currentDownload.Cancel();
                }
                _downloadsQueue.Remove(download);
                // An unfinished download is dropped from the list, so a later request builds a new
                // one rather than reusing the cancelled one.
                if (!downloader.IsCompleted)
                {
                    _downloads[type].RemoveAll(t => ReferenceEquals(t.Value, download));
                }

                // Finished cached entries outlive their tokens and are destroyed only when the limit evicts
                // them or they were never cached.
                if (currentIdentifier.SkipCache || _downloads[type].All(t => t.Key != currentIdentifier))
                {
                    download.Destroy();
                }

	            // Trims again now that this download has no tokens, so an entry that was kept past
	            // the limit can now be destroyed.
	            _downloads[type] = EnforceElementLimit(identifier.GetType(), _downloads[type]);
            };

            // Trims after the insert. The new entry sits at the front, so it is never the one
            // dropped.
            _downloads[identifier.GetType()] = EnforceElementLimit(identifier.GetType(), downloads);

            return token;
        }

        public IResourcesProvider MakeResourceProvider()
        {
            return new ResourcesProvider(this);
        }

        /// <summary>
        /// Drops all cache lists, destroying results that no token holds, and cancels only the running
        /// download. Queued downloads all hold live tokens (the last release takes one out of the
        /// queue), so they stay queued and the next one starts in place of the cancelled one.
        /// </summary>
        public void ClearCaches()
        {
            foreach (var download in _downloads)
            {
                foreach (var pair in download.Value.Where(p => !p.Value.HasReferences()).ToList())
                {
                    pair.Value.Destroy();
                }
                // Entries still held by tokens leave the list too. When their last token is
                // released, the listed check in AddDownload finds them gone and destroys them.
                download.Value.Clear();
            }

            if (_currentDownload != null)
            {
                _currentDownload.Cancel();
                _currentDownload = null;
                StartDownloadingNext();
            }
        }

        private void PushUsedElementForward(List<KeyValuePair<ResourceIdentifier, ResourceDownload>> storage, KeyValuePair<ResourceIdentifier, ResourceDownload> item)
        {
            storage.Remove(item);
            storage.Insert(0, item);
        }

        private List<KeyValuePair<ResourceIdentifier, ResourceDownload>> EnforceElementLimit(Type baseType, List<KeyValuePair<ResourceIdentifier, ResourceDownload>> storage)
        {
            // Takes the limit from the IdentifierLimit on the identifier's type. Without one, the
            // limit stays -1 and nothing is trimmed.
            var attributes = Attribute.GetCustomAttributes(baseType);
            int limit = -1;
            foreach (var attribute in attributes)
            {
                var limitAttribute = attribute as IdentifierLimit;
                if (limitAttribute != null)
                {
                    limit = limitAttribute.Maximum;
                }
            }

            if (limit != -1 && storage.Count > limit)
            {
                ViLogger.Trace("Resource identifier storage limit of " + limit + " for " + baseType + " is full, removing old unused elements");

                // Keeps the first limit entries. Beyond them, unreferenced entries are destroyed
                // and held ones are appended at the end. Example: with a limit of 30 and 32
                // entries, where entry 31 has a token and entry 32 has none, entry 32 is destroyed
                // and 31 entries remain.
                var validStorage = storage.Take(limit).ToList();

                var elementsToToss = storage.Except(validStorage);

                var toDeallocate = new List<KeyValuePair<ResourceIdentifier, ResourceDownload>>();
                foreach (var forDestruction in elementsToToss)
                {
                    if (!forDestruction.Value.HasReferences())
                    {
                        forDestruction.Value.Destroy();
                    }
                    else
                    {
                        toDeallocate.Add(forDestruction);
                    }
                }

                validStorage.AddRange(toDeallocate);

                return validStorage;
            }
            return storage;
        }
    }
}
