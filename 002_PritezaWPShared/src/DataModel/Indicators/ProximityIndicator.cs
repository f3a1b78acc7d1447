/*
 * Pairs two objects of any type as a non-intrusive indicator. The typed accessors return the same
 * objects as Object1 and Object2. IndicatorPriority is the only member that can be changed after
 * construction.
 */
namespace Priteza.WP.Shared.DataModel.Indicators
{
    public class ProximityIndicator:IIndicator<object>
    {
        public ProximityIndicator(object proximityObject1, object proximityObject2)
        {
            Object1 = proximityObject1;
            Object2 = proximityObject2;
        }

        public object Object1 { get; private set; }
        public object Object2 { get; private set; }

        public object TypedObject1
        {
            get { return Object1; }
        }

        public object TypedObject2
        {
            get { return Object2; }
        }

        public bool IsIntrusive
        {
            get { return false; }
        }

        public int IndicatorPriority { get; set;}
    }
}
