/*
 * One tracked object in a frame: its id attribute, appearance and velocity, plus timing and
 * transformation fields that XML binding skips.
 */
using System;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class FrameObject
    {
        [XmlAttribute(AttributeName = "ObjectId")]
        public int ObjectId { get; set; }

        public Appearance Appearance { get; set; }

        public double VelocityX { get; set; }
        public double VelocityY { get; set; }

        /// <summary>
        /// XmlSerializer ignores these, so deserialization leaves them at their defaults.
        /// </summary>
        [XmlIgnore]
        public DateTime DeviceUtcTime { get; set; }
        [XmlIgnore]
        public DateTime VmsUtcTime { get; set; }

        [XmlIgnore]
        public Transformation Transformation { get; set; }
    }
}
