namespace Priteza.WP.Shared.DataModel.Indicators
{
    /// <summary>
    /// An indicator that displays related elements
    /// </summary>
    public interface IIndicator
    {
        /// <summary>
        /// Gets the object1.
        /// </summary>
        /// <value>The object1.</value>
        object Object1 { get; }

        /// <summary>
        /// Gets the object2.
        /// </summary>
        /// <value>The object2.</value>
        object Object2 { get; }

        /// <summary>
        /// Purpose is not fixed by this contract; implementations define it.
        /// </summary>
        bool IsIntrusive { get; }

        /// <summary>
        /// Relative ordering among indicators; how it is compared is left to implementations.
        /// </summary>
        int IndicatorPriority { get; }
    }

    /// <summary>
    /// An Indicator with type safe objects
    /// </summary>
    /// <typeparam name="T1">The type of the Object1.</typeparam>
    /// <typeparam name="T2">The type of the Object2.</typeparam>
    public interface IIndicator<out T1, out T2> : IIndicator
    {
        /// <summary>
        /// Gets the typed object1.
        /// </summary>
        /// <value>The typed object1.</value>
        T1 TypedObject1 { get; }

        /// <summary>
        /// Gets the typed object2.
        /// </summary>
        /// <value>The typed object2.</value>
        T2 TypedObject2 { get; }
    }
}
