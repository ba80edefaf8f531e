using System.Xml.Linq;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Events
{
    /// <summary>
    /// ONVIF specific, data contract describing a notification message
    /// </summary>
    [XmlRoot("NotificationMessage", Namespace = "http://docs.oasis-open.org/wsn/b-2")]
    public class NotificationMessage
    {
        /// <summary>
        /// Kept as raw XML so the message body isn't tied to one schema.
        /// </summary>
        public XElement Message { get; set; }

        public string Topic { get; set; }
    }
}
