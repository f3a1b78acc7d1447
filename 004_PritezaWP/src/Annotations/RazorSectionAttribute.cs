/*
 * Declares an empty marker attribute for methods and parameters, inherited by overrides.
 */
using System;

namespace Priteza.WP.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute { }
}
