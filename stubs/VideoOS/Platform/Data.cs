// Stand-in for the host SDK's namespace VideoOS.Platform.Data (recorded video, metadata and sequences,
// and the events the recording server raises) and the timeline sources of VideoOS.Platform.Client.
// Recordings are taken to run without a gap from RecordingStart to now, split into one sequence per
// hour; the content at a time is what the looped data files give at that time (see Media.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.StubMedia;

namespace VideoOS.Platform.Data
{
    /// <summary>The span of the recordings.</summary>
    public static class Recordings
    {
        /// <summary>Recordings start this long before the process started.</summary>
        public static readonly DateTime Start = DateTime.UtcNow.AddDays(-7);
        public static DateTime End => DateTime.UtcNow;
        public static DateTime HourOf(DateTime t) { t = t.ToUniversalTime(); return new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0, DateTimeKind.Utc); }
    }

    /// <summary>A recorded frame in unmanaged memory, with its neighbours' times.</summary>
    public class BitmapData : IDisposable
    {
        private readonly Planes _planes;
        internal BitmapData(Planes planes) { _planes = planes; }
        public DateTime DateTime { get; set; }
        public DateTime PreviousDateTime { get; set; }
        public DateTime NextDateTime { get; set; }
        public bool IsPreviousAvailable { get; internal set; }
        public bool IsNextAvailable { get; internal set; }
        public BitmapFormat Format => _planes.Format;
        public int GetPlaneWidth(int plane) => _planes.Width(plane);
        public int GetPlaneHeight(int plane) => _planes.Height(plane);
        public int GetPlaneStride(int plane) => _planes.Stride(plane);
        public IntPtr GetPlanePointer(int plane) => _planes.Pointer(plane);
        public void Dispose() => _planes.Dispose();
    }

    /// <summary>Recorded video of a camera as decoded frames, walked with a cursor.</summary>
    public class BitmapVideoSource
    {
        private readonly Item _item;
        private VideoFiles _video;
        private BitmapFormat _format;
        private bool _keepAspect = true;
        private int _w, _h;
        private long? _cursor;

        public BitmapVideoSource(Item item) { _item = item; }
        public int Width { get; set; }
        public int Height { get; set; }

        public void Init(int width, int height, BitmapFormat format)
        {
            _video = VideoFiles.For(_item);
            Width = width; Height = height; _format = format;
            SetWidthHeight();
        }

        public void SetKeepAspectRatio(bool keepAspectRatio, bool allowUpscale) { _keepAspect = keepAspectRatio; }
        public void SetWidthHeight() { _w = Width; _h = Height; }
        public void Close() { _cursor = null; }

        private long First => _video.FrameNumber(Recordings.Start) + 1;
        private long Last => _video.FrameNumber(Recordings.End);

        private BitmapData Frame(long n)
        {
            if (n < First || n > Last) return null;
            _cursor = n;
            var bmp = _video.BitmapOf(n, _w, _h, _keepAspect);
            try
            {
                return new BitmapData(Planes.From(bmp, _format))
                {
                    DateTime = _video.FrameTime(n),
                    PreviousDateTime = _video.FrameTime(Math.Max(First, n - 1)),
                    NextDateTime = _video.FrameTime(Math.Min(Last, n + 1)),
                    IsPreviousAvailable = n > First,
                    IsNextAvailable = n < Last
                };
            }
            finally { bmp.Dispose(); }
        }

        public BitmapData GetBegin() => Frame(First);
        public BitmapData GetEnd() => Frame(Last);
        public object GetAtOrBefore(DateTime time) => Frame(Math.Min(Last, Math.Max(First, _video.FrameNumber(time))));
        public object GetNext() => _cursor.HasValue ? Frame(_cursor.Value + 1) : GetBegin();
        public BitmapData GetPrevious() => _cursor.HasValue ? Frame(_cursor.Value - 1) : GetEnd();

        public BitmapData GetNextSequence()
        {
            var t = _cursor.HasValue ? _video.FrameTime(_cursor.Value) : Recordings.Start;
            return Frame(_video.FrameNumber(Recordings.HourOf(t).AddHours(1)));
        }

        public BitmapData GetPreviousSequence()
        {
            var t = _cursor.HasValue ? _video.FrameTime(_cursor.Value) : Recordings.End;
            var hour = Recordings.HourOf(t);
            // From the middle of a sequence, "previous" is its own start; from its start, the one before.
            var target = _cursor.HasValue && _video.FrameNumber(hour) == _cursor.Value ? hour.AddHours(-1) : hour;
            return Frame(Math.Max(First, _video.FrameNumber(target)));
        }

        /// <summary>Moves the cursor to a time; the direction names the side the next fetch goes to.</summary>
        public void GoTo(DateTime time, string direction)
        {
            _cursor = Math.Min(Last, Math.Max(First, _video.FrameNumber(time)));
        }
    }

    /// <summary>A recorded metadata packet.</summary>
    public class MetadataPlaybackData
    {
        public DateTime DateTime { get; set; }
        public MetadataContent Content { get; set; }
    }

    /// <summary>Recorded metadata of a metadata device, walked with a cursor.</summary>
    public class MetadataPlaybackSource
    {
        private readonly Item _item;
        private MetadataFile _file;
        private DateTime? _cursor;

        public MetadataPlaybackSource(Item item) { _item = item; }
        /// <summary>Opens the device's recorded metadata; a failed read throws <see cref="MIPException"/>.</summary>
        public void Init()
        {
            try { _file = MetadataFile.For(_item); }
            catch (Exception e) when (!(e is MIPException)) { throw new MIPException("Cannot read the metadata of " + _item?.Name + ": " + e.Message, e); }
        }
        public void Close() { }

        private MetadataPlaybackData Make(MetadataFile.Packet? p)
        {
            if (p == null || p.Value.Time < Recordings.Start || p.Value.Time > Recordings.End) return null;
            _cursor = p.Value.Time;
            // The recorded events carry the time they were recorded at (the file holds a placeholder).
            var xml = System.Text.RegularExpressions.Regex.Replace(p.Value.Xml, "UtcTime=\"[^\"]*\"", "UtcTime=\"" + p.Value.Time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture) + "\"");
            return new MetadataPlaybackData { DateTime = p.Value.Time.ToLocalTime(), Content = new MetadataContent(xml) };
        }

        public MetadataPlaybackData GetNext(DateTime time) => Make(_file.Next(time.ToUniversalTime() < Recordings.Start ? Recordings.Start : time.ToUniversalTime(), true));
        public MetadataPlaybackData GetNext() => _cursor.HasValue ? Make(_file.Next(_cursor.Value, false)) : GetNext(Recordings.Start);
        public MetadataPlaybackData GetAtOrBefore(DateTime time) => Make(_file.Previous(time.ToUniversalTime() > Recordings.End ? Recordings.End : time.ToUniversalTime(), true));
        public MetadataPlaybackData GetPrevious() => _cursor.HasValue ? Make(_file.Previous(_cursor.Value, false)) : GetAtOrBefore(Recordings.End);
    }

    public static class DataType
    {
        public static class SequenceTypeGuids
        {
            public static readonly Guid RecordingSequence = new Guid("00000003-0000-0000-0000-00000000cc01");
            public static readonly Guid MotionSequence = new Guid("00000003-0000-0000-0000-00000000cc02");
        }
    }

    public class EventSequence
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }

    public class SequenceData
    {
        public EventSequence EventSequence { get; set; }
    }

    /// <summary>The recorded sequences of a device.</summary>
    public class SequenceDataSource
    {
        private readonly Item _item;
        public SequenceDataSource(Item item) { _item = item; }
        public void Init() { }
        public void Close() { }

        /// <summary>The sequences around a time: up to maxCountBefore before it, up to maxCountAfter after it.</summary>
        public List<object> GetData(DateTime dateTime, TimeSpan timeBefore, int maxCountBefore, TimeSpan timeAfter, int maxCountAfter, Guid type)
        {
            DateTime from = dateTime.ToUniversalTime() - timeBefore, to = dateTime.ToUniversalTime() + timeAfter;
            if (from < Recordings.Start) from = Recordings.Start;
            if (to > Recordings.End) to = Recordings.End;
            var result = new List<object>();
            for (var h = Recordings.HourOf(from); h < to; h = h.AddHours(1))
            {
                var s = h < Recordings.Start ? Recordings.Start : h;
                var e = h.AddHours(1) > Recordings.End ? Recordings.End : h.AddHours(1);
                if (e > s) result.Add(new SequenceData { EventSequence = new EventSequence { StartDateTime = s, EndDateTime = e } });
            }
            return result;
        }
    }

    #region events

    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; } = Guid.NewGuid();
        public DateTime Timestamp { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public EventSource Source { get; set; }
    }

    public class BaseEvent
    {
        public EventHeader EventHeader { get; set; }
    }

    /// <summary>The recording server's audio level events ("AudioRising"/"AudioFalling") of microphones.</summary>
    public static class AudioEvents
    {
        public const string NewEventsIndication = "Server.NewEventsIndication";
        public const string Rising = "AudioRising";
        public const string Falling = "AudioFalling";

        internal static BaseEvent Make(Item mic, bool rising, DateTime time) => new BaseEvent
        {
            EventHeader = new EventHeader
            {
                Timestamp = time, Type = "System Event", Message = rising ? Rising : Falling,
                Source = new EventSource { FQID = mic.FQID, Name = mic.Name }
            }
        };

        internal static void Publish(Item mic, bool rising, DateTime time) =>
            EnvironmentManager.Instance.PostMessage(new Message(NewEventsIndication, new List<BaseEvent> { Make(mic, rising, time) }));

        /// <summary>The events of all microphones in a period, in time order.</summary>
        internal static IEnumerable<BaseEvent> Between(DateTime from, DateTime to)
        {
            var list = new List<BaseEvent>();
            if (from < Recordings.Start) from = Recordings.Start;
            if (to > Recordings.End) to = Recordings.End;
            foreach (var m in StubSite.Current.Microphones)
            {
                var item = Configuration.Instance.GetItem(m.Id, Kind.Microphone);
                if (item == null) continue;
                foreach (var c in AudioFile.For(item).Changes(from, to)) list.Add(Make(item, c.Item2, c.Item1));
            }
            return list.OrderBy(e => e.EventHeader.Timestamp);
        }
    }

    #endregion
}

