/*
 * XML serialization shapes for a WS-Notification event. Event wraps one NotificationMessage, which
 * holds the topic string and keeps the message payload as a raw XElement rather than a typed
 * object.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Events
{
    [XmlRoot("Event", Namespace = "http://docs.oasis-open.org/wsn/b-2")]
    public class Event
    {
        public NotificationMessage NotificationMessage
        {
            get;
            set;
        }
    }

    [XmlRoot("NotificationMessage", Namespace = "http://docs.oasis-open.org/wsn/b-2")]
    public class NotificationMessage
    {
        public XElement Message
        {
            get;
            set;
        }

        public string Topic
        {
            get;
            set;
        }
    }
}
