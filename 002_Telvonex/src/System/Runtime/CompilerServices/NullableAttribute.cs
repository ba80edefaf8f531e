/*
 * Defines the attribute that holds per-type nullability flags for reference types, so nullable
 * annotations can be recorded where the framework lacks it.
 */
namespace System.Runtime.CompilerServices
{
    /// <summary>Indicates that the use of a reference type should be null-checked.</summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field |
        AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single flag is wrapped in a one-element array, so NullableFlags is an array in both
        /// constructors.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            NullableFlags = new byte[] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
    }
}