namespace VideoOS.Platform
{
    /// <summary>A period of time.</summary>
    public class TimeInterval : IEquatable<TimeInterval>
    {
        public TimeInterval(DateTime startTime, DateTime endTime) { StartTime = startTime; EndTime = endTime; }
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public TimeSpan Duration => EndTime - StartTime;
        /// <summary>True when the period [start, end] shares a moment with this one (ends included).</summary>
        public bool OverlapsWith(DateTime start, DateTime end) => start <= EndTime && end >= StartTime;
        public bool Equals(TimeInterval other) => other != null && other.StartTime == StartTime && other.EndTime == EndTime;
        public override bool Equals(object obj) => Equals(obj as TimeInterval);
        public override int GetHashCode() => StartTime.GetHashCode() ^ EndTime.GetHashCode();
        public override string ToString() => StartTime.ToString("o") + " - " + EndTime.ToString("o");
    }
}

namespace VideoOS.Platform.Client
{
    public enum TimelineSequenceSourceType { Ribbon, Marker }

    /// <summary>A marked period on a timeline.</summary>
    public class TimelineDataArea
    {
        public TimelineDataArea(TimeInterval interval) { Interval = interval; }
        public TimeInterval Interval { get; }
    }

    /// <summary>The answer for one asked period: the marked areas in it.</summary>
    public class TimelineSourceQueryResult
    {
        public TimelineSourceQueryResult(TimeInterval interval) { Interval = interval; }
        public TimeInterval Interval { get; }
        public IEnumerable<TimelineDataArea> Sequences { get; set; } = new List<TimelineDataArea>();
    }

