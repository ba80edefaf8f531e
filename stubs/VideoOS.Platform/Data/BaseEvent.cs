// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Data
{
    /// <summary>
    /// Data of Server.NewEventIndication. The stand-in raises none.
    /// </summary>
    public class BaseEvent
    {
        public EventHeader EventHeader { get; internal set; }
    }

    public class EventHeader
    {
        public EventSource Source { get; internal set; }

        public string Message { get; internal set; }
    }

    public class EventSource
    {
        public FQID FQID { get; internal set; }
    }
}
