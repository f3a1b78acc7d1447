/*
 * Downloads the catalog items for one root and child sidebrowser node pair through the
 * identifier's service and exposes them as Result. Start sends the request, and the callback
 * stores the items, sets the completion flag and only then calls onCompleted, so Result can
 * already be read when the caller is notified.
 */
using System;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources.UniversalDownloaders
{
    public class SidebrowserItemsDownloader : ResourceDownloaderBase<ICatalogItem[]>
    {
        private SidebrowserItemListIdentifier _identifier;
        private bool _isCompleted;

        public SidebrowserItemsDownloader(SidebrowserItemListIdentifier identifier)
        {
            _identifier = identifier;
        }

        public override bool IsCompleted
        {
            // Stays false until the service callback has run.
            get { return _isCompleted; }
        }


        public override void Start(Action onCompleted, Action<Exception> onError)
        {
            _identifier.Service.GetItemList(_identifier.RootNode, _identifier.ChildNode, items =>
            {
                Result = items;
                _isCompleted = true;
                onCompleted();
            });
        }

        public override void DestroyNativeResource(object resource)
        {
            
        }

        public override void Cancel()
        {
        }
        public override ICatalogItem[] Result { get; protected set; }
    }
}
