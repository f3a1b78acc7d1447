using System;

namespace Priteza.WP.Annotations
{
    /// <summary>
    /// Specify how symbol (class, field or method) is used if value of the <see cref="UsedImplicitlyAttribute.UseKindFlags"/>
    /// is set to IMPLICIT.
    /// <para>
    /// You can specify how usage context applicable. For example, the EntityFramework uses TProperty from DbSet{T} as
    /// database table. Some database columns can be used only in SELECT statement.
    /// <c>[ImplicitUse(ImplicitUseTargetFlags.WithMembers)]</c>
    /// and <c>[ImplicitUse(ImplicitUseTargetFlags.Default | ImplicitUseTargetFlags.WithMembers)]</c> are same.
    /// </para>
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default value
        /// </summary>
        Default = Itself,
        /// <summary>
        /// Mark symbol as used when it has used.
        /// </summary>
        Itself = 1,
        /// <summary>
        /// Mark symbol members as used when it has used.
        /// </summary>
        Members = 2,
        /// <summary>
        /// Mark symbol and symbol members as used when it has used.
        /// </summary>
        WithMembers = Itself | Members
    }

    /// <summary>
    /// Specify what is considered be used implicitly
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default value
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>
        /// Mark symbol usage as read usage.
        /// </summary>
        Access = 1,
        /// <summary>
        /// Mark symbol usage as set usage.
        /// </summary>
        Assign = 2,
        /// <summary>
        /// Mark symbol usage as instantiation usage.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>
        /// Mark symbol usage as instantiation usage.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }
}
