/*
 * Defines the attribute that records one default nullability flag for a whole class, struct,
 * method, interface or delegate, stored exactly as given.
 */
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates the compiler is using nullable guidance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
}
