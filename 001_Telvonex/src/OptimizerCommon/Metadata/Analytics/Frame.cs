/*
 * Maps one ONVIF-schema analytics frame, with its time, source, coordinate transform, detected
 * objects and object-tree changes, and also carries a geographic position type. The Object and
 * ObjectTree lists take repeated child elements directly, with no wrapper element.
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

        [XmlElement("Object")]
        public List<FrameObject> ObjectList { get; set; }

        [XmlElement("ObjectTree")]
        public List<ObjectTree> ObjectTreeList { get; set; }
    }

    public class FrameObject
    {
        [XmlAttribute(AttributeName = "ObjectId")]
        public int ObjectId { get; set; }

        public Appearance Appearance { get; set; }

        public double VelocityX { get; set; }

        public double VelocityY { get; set; }

        /// <summary>
        /// DeviceUtcTime, VmsUtcTime and Transformation are skipped by XmlSerializer, so they stay
        /// at their defaults until code sets them after the XML is read.
        /// </summary>
        [XmlIgnore]
        public DateTime DeviceUtcTime { get; set; }
        [XmlIgnore]
        public DateTime VmsUtcTime { get; set; }

        [XmlIgnore]
        public Transformation Transformation { get; set; }
    }

    /// <summary>
    /// Longitude, latitude and elevation are read from the attributes lon, lat and elevation.
    /// </summary>
    public class GeoLocation
    {
        [XmlAttribute(AttributeName = "lon")]
        public double Longitude { get; set; }

        [XmlAttribute(AttributeName = "lat")]
        public double Latitude { get; set; }

        [XmlAttribute(AttributeName = "elevation")]
        public double Elevation { get; set; }
    }
}
