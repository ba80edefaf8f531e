/*
 * Lists the object classes analytics results can carry, with the name XmlSerializer reads and
 * writes for each.
 */
namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public enum ClassType
    {
        /// <summary>
        /// None has no XmlEnum attribute, so XmlSerializer uses the member name itself.
        /// </summary>
        None,
        [System.Xml.Serialization.XmlEnum(Name = "Animal")]
        Animal,
        [System.Xml.Serialization.XmlEnum(Name = "Face")]
        Face,
        [System.Xml.Serialization.XmlEnum(Name = "Human")]
        Human,
        [System.Xml.Serialization.XmlEnum(Name = "Vehical")]
        Vehical,
        [System.Xml.Serialization.XmlEnum(Name = "Vehicle")]
        Vehicle,
        [System.Xml.Serialization.XmlEnum(Name = "Other")]
        Other
    }
}
