using System;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources
{
    /// <summary>
    ///     Provides a contract for asynchronous resource downloaders.
    /// </summary>
    public interface IResourceDownloader
    {
        /// <summary>
        ///     Gets a value indicating whether this downloader has completed.
        /// </summary>
        /// <value> <c>True</c> if this downloader has completed; otherwise, <c>false</c> . </value>
        bool IsCompleted
        {
            // Reports completion only. Check Result or onError to tell success from failure.
            get;
        }

        /// <summary>
        ///     Starts this downloader, effectively initiating the download of the requested
        ///     resource. Override this method to implement new downloaders.
        /// </summary>
        /// <param name="onCompleted"> The callback method to call on completion. </param>
        /// <param name="onError"> The callback method to be called in case of an error. </param>
        void Start(Action onCompleted, Action<Exception> onError);

        /// <summary>
        ///     Destroys a native resource returned by the <see cref="Result"/> property.
        /// </summary>
        /// <param name="resource"> The resource to destroy. </param>
        void DestroyNativeResource(object resource);

        /// <summary>
        ///     Cancels the download process. This most probably means destroying the
        ///     <see cref="Result"/> property if it has already been asigned a value.
        /// </summary>
        void Cancel();

        /// <summary>
        ///     The result of the download. A native resource object that can be used
        ///     by the Rendering engine.
        /// </summary>
        object Result
        {
            // Null until the download completes. Its lifetime is ended through
            // DestroyNativeResource.
            get;
        }
    }
}
