/*
 * Internal sealed marker attribute with no members, tagged with itself, usable on assemblies,
 * types and members but not on parameters or return values.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [global::Microsoft.CodeAnalysis.Embedded]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class EmbeddedAttribute : System.Attribute { }
}
