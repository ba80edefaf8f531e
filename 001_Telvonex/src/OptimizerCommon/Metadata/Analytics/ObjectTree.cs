/*
 * Lists the object ids deleted in a frame, plus the splits and merges.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ObjectTree
    {
        /// <summary>
        /// The lists start empty, so a tree with no Delete, Split or Merge elements can be
        /// enumerated without a null check.
        /// </summary>
        public ObjectTree()
        {
            this.DeleteList = new List<ObjectId>();
            this.SplitList = new List<MergeSplitInfo>();
            this.MergeList = new List<MergeSplitInfo>();
        }

        [XmlElement("Delete")]
        public List<ObjectId> DeleteList { get; set; }

        [XmlElement("Split")]
        public List<MergeSplitInfo> SplitList { get; set; }

        [XmlElement("Merge")]
        public List<MergeSplitInfo> MergeList { get; set; }
    }
}
