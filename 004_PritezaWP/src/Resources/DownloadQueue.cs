using System;
using System.Collections.Generic;

namespace Priteza.WP.Resources
{
    /// <summary>
    /// First-in first-out queue of pending downloads. BecameNonEmpty is raised when an Enqueue
    /// finds the queue empty, after the download has been added.
    /// </summary>
    public class DownloadQueue
    {
        private readonly LinkedList<ResourceDownload> _downloads = new LinkedList<ResourceDownload>();

        public event Action BecameNonEmpty;

        public bool IsEmpty
        {
            get { return _downloads.Count == 0; }
        }

        public void Enqueue(ResourceDownload download)
        {
            bool wasEmpty = IsEmpty;
            _downloads.AddLast(download);
            if (wasEmpty && BecameNonEmpty != null)
            {
                BecameNonEmpty();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the queue is empty.
        /// </summary>
        public ResourceDownload Dequeue()
        {
            if (IsEmpty)
            {
                throw new InvalidOperationException("The download queue is empty.");
            }
            var download = _downloads.First.Value;
            _downloads.RemoveFirst();
            return download;
        }

        public void Remove(ResourceDownload download)
        {
            _downloads.Remove(download);
        }

        public void Clear()
        {
            _downloads.Clear();
        }
    }
}
