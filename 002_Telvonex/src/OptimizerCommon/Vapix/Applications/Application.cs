/*
 * Defines license and run status values for applications; EnumMember gives each the string name
 * used in DataContract serialization.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    public enum LicenseStatus
    {
        [EnumMember(Value = "Valid")]
        Valid,
        [EnumMember(Value = "Invalid")]
        Invalid,
        [EnumMember(Value = "Missing")]
        Missing,
        [EnumMember(Value = "Custom")]
        Custom,
        /// <summary>
        /// None is listed last, so it is not the zero value of LicenseStatus; Valid is.
        /// </summary>
        [EnumMember(Value = "None")]
        None
    }

    public enum Status
    {
        [EnumMember(Value = "Running")]
        Running,
        [EnumMember(Value = "Stopped")]
        Stopped,
        [EnumMember(Value = "Idle")]
        Idle
    }
}
