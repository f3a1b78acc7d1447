/*
 * Filters dimension parameters by length, keeping only those whose endpoints are at least
 * Settings.MinimumDimensionSize apart, in their original order.
 */
using System.Collections.Generic;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;

namespace Priteza.WP.Views.TwoD.Dimensions.Modifiers
{
    public static class LengthParameterModifier
    {
        public static bool ProcessDimensionParameter(DimensionParameters parameters, out DimensionParameters outParameters)
        {
            // Only strictly shorter spans are rejected, so a dimension exactly at the minimum is
            // kept.
            if (parameters.Point1.DistanceTo(parameters.Point2) < Settings.MinimumDimensionSize)
            {
                outParameters = null;
                return false;
            }
            outParameters = parameters;
            return true;
        }

        /// <summary>
        /// Builds a new list, so the input sequence is only read, once.
        /// </summary>
        public static IEnumerable<DimensionParameters> ProcessDimensionParameters(IEnumerable<DimensionParameters> parameters)
        {
            var newList = new List<DimensionParameters>();
            foreach (var parameter in parameters)
            {
                DimensionParameters p;
                if (ProcessDimensionParameter(parameter, out p))
                {
                    newList.Add(p);
                }
            }
            return newList;
        }
    }
}
