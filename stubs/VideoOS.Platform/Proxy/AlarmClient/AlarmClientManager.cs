// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform.Proxy.AlarmClient
{
    public class AlarmClientManager
    {
        /// <summary>
        /// A client over the site's alarms and events, whatever the server.
        /// </summary>
        public IAlarmClient GetAlarmClient(ServerId serverId)
        {
            // The server id is ignored and every call gets the one shared client, whereas the
            // SDK's manager gives a client for the server it names.
            return SiteAlarmClient.Instance;
        }
    }

    /// <summary>
    /// Serves the site's alarms and events in Timestamp order, filtered by the conditions. A
    /// session's poll returns the lines that match its filter, whose time has come (Timestamp at
    /// or before now) and that it has not returned before. Polling a session that was stopped or
    /// never started throws a FaultException with AlarmFaultType.SessionNotFound.
    /// </summary>
    internal class SiteAlarmClient : IAlarmClient
    {
        public static readonly SiteAlarmClient Instance = new SiteAlarmClient();

        private readonly Dictionary<Guid, Session> sessions = new Dictionary<Guid, Session>();

        public AlarmLine[] GetAlarmLines(int from, int count, AlarmFilter filter)
        {
            return Matching(SiteFolder.Site.Alarms, a => a.Timestamp, filter.Conditions).Skip(from).Take(count).ToArray();
        }

        public EventLine[] GetEventLines(int from, int count, EventFilter filter)
        {
            return Matching(SiteFolder.Site.Events, e => e.Timestamp, filter.Conditions).Skip(from).Take(count).ToArray();
        }

        public Guid StartAlarmLineSession(AlarmFilter filter)
        {
            return StartSession(filter.Conditions);
        }

        public Guid StartEventLineSession(EventFilter filter)
        {
            return StartSession(filter.Conditions);
        }

        public AlarmUpdateData GetSessionAlarmLines(int maxLines, Guid sessionId)
        {
            return new AlarmUpdateData { Inserted = NewLines(sessionId, maxLines, SiteFolder.Site.Alarms, a => a.Timestamp) };
        }

        public EventUpdateData GetSessionEventLines(int maxLines, Guid sessionId)
        {
            return new EventUpdateData { Inserted = NewLines(sessionId, maxLines, SiteFolder.Site.Events, e => e.Timestamp) };
        }

        public void StopAlarmLineSession(Guid sessionId)
        {
            StopSession(sessionId);
        }

        public void StopEventLineSession(Guid sessionId)
        {
            StopSession(sessionId);
        }

        private Guid StartSession(Condition[] conditions)
        {
            var id = Guid.NewGuid();
            lock (sessions)
            {
                sessions[id] = new Session { Conditions = conditions };
            }
            return id;
        }

        private void StopSession(Guid sessionId)
        {
            lock (sessions)
            {
                sessions.Remove(sessionId);
            }
        }

        private T[] NewLines<T>(Guid sessionId, int maxLines, List<T> lines, Func<T, DateTime> time)
        {
            lock (sessions)
            {
                if (!sessions.TryGetValue(sessionId, out var session))
                {
                    throw new FaultException<AlarmServiceFault>(new AlarmServiceFault { ErrorReason = AlarmFaultType.SessionNotFound });
                }
                var now = DateTime.UtcNow;
                var inserted = Matching(lines, time, session.Conditions)
                    .Where(l => time(l) <= now && !session.Returned.Contains(l))
                    .Take(maxLines)
                    .ToArray();
                session.Returned.UnionWith(inserted.Cast<object>());
                return inserted;
            }
        }

        private static IEnumerable<T> Matching<T>(IEnumerable<T> lines, Func<T, DateTime> time, Condition[] conditions)
        {
            // Each condition is read as a DateTime bound on the line's Timestamp, whatever it
            // targets, and any operator but GreaterThanOrEqual counts as at-or-before; the SDK
            // filters on each condition's own target and operator.
            foreach (var condition in conditions ?? new Condition[0])
            {
                var value = (DateTime)condition.Value;
                value = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
                lines = condition.Operator == Operator.GreaterThanOrEqual
                    ? lines.Where(l => time(l) >= value)
                    : lines.Where(l => time(l) <= value);
            }
            return lines.OrderBy(time);
        }

        private class Session
        {
            public Condition[] Conditions;
            public HashSet<object> Returned = new HashSet<object>();
        }
    }
}
