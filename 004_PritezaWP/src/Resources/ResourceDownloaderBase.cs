/*
 * Base for typed downloaders that also exposes Result as object through the untyped interface.
 * This lets ResourceDownload read and destroy the result without knowing TResult.
 */
using System;

namespace Priteza.WP.Resources
{
    public abstract class ResourceDownloaderBase<TResult> : IResourceDownloader<TResult>, IResourceDownloader
    {
        public abstract bool IsCompleted { get; }

        public abstract TResult Result { get; protected set; }

        public abstract void Start(Action onCompleted, Action<Exception> onError);

        public abstract void DestroyNativeResource(object resource);

        public abstract void Cancel();

        object IResourceDownloader.Result => Result;
    }
}
