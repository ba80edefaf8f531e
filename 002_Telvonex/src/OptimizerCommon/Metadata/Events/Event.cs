using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Events
{
    /// <summary>
    /// ONVIF specific, data contract describing an Event element
    /// </summary>
    [XmlRoot("Event", Namespace = "http://docs.oasis-open.org/wsn/b-2")]
    public class Event
    {
        /// <summary>
        /// Wraps one notification message.
        /// </summary>
        public NotificationMessage NotificationMessage { get; set; }
    }
}
