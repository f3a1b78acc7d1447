/*
 * Fetches the child sidebrowser category nodes under the identifier's root node and exposes them
 * as Result. Start passes the root node to the service. The callback stores the children and sets
 * the completion flag before it calls onCompleted, so a handler that runs on completion can read
 * both Result and IsCompleted.
 */
using System;
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources.UniversalDownloaders
{
    public class SidebrowserSeriesDownloader:ResourceDownloaderBase<ChildSidebrowserCategoryNode[]>
    {
        private readonly SidebrowserChildNodeItemListIdentifier _identifier;
        private bool _isCompleted;

        public SidebrowserSeriesDownloader(SidebrowserChildNodeItemListIdentifier identifier)
        {
            _identifier = identifier;
        }

        public override bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public override ChildSidebrowserCategoryNode[] Result { get; protected set; }

        public override void DestroyNativeResource(object resource)
        {
        }

        public override void Cancel()
        {
            
        }

        public override void Start(Action onCompleted, Action<Exception> onError)
        {
            _identifier.Service.GetChildNodesList(_identifier.RootNode,children =>
            {
                Result = children;
                // Flag is raised after Result is set, so IsCompleted true implies Result holds the
                // service's answer.
                _isCompleted = true;
                onCompleted();
            });
        }
    }
}
