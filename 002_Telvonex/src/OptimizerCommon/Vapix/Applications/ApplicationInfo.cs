using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    /// <summary>
    /// One application of the camera's application list (an "application" element).
    /// </summary>
    public class ApplicationInfo
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ApplicationID { get; set; }

        [XmlAttribute]
        public Status Status { get; set; }
    }
}
