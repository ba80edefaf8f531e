/*
 * Root of one metadata frame as XmlSerializer binds it: UTC time and source from attributes, an
 * optional transformation, and lists of objects and object trees.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    [XmlRoot("Frame", Namespace = "http://www.onvif.org/ver10/schema")]
    public class Frame
    {
        [XmlAttribute(AttributeName = "UtcTime")]
        public DateTime UtcTime { get; set; }

        [XmlAttribute(AttributeName = "Source")]
        public string Source { get; set; }

        public Transformation Transformation { get; set; }

        /// <summary>
        /// Each Object element directly under Frame adds one entry; no wrapping list element is
        /// expected.
        /// </summary>
        [XmlElement("Object")]
        public List<FrameObject> ObjectList { get; set; }

        [XmlElement("ObjectTree")]
        public List<ObjectTree> ObjectTreeList { get; set; }
    }
}
