/*
 * Maps a plate list type to the text shown for it.
 */
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    internal static class LicensePlateListTypeDescription
    {
        /// <summary>
        /// The name shown for a list type.
        /// </summary>
        [Localizable(false)]
        public static string AsDisplayString(LicensePlateListType type)
        {
            // Each named type shows its own name, except None, which reads "Not on list". Any
            // other value, such as a number cast to the enum without a matching name, gives "-".
            switch (type)
            {
                case LicensePlateListType.Allow:
                    return "Allow";
                case LicensePlateListType.Block:
                    return "Block";
                case LicensePlateListType.Custom:
                    return "Custom";
                case LicensePlateListType.None:
                    return "Not on list";
                default:
                    return "-";
            }
        }
    }
}
