/*
 * Fetches the full list of root sidebrowser category nodes from the identifier's service and
 * exposes it as Result. The request needs no node argument. When the service answers, the callback
 * stores the array and marks the downloader complete before it calls onCompleted, so the caller
 * sees a finished result.
 */
using System;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources.UniversalDownloaders
{
    public class SidebrowserManufacturerDownloader:ResourceDownloaderBase<RootSidebrowserCategoryNode[]>
    {
        private readonly SidebrowserRootNodeItemListIdentifier _identifier;
        private bool _isCompleted;

        public SidebrowserManufacturerDownloader(SidebrowserRootNodeItemListIdentifier identifier)
        {
            _identifier = identifier;
        }

        public override bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public override RootSidebrowserCategoryNode[] Result { get; protected set; }

        public override void DestroyNativeResource(object resource)
        {
            
        }

        public override void Cancel()
        {
            
        }

        public override void Start(Action onCompleted, Action<Exception> onError)
        {
            _identifier.Service.GetRootNodesList(items =>
                {
                    Result = items;
                    // Set before onCompleted so a completion handler that checks IsCompleted reads
                    // true.
                    _isCompleted = true;
                    onCompleted();
                });
        }
    }
}
