/*
 * Extension methods that turn a KnownColor, or a SafeEnum wrapping one, into a localized display
 * string from ResourcesCommon. The SafeEnum overload casts its value and calls the plain overload,
 * so both share one mapping.
 */
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Util;
using System.Drawing;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal static class KnownColorDescription
    {
        public static string AsDisplayString(this KnownColor type)
        {
            switch (type)
            {
                case KnownColor.Unknown:
                    return ResourcesCommon.ColorUnknown;
                case KnownColor.White:
                    return ResourcesCommon.ColorWhite;
                case KnownColor.Black:
                    return ResourcesCommon.ColorBlack;
                case KnownColor.Gray:
                    return ResourcesCommon.ColorGray;
                case KnownColor.Red:
                    return ResourcesCommon.ColorRed;
                case KnownColor.Blue:
                    return ResourcesCommon.ColorBlue;
                case KnownColor.Green:
                    return ResourcesCommon.ColorGreen;
                case KnownColor.Yellow:
                    return ResourcesCommon.ColorYellow;
                default:
                    // A value with no case here falls back to its enum name, so a color added to
                    // the enum shows untranslated until a case is added.
                    return type.ToString();
            }
        }

        public static string AsDisplayString(this SafeEnum<KnownColor> type)
        {
            // Converts the wrapper to KnownColor, then reuses the switch above.
            return AsDisplayString((KnownColor)type);
        }
    }
}
