/*
 * Lists the object ids an object came from and the ids it turned into, for a split or a merge.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class MergeSplitInfo
    {
        /// <summary>
        /// Each from element and each to element adds one ObjectId.
        /// </summary>
        [XmlElement("from")]
        public List<ObjectId> FromList { get; set; }

        [XmlElement("to")]
        public List<ObjectId> ToList { get; set; }
    }
}
