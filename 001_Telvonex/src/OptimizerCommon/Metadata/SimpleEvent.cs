/*
 * XML-serializable ONVIF event message. Source, Key and Data each map to a list of name/value
 * items, while UtcTime and PropertyOperation are read from attributes. Topic and VmsUtcTime are
 * marked XmlIgnore, so the serializer does not fill them and the caller must set them. ToString
 * flattens the event into the shortened topic on one line, followed by every item of the three
 * lists.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata
{
    [XmlRoot(ElementName = "Message", Namespace = "http://www.onvif.org/ver10/schema")]
    public class SimpleEvent
    {
        [XmlElement("Source")]
        public SimpleItemList Source
        {
            get;
            set;
        }

        [XmlElement("Key")]
        public SimpleItemList Key
        {
            get;
            set;
        }

        [XmlElement("Data")]
        public SimpleItemList Data
        {
            get;
            set;
        }

        [XmlIgnore]
        public string Topic
        {
            get;
            set;
        }

        [XmlAttribute("UtcTime")]
        public System.DateTime DeviceUtcTime
        {
            get;
            set;
        }
        [XmlIgnore]
        public System.DateTime VmsUtcTime
        {
            get;
            set;
        }

        [XmlAttribute("PropertyOperation")]
        public string PropertyOperation
        {
            get;
            set;
        }

        public override string ToString()
        {
            // The regex removes every namespace prefix that ends in a colon, so
            // "tns1:VideoSource/tt:MotionAlarm" becomes "VideoSource/MotionAlarm". A null Topic
            // makes Regex.Replace throw.
            var eventDescription = System.Text.RegularExpressions.Regex.Replace(this.Topic, "[^/:]+:", string.Empty) + System.Environment.NewLine;

            if (this.Source != null)
            {
                foreach (var item in this.Source.Items)
                {
                    // Items are appended in the order Source, Key, Data, and each is followed by
                    // "; ". A null item adds only the separator, but a list whose Items is null
                    // throws in the foreach.
                    eventDescription += item?.ToString() + "; ";
                }
            }

            if (this.Key != null)
            {
                foreach (var item in this.Key.Items)
                {
                    eventDescription += item?.ToString() + "; ";
                }
            }

            if (this.Data != null)
            {
                foreach (var item in this.Data.Items)
                {
                    eventDescription += item?.ToString() + "; ";
                }
            }

            return eventDescription;
        }
    }
}
