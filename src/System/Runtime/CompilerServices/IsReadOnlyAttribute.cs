/*
 * Internal marker attribute with no members, hidden from editor code completion by EditorBrowsable
 * Never.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class IsReadOnlyAttribute : Attribute { }
}
