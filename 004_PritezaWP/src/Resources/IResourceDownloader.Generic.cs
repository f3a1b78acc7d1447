namespace Priteza.WP.Resources
{
    /// <summary>
    /// A downloader whose result has a known type.
    /// </summary>
    public interface IResourceDownloader<out TResult> : IResourceDownloader
    {
        /// <summary>
        /// The typed result; the same object as the untyped Result.
        /// </summary>
        new TResult Result { get; }
    }
}
