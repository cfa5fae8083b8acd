/*
 * Marker attribute the C# compiler recognizes by its name on embedded, assembly-local types.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }

}
