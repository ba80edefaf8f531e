using System;
using System.Linq;
using System.Reflection;

namespace Telvonex.OptimizerCommon.Util
{
    internal static class AssemblyExtensions
    {
        /// <summary>
        /// The assembly's types that load. Where WPF is missing (Mono) its WPF types cannot load,
        /// and the others are still given.
        /// </summary>
        public static Type[] LoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
