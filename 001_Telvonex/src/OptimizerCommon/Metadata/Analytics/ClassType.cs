using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// Basic object classification properties (GeneralV1). We have Animal and Human currently.
    /// </summary>
    public enum ClassType
    {
        None,
        [XmlEnum(Name = "Animal")] Animal,
        [XmlEnum(Name = "Face")] Face,
        [XmlEnum(Name = "Human")] Human,
        /// <summary>
        /// Both spellings are separate XML names, so either one deserializes.
        /// </summary>
        [XmlEnum(Name = "Vehical")] Vehical,
        [XmlEnum(Name = "Vehicle")] Vehicle,
        [XmlEnum(Name = "Other")] Other
    }
}
