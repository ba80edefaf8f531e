/*
 * Gives the text that should be shown for an enum value.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Telvonex.OptimizerCommon.Util
{
    internal static class EnumExtensions
    {
        /// <summary>
        /// The value's [Description], else its name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // A combined flags value turns into a string such as "A, B", which names no field;
            // field is then null, and the name string is returned.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute?.Description ?? value.ToString();
        }
    }
}
