using System;

namespace Priteza.WP.Annotations
{
    /// <summary>
    /// Indicates to resharper that the annotated element can be null, so that it doesn't flag 
    /// any potential null ref exceptions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class CanBeNullAttribute : Attribute { }

    /// <summary>
    /// Indicates to resharper that the annotated element can not be null
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class NotNullAttribute : Attribute { }

    /// <summary>
    /// Indicates this method is a string formatter, causes certain checks by the code analyzer
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// The format parameter is named by a string, so renaming that parameter on an annotated
        /// method means changing this argument as well.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Indicates to resharper that the enclosing parameter name should be passed into the following
    /// method at the indicated position, causes certain checks by the code analyzer
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class InvokerParameterNameAttribute : Attribute { }

    /// <summary>
    /// Indicates to resharper that annotated method is a NotifyPropertyChanged invoker method,
    /// causes certain checks by the code analyzer
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
        /// <summary>
        /// The parameterless form leaves ParameterName null.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute() { }
        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }
        public string ParameterName { get; private set; }
    }

    /// <summary>
    /// Indicates to resharper that the annotated element references a resource that
    /// should be translated to a different language or locale
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// The parameterless form means localization is required.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) { }
        public LocalizationRequiredAttribute(bool required) { Required = required; }
        public bool Required { get; private set; }
    }

    /// <summary>
    /// Indicates to resharper that the annotated type does not support equality operators
    /// and the code analyzer should not apply basic checks
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

    /// <summary>
    /// Indicates to resharper that the parameter can legally only derive from the given base type
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] 
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// Applied to an attribute class, this names the type that elements marked with that
        /// attribute must derive from. This class applies it to itself with Attribute.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }

        [NotNull] public Type BaseType { get; private set; }
    }

    /// <summary>
    /// Indicates to resharper which entities can use the annotated element without being flagged
    /// for being unused
    /// </summary>
    [JetBrains.Annotations.MeansImplicitUse]
    public sealed class PublicAPIAttribute : Attribute
    {
        /// <summary>
        /// This class declares no AttributeUsage, so the framework defaults apply: any target, at
        /// most once per element, inherited by derived types. The parameterless constructor leaves
        /// Comment unset.
        /// </summary>
        public PublicAPIAttribute() { }
        public PublicAPIAttribute([NotNull] string comment)
        {
            Comment = comment;
        }

        [NotNull]
        public string Comment { get; private set; }
    }

    /// <summary>
    /// Indicates to resharper that the annotated delegate will perform an action immediately
    /// and not retain the parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InstantHandleAttribute : Attribute { }

    /// <summary>
    /// Indicates to resharper that the annotated method will perform action without modifying
    /// the state of the object
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute { }
 
    /// <summary>
    /// Indicates to resharper that a given string is effectively a relative reference path
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class PathReferenceAttribute : Attribute
    {
        /// <summary>
        /// Not sealed because AspMvcAreaAttribute, AspMvcPartialViewAttribute and
        /// AspMvcViewAttribute derive from it. The parameterless constructor leaves BasePath unset.
        /// </summary>
        public PathReferenceAttribute() { }
        public PathReferenceAttribute([PathReference] string basePath) { BasePath = basePath; }
        [NotNull] public string BasePath { get; private set; }
    }

    // ASP.NET MVC attributes

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format is not stored in a field. Attribute arguments are kept in assembly metadata
        /// regardless, so tools reading the attribute still see the value. AllowMultiple lets one
        /// assembly list several formats.
        /// </summary>
        public AspMvcAreaMasterLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// Same pattern as the location format attribute above; the argument lives only in metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
    {
        public AspMvcAreaPartialViewLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
    {
        public AspMvcAreaViewLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        public AspMvcMasterLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        public AspMvcPartialViewLocationFormatAttribute(string format) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        public AspMvcViewLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// ASP.NET MVC attribute. Allows passing a controller to the action instead of its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcActionAttribute : Attribute
    {
        /// <summary>
        /// The parameterless form leaves AnonymousProperty unset.
        /// </summary>
        public AspMvcActionAttribute() { }
        public AspMvcActionAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }
        [NotNull] public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// Indicates to resharper that a given parameter is an area route value
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcAreaAttribute : PathReferenceAttribute
    {
        /// <summary>
        /// BasePath is inherited from PathReferenceAttribute and is not set by either constructor
        /// here.
        /// </summary>
        public AspMvcAreaAttribute() { }
        public AspMvcAreaAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }
        [NotNull] public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// Indicates to resharper that a given parameter is a controller route value
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcControllerAttribute : Attribute
    {
        public AspMvcControllerAttribute() { }
        public AspMvcControllerAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }
        [NotNull] 
        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// Pure marker; only the presence of the attribute carries meaning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute { }

    /// <summary>
    /// Indicates to resharper that a given method parameter points to another path
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute { }

    /// <summary>
    /// Indicates to resharper that a given string parameter (or a Html parameter) is effectively a relative reference 
    /// to the view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute { }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class AspMvcActionSelectorAttribute : Attribute { }
}
