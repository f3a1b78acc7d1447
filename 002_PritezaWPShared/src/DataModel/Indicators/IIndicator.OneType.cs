namespace Priteza.WP.Shared.DataModel.Indicators
{
    /// <summary>
    /// An indicator whose two objects are of the same type.
    /// </summary>
    /// <typeparam name="T">The type of both objects.</typeparam>
    public interface IIndicator<out T> : IIndicator<T, T>
    {
    }
}
