using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// This attribute is not included in VS2019, so it is needed to allow the use of nullable types that Microsoft.CodeAnalysis uses.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
