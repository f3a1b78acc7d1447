/*
 * Merges each dimension shorter than Settings.MinimumDimensionSize into a longer dimension it
 * touches end to start, so a short segment is shown as part of its neighbour. Short dimensions are
 * left out of the result whether or not they joined anything, longer ones that joined are replaced
 * by the merged dimension, and all others pass through ahead of the merged ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;

namespace Priteza.WP.Views.TwoD.Dimensions.Modifiers
{
    ///<summary>
    /// Joins shortest dimensions together.
    ///</summary>
    public static class JoinParameterModifier
    {
        ///<summary>
        /// Joins shortest dimensions together.
        ///</summary>
        public static IEnumerable<DimensionParameters> JoinShortDimensions(IEnumerable<DimensionParameters> parameters)
        {
            var newParameters = new List<DimensionParameters>();
            var processedParameters = new List<DimensionParameters>();
            var originalParameters = parameters.ToList();
            var minimumParameters = originalParameters.Where(dimensionParameter => dimensionParameter.Point1.DistanceTo(dimensionParameter.Point2) < Settings.MinimumDimensionSize).ToList();

            foreach (var parameterMinimum in minimumParameters)
            {
                foreach (var parameter in originalParameters.Except(minimumParameters).Except(processedParameters))
                {
                    // The long dimension ends where the short one begins, so the merged one runs
                    // from the long one's Point1 to the short one's Point2, with the label
                    // recomputed from that span and the style taken from the short one; for
                    // example long (0,0)-(2,0) and short (2,0)-(2.1,0), with 0.1 under the
                    // minimum, give (0,0)-(2.1,0) labelled 2.1.
                    if (parameterMinimum.Point1.EpsilonEquals(parameter.Point2, Distance.FromNativeUnits(DIMENSIONS_JOIN_EPSILON)))
                    {
                        newParameters.Add(new DimensionParameters(parameterMinimum.Type, DistanceFormatter.GetCurrentUnitsDimensionString(parameter.Point1.DistanceTo(parameterMinimum.Point2), false), parameter.Point1, parameterMinimum.Point2, parameterMinimum.DimensionOffset, parameterMinimum.DimensionsColor, parameterMinimum.DimensionsTextColor));
                        processedParameters.Add(parameter);
                    }
                    // Mirror case: the short dimension ends where the long one begins, giving a
                    // dimension from the short one's Point1 to the long one's Point2.
                    if (parameterMinimum.Point2.EpsilonEquals(parameter.Point1, Distance.FromNativeUnits(DIMENSIONS_JOIN_EPSILON)))
                    {
                        newParameters.Add(new DimensionParameters(parameterMinimum.Type,DistanceFormatter.GetCurrentUnitsDimensionString(parameter.Point2.DistanceTo(parameterMinimum.Point1), false), parameterMinimum.Point1, parameter.Point2, parameterMinimum.DimensionOffset, parameterMinimum.DimensionsColor, parameterMinimum.DimensionsTextColor));
                        processedParameters.Add(parameter);
                    }
                }
            }
            return originalParameters.Except(minimumParameters).Except(processedParameters).Concat(newParameters);

        }

        /// <summary>
        /// Tolerance, in native distance units, for treating two endpoints as the same point.
        /// </summary>
        private const float DIMENSIONS_JOIN_EPSILON = 0.0001f;
    }
}
