using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Resources;

namespace FrontEnd.UnityGL
{
    /// <summary>
    /// Keeps the texture download token of each image shape drawn in a 2D view, keyed by shape
    /// id, so one download serves every pass of a shape and is released when the shape goes.
    /// </summary>
    public class View2DImageResourceMonitor
    {
        private static readonly View2DImageResourceMonitor _instance = new View2DImageResourceMonitor();

        private readonly Dictionary<long, IDownloadToken> _tokens = new Dictionary<long, IDownloadToken>();

        public static View2DImageResourceMonitor Instance
        {
            get { return _instance; }
        }

        public bool ContainsToken(IUiAdapterShape<Image> image)
        {
            return _tokens.ContainsKey(image.Id);
        }

        /// <summary>
        /// A token already held for the shape is replaced.
        /// </summary>
        public void AddToken(IUiAdapterShape<Image> image, IDownloadToken token)
        {
            _tokens[image.Id] = token;
        }

        public IDownloadToken GetToken(IUiAdapterShape<Image> image)
        {
            return _tokens[image.Id];
        }

        /// <summary>
        /// Releases the token's data and forgets it.
        /// </summary>
        public void ReleaseToken(IUiAdapterShape<Image> image)
        {
            var token = _tokens[image.Id];
            _tokens.Remove(image.Id);
            token.Release();
        }
    }
}
