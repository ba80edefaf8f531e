using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    /// <summary>
    /// The camera's application list: &lt;reply&gt;&lt;application Name=".." ApplicationID=".." Status=".."/&gt;...&lt;/reply&gt;.
    /// </summary>
    [XmlRoot("reply")]
    public class ApplicationListResponse
    {
        [XmlElement("application")]
        public List<ApplicationInfo> ApplicationsList { get; set; } = new List<ApplicationInfo>();
    }
}
