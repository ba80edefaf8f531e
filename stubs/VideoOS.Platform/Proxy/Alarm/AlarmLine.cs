// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform.Proxy.Alarm
{
    /// <summary>
    /// One alarm. Times are UTC; SourceId is the id of the device that raised it.
    /// </summary>
    public class AlarmLine
    {
        public DateTime Timestamp { get; internal set; }

        public DateTime Modified { get; internal set; }

        public Guid SourceId { get; internal set; }

        public string Name { get; internal set; }

        public string PriorityName { get; internal set; }

        public string StateName { get; internal set; }

        public string CategoryName { get; internal set; }

        public string AssignedTo { get; internal set; }

        public string Location { get; internal set; }
    }

    /// <summary>
    /// One event. Timestamp is UTC; SourceId is the id of the device that raised it.
    /// </summary>
    public class EventLine
    {
        public DateTime Timestamp { get; internal set; }

        public Guid SourceId { get; internal set; }

        public string Name { get; internal set; }

        public string Message { get; internal set; }

        public string Type { get; internal set; }
    }

    /// <summary>
    /// The alarms inserted since a session's last poll.
    /// </summary>
    public class AlarmUpdateData
    {
        public AlarmLine[] Inserted { get; internal set; }
    }

    /// <summary>
    /// The events inserted since a session's last poll.
    /// </summary>
    public class EventUpdateData
    {
        public EventLine[] Inserted { get; internal set; }
    }
}
