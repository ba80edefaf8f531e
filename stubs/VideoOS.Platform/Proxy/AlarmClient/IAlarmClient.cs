// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform.Proxy.AlarmClient
{
    public interface IAlarmClient
    {
        AlarmLine[] GetAlarmLines(int from, int count, AlarmFilter filter);

        EventLine[] GetEventLines(int from, int count, EventFilter filter);

        Guid StartAlarmLineSession(AlarmFilter filter);

        Guid StartEventLineSession(EventFilter filter);

        AlarmUpdateData GetSessionAlarmLines(int maxLines, Guid sessionId);

        EventUpdateData GetSessionEventLines(int maxLines, Guid sessionId);

        void StopAlarmLineSession(Guid sessionId);

        void StopEventLineSession(Guid sessionId);
    }
}
