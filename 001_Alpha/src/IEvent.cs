namespace Alpha
{
    /// <summary>
    /// Marker for messages pushed on an EventBus; receivers tell them apart by type, usually
    /// through a Matcher, TypeMatcher or ItemCarrierMatcher.
    /// </summary>
    public interface IEvent
    {
    }
}
