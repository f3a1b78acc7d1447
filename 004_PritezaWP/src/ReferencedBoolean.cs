namespace Priteza.WP
{
    /// <summary>
    /// A bool held by reference, so everyone given the same instance sees one value.
    /// </summary>
    public class ReferencedBoolean
    {
        public bool Value { get; set; }
    }
}
