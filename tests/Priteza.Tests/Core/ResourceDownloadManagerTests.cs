using System;
using Priteza.WP.Resources;
using Priteza.WP.Resources.Identifiers;
using Xunit;

namespace Priteza.Tests.Core
{
    public class ResourceDownloadManagerTests
    {
        /// <summary>
        /// A download that finishes only when the test says so.
        /// </summary>
        private class HeldDownloader : ResourceDownloaderBase<string>
        {
            public Action Finish;

            public override bool IsCompleted => Result != null;

            public override string Result { get; protected set; }

            public override void Start(Action onCompleted, Action<Exception> onError)
            {
                Finish = () => { Result = "done"; onCompleted(); };
            }

            public override void DestroyNativeResource(object resource)
            {
            }

            public override void Cancel()
            {
            }
        }

        [Fact]
        public void QueuedDownloadStillRunsAfterTheCachesAreCleared()
        {
            var manager = new ResourceDownloadManager(null);
            var running = new HeldDownloader();
            var queued = new HeldDownloader();
            manager.AddDownload(new GeometryIdentifier(new GenericIdentificationParameters("m", "1")), f => running);
            var token = manager.AddDownload(new GeometryIdentifier(new GenericIdentificationParameters("m", "2")), f => queued);

            manager.ClearCaches();
            running.Finish();
            queued.Finish();

            Assert.True(token.IsDownloaded);
        }
    }
}
