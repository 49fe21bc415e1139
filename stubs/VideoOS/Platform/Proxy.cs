// Stand-in for the host SDK's event server access: namespaces VideoOS.Platform.Proxy.Alarm (event
// lines and filters) and VideoOS.Platform.Proxy.AlarmClient (the client of the event server). The event
// lines are the recording server's audio level events of the site's microphones (see Data.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.Proxy.Alarm
{
    public enum Operator { Equals, NotEquals, Contains, Starts, Ends, GreatherThan, SmallerThan }
    public enum Target { EventSource, Message, Timestamp, Type, Priority, State }

    public class Condition
    {
        public Operator Operator { get; set; }
        public Target Target { get; set; }
        public object Value { get; set; }
    }

    public class EventFilter
    {
        public Condition[] Conditions { get; set; } = new Condition[0];
    }

    public class EventLine
    {
        public Guid Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string SourceName { get; set; }
        public Guid SourceId { get; set; }
        public string Type { get; set; }
    }
}

namespace VideoOS.Platform.Proxy.AlarmClient
{
    using VideoOS.Platform.Proxy.Alarm;

    public interface IAlarmClient
    {
        /// <summary>Event lines matching the filter, newest first, from index start, at most count.</summary>
        EventLine[] GetEventLines(int start, int count, EventFilter filter);
    }

    public class AlarmClientManager
    {
        /// <summary>
        /// The serverId argument is ignored, and each call returns a new client that reads the
        /// site's audio level events. The host SDK connects to the event server of the given
        /// server.
        /// </summary>
        public IAlarmClient GetAlarmClient(ServerId serverId) => new EventServerClient();

        private class EventServerClient : IAlarmClient
        {
            public EventLine[] GetEventLines(int start, int count, EventFilter filter)
            {
                var conditions = filter?.Conditions ?? new Condition[0];
                DateTime from = Recordings.Start, to = Recordings.End;
                foreach (var c in conditions.Where(c => c.Target == Target.Timestamp && c.Value is DateTime))
                {
                    var t = ((DateTime)c.Value).ToUniversalTime();
                    if (c.Operator == Operator.GreatherThan && t > from) from = t;
                    if (c.Operator == Operator.SmallerThan && t < to) to = t;
                }
                var lines = AudioEvents.Between(from, to).Select(e => new EventLine
                {
                    Id = e.EventHeader.ID, Timestamp = e.EventHeader.Timestamp, Message = e.EventHeader.Message,
                    SourceName = e.EventHeader.Source.Name, SourceId = e.EventHeader.Source.FQID.ObjectId, Type = e.EventHeader.Type
                }).Where(l => conditions.All(c => Matches(l, c)));
                return lines.OrderByDescending(l => l.Timestamp).Skip(start).Take(count).ToArray();
            }

            private static bool Matches(EventLine line, Condition c)
            {
                object value;
                switch (c.Target)
                {
                    case Target.EventSource: value = line.SourceId; break;
                    case Target.Message: value = line.Message; break;
                    case Target.Timestamp: value = line.Timestamp; break;
                    case Target.Type: value = line.Type; break;
                    // In this stub, conditions on Priority or State match every line. The event
                    // server of the host SDK filters on them.
                    default: return true;
                }
                var s = value?.ToString() ?? "";
                var v = c.Value?.ToString() ?? "";
                switch (c.Operator)
                {
                    case Operator.Equals: return Equals(value, c.Value) || s == v;
                    case Operator.NotEquals: return !(Equals(value, c.Value) || s == v);
                    case Operator.Contains: return s.Contains(v);
                    case Operator.Starts: return s.StartsWith(v, StringComparison.Ordinal);
                    case Operator.Ends: return s.EndsWith(v, StringComparison.Ordinal);
                    case Operator.GreatherThan: return value is DateTime a && c.Value is DateTime b ? a > b.ToUniversalTime() : string.CompareOrdinal(s, v) > 0;
                    case Operator.SmallerThan: return value is DateTime a2 && c.Value is DateTime b2 ? a2 < b2.ToUniversalTime() : string.CompareOrdinal(s, v) < 0;
                }
                return true;
            }
        }
    }
}
