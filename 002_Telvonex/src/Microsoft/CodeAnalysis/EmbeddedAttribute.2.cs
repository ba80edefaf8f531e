using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marks types the compiler embeds in this assembly so they are not used from other assemblies.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
