/*
 * Records which object ids merged or split into which others, from repeated from and to elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class MergeSplitInfo
    {
        [XmlElement("from")]
        public List<ObjectId> FromList { get; set; }

        [XmlElement("to")]
        public List<ObjectId> ToList { get; set; }
    }
}