    public class TimelineSequenceSourceEventArgs : EventArgs
    {
        public TimelineSequenceSourceEventArgs(IEnumerable<TimelineSourceQueryResult> results) { Results = results; }
        public IEnumerable<TimelineSourceQueryResult> Results { get; }
    }

    /// <summary>A source of marks (a ribbon) on the client's timeline.</summary>
    public abstract class TimelineSequenceSource
    {
        /// <summary>Every source made: the ones the client's timeline (the host) asks.</summary>
        public static readonly List<TimelineSequenceSource> All = new List<TimelineSequenceSource>();

        protected TimelineSequenceSource() { lock (All) All.Add(this); }

        public abstract Guid Id { get; }
        public abstract string Title { get; }
        public abstract TimelineSequenceSourceType SourceType { get; }
        public virtual Color RibbonContentColor => Color.Gray;
        /// <summary>Asked by the timeline; the answers come through <see cref="OnSequencesRetrieved"/>.</summary>
        public abstract void StartGetSequences(IEnumerable<TimeInterval> intervals);

        public event EventHandler<TimelineSequenceSourceEventArgs> SequencesRetrieved;
        protected void OnSequencesRetrieved(IEnumerable<TimelineSourceQueryResult> results) =>
            SequencesRetrieved?.Invoke(this, new TimelineSequenceSourceEventArgs(results));
    }
}
