/*
 * Provides a timeline ribbon that marks the spans in which one microphone was not silent.
 * StartGetSequences starts an update that is not awaited. Requested intervals that are already
 * cached and do not contain the current time are replayed from the cache. The rest are sorted,
 * merged into contiguous blocks and used to fetch AudioRising/AudioFalling event lines from the
 * alarm client and recording sequences from a SequenceDataSource. CalculateIntervals pairs the
 * events inside each recording span into non-silence intervals. PopulateTimeline then splits those
 * intervals back per requested interval, stores each result in the shared cache and raises
 * OnSequencesRetrieved. GetIfAudioRising reads only that cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.Util;
using GarlaLio.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.Util;

namespace GarlaLio.MicrophoneView.Timeline
{
    [Localizable(false)]
    internal class TimelineNonSilenceSource: TimelineSequenceSource
    {
        /// <summary>
        /// Only these two exact messages are kept. The event filter matches messages more loosely
        /// by prefix and suffix, so the exact comparison is done after each call.
        /// </summary>
        private const string AudioRisingMessage = "AudioRising";
        private const string AudioFallingMessage = "AudioFalling";
        /// <summary>
        /// This is the largest number of event lines asked for in one GetEventLines call. The
        /// paging loop in GetAudioChangeEventLinesAsync calls again while the accumulated list
        /// keeps growing.
        /// </summary>
        private const int EventBatchSize = 50000;

        private readonly Guid nonSilenceSourceGuid;
        private readonly IAlarmClient alarmClient;
        private readonly Item microphone;
        private readonly SequenceDataSource sequenceDataSource;
        /// <summary>
        /// This is a TimeSpan of 60 seconds. In CalculateIntervals, a rise-to-fall span longer than
        /// this is closed at once, and a gap longer than this since the last rising event closes
        /// the open interval.
        /// </summary>
        private readonly TimeSpan maxIntervalDurationSeconds = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Keys are the exact intervals passed to StartGetSequences. GetIfAudioRising rebuilds
        /// whole-UTC-hour keys, so its lookups hit only when the requested intervals were whole
        /// hours.
        /// </summary>
        private readonly ConcurrentDictionary<TimeInterval, TimelineSourceQueryResult> cache =
            new ConcurrentDictionary<TimeInterval, TimelineSourceQueryResult>();

        public TimelineNonSilenceSource(Item microphone)
        {
            this.microphone = microphone;

            // A new Guid is made per instance, so Id differs between sources. The manager creates
            // one source per microphone.
            nonSilenceSourceGuid = Guid.NewGuid();

            AlarmClientManager alarmClientManager = new AlarmClientManager();
            alarmClient = alarmClientManager.GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);

            // The data source is initialised here, once, before GetAudioRecordedSequencesAsync
            // queries it.
            sequenceDataSource = new SequenceDataSource(this.microphone);
            sequenceDataSource.Init();
        }

        public override Guid Id => nonSilenceSourceGuid;

        public override string Title => Resources.MicrophoneViewNonSilenceTimelineSourceTitle;

        public override TimelineSequenceSourceType SourceType => TimelineSequenceSourceType.Ribbon;

        public override Color RibbonContentColor => BrandColors.Yellow4;

        public override void StartGetSequences(IEnumerable<TimeInterval> intervals)
        {
            // Nothing is returned to the caller. Results reach the timeline only through
            // OnSequencesRetrieved, which is raised for each interval once it is cached or
            // fetched.
            UpdateNonSilenceIntervalsAsync(intervals).Track(Tracker.Instance, "Get Audio Intervals");
        }

        /// <summary>
        /// The timestamp is rounded down to its hour, so 14:37:12 looks up 14:00–15:00. Hours not
        /// yet cached give false. Otherwise the result is true when any cached area overlaps that
        /// instant, which is tested by passing the timestamp as both ends.
        /// </summary>
        public bool GetIfAudioRising(DateTime timestampUtc)
        {
            // A new DateTime is built from the components with Kind forced to Utc, so the Kind of
            // the argument is ignored.
            var queryDate = new DateTime(timestampUtc.Year, timestampUtc.Month, timestampUtc.Day, timestampUtc.Hour, 0, 0, DateTimeKind.Utc);
            var queryEndDate = queryDate.AddHours(1);
            var queryInterval = new TimeInterval(queryDate, queryEndDate);
            if (!cache.TryGetValue(queryInterval, out var result))
            {
                return false;
            }

            return result.Sequences.Any(a => a.Interval.OverlapsWith(timestampUtc, timestampUtc));
        }

        private async Task UpdateNonSilenceIntervalsAsync(IEnumerable<TimeInterval> intervals)
        {
            var queryIntervals = new List<TimeInterval>();

            foreach (TimeInterval interval in intervals)
            {
                // An interval that contains the current time is always fetched again, even if
                // cached, because more events can still arrive in it.
                if (!cache.ContainsKey(interval) || interval.OverlapsWith(DateTime.UtcNow, DateTime.UtcNow))
                {
                    queryIntervals.Add(interval);
                }
                else
                {
                    cache.TryGetValue(interval, out var cachedResult);
                    // Cached intervals are reported right away, each as its own single-item list,
                    // before any fetch begins.
                    OnSequencesRetrieved(new List<TimelineSourceQueryResult>() { cachedResult });
                }
            }

            if (queryIntervals.Count > 0)
            {
                // Ensure query intervals are sorted by date
                queryIntervals.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));

                // Need to group query intervals into coniguous blocks for AlarmClient.GetSequences()
                var intervalsToFetch = new List<TimeInterval>();
                // These starting values are placeholders. The first interval in the loop
                // overwrites both of them.
                var tempQueryStartTime = DateTime.UtcNow;
                var tempQueryEndTime = DateTime.UtcNow;
                bool firstInterval = true;
                foreach (var interval in queryIntervals)
                {
                    // Worked example: hours 10–11, 11–12 and 13–14 produce the blocks 10–12 and
                    // 13–14, so the server is queried twice instead of three times.
                    if (firstInterval == false)
                    {
                        // query interval times are always an hour long

                        // local interval is the same of following or overlaps following
                        // |---||---|
                        //     |---|
                        if (interval.EndTime.Equals(tempQueryEndTime.AddHours(1)))
                        {
                            tempQueryEndTime = interval.EndTime;
                        }
                        else
                        {
                            // There is a gap before this interval, so the running block is closed
                            // and a new block starts at this interval.
                            intervalsToFetch.Add(new TimeInterval(tempQueryStartTime, tempQueryEndTime));
                            tempQueryStartTime = interval.StartTime;
                            tempQueryEndTime = interval.EndTime;
                        }

                        // The last interval has to flush the running block, because the loop adds
                        // a block only when it meets a gap.
                        if (interval.Equals(queryIntervals.Last()))
                        {
                            intervalsToFetch.Add(new TimeInterval(tempQueryStartTime, tempQueryEndTime));
                            firstInterval = true;
                        }
                    }
                    else
                    {
                        tempQueryStartTime = interval.StartTime;
                        tempQueryEndTime = interval.EndTime;
                        firstInterval = false;
                        // This case covers a list with one interval, which is both first and last.
                        if (queryIntervals.Last() == interval)
                        {
                            intervalsToFetch.Add(new TimeInterval(tempQueryStartTime, tempQueryEndTime));

                        }
                    }
                }

                if (intervalsToFetch.Count > 0)
                {
                    // Event lines are fetched in full before the recording sequences, and each
                    // fetch runs its calls on a thread-pool task.
                    var eventLines = await GetAudioChangeEventLinesAsync(intervalsToFetch);

                    var sequenceIntervals = await GetAudioRecordedSequencesAsync(intervalsToFetch);

                    var eventIntervals = CalculateIntervals(eventLines, sequenceIntervals);
                    // The original per-hour list is passed on, not the merged blocks, so the cache
                    // keys and the reported results match the intervals that were requested.
                    PopulateTimeline(queryIntervals, eventIntervals);
                }
            }
        }

        private void PopulateTimeline(IEnumerable<TimeInterval> queryIntervals, List<TimeInterval> eventIntervals)
        {
            foreach (var queryInterval in queryIntervals)
            {
                // Each hour gets its own list, so its result holds only its own areas.
                var areas = new List<TimelineDataArea>();
                // Overlap is strict at both ends. An event interval from 10:59:30 to 11:00:00
                // belongs to 10:00–11:00 but not to 11:00–12:00.
                foreach (var eventInterval in eventIntervals.Where(e => e.StartTime < queryInterval.EndTime && e.EndTime > queryInterval.StartTime))
                {
                    // An interval spanning several hours is added once to each of them.
                    if (!areas.Any(a => a.Interval == eventInterval))
                    {
                        areas.Add(new TimelineDataArea(eventInterval));
                    }
                }

                var result = new TimelineSourceQueryResult(queryInterval) { Sequences = areas };
                // The stored result replaces any earlier one, so a refetched current hour
                // overwrites its stale entry.
                cache.AddOrUpdate(queryInterval, result, (key, val) => result);
                OnSequencesRetrieved(new List<TimelineSourceQueryResult>() { result });
            }
        }

        /// <summary>
        /// Gets recorded spans for each block by querying around its midpoint. For a block from
        /// 10:00 to 12:00, the centre is 11:00 and the window reaches one hour either side, with up
        /// to 10000 sequences per side. Each sequence is clipped to the block bounds.
        /// </summary>
        private Task<IEnumerable<TimeInterval>> GetAudioRecordedSequencesAsync(IEnumerable<TimeInterval> queryIntervals)
        {
            var sequenceIntervals = new List<TimeInterval>();
            return Task.Run(() =>
            {
                foreach (TimeInterval queryInterval in queryIntervals)
                {
                    // The midpoint is the average of the two tick counts. The sum of two DateTime
                    // tick values stays far below long.MaxValue, so it cannot overflow.
                    var startTime = new DateTime((queryInterval.EndTime.Ticks + queryInterval.StartTime.Ticks) / 2, DateTimeKind.Utc);
                    var ticks = TimeSpan.FromTicks(queryInterval.Duration.Ticks / 2);
                    // The cast assumes GetData returns a List<object> whose items are
                    // SequenceData.
                    var sequences = (List<object>)sequenceDataSource.GetData(
                        startTime,
                        ticks, 10000, ticks, 10000, DataType.SequenceTypeGuids.RecordingSequence);
                    foreach (SequenceData sequence in sequences)
                    {
                        // A recording that starts before the block is cut at the block start. The
                        // next line cuts a recording that ends after the block in the same way.
                        var start = sequence.EventSequence.StartDateTime < queryInterval.StartTime ? queryInterval.StartTime : sequence.EventSequence.StartDateTime;
                        var end = sequence.EventSequence.EndDateTime > queryInterval.EndTime ? queryInterval.EndTime : sequence.EventSequence.EndDateTime;

                        sequenceIntervals.Add(new TimeInterval(start, end));
                    }
                }

                // The cast makes the lambda's return type match Task<IEnumerable<TimeInterval>>.
                return (IEnumerable<TimeInterval>)sequenceIntervals;
            });
        }

        /// <summary>
        /// Walks the events strictly inside each recording span, in timestamp order, which
        /// GetAudioChangeEventLinesAsync provides by sorting. The state is: interestingEvent is the
        /// start of the open interval, previousEvent is the latest rising event, and endEvent is a
        /// falling event held as a tentative end. Example: R 10:00:00, F 10:00:10, R 10:00:30, F
        /// 10:00:40 (the last event). The first fall is held, the rise 30 s later keeps the
        /// interval open, and the last fall closes it, giving 10:00:00–10:00:40. A span with no
        /// events adds nothing.
        /// </summary>
        private List<TimeInterval> CalculateIntervals(IEnumerable<EventLine> eventLines, IEnumerable<TimeInterval> sequenceIntervals)
        {
            var intervals = new List<TimeInterval>();

            foreach (TimeInterval sequence in sequenceIntervals)
            {
                // The bounds are strict, so an event timestamped exactly at the span start or end
                // is not used.
                var audioLevelEvents = eventLines.Where(e => e.Timestamp < sequence.EndTime && e.Timestamp > sequence.StartTime);
                var lastEvent = audioLevelEvents.LastOrDefault();

                EventLine interestingEvent = null;
                EventLine previousEvent = null;
                EventLine endEvent = null;

                // This flag is false only while the first event of the span is being handled.
                bool firstEvent = false;

                foreach (EventLine e in audioLevelEvents)
                {
                    if (interestingEvent != null)
                    {
                        if (e.Message == AudioFallingMessage)
                        {
                            var interval = new TimeInterval(interestingEvent.Timestamp, e.Timestamp);

                            // For consistency be sure to save intervals that extend past our last event
                            if (e == lastEvent || interval.Duration > maxIntervalDurationSeconds)
                            {
                                intervals.Add(interval);
                                interestingEvent = null;
                                endEvent = null;
                            }
                            else
                            {
                                // Note the falling event in case to didnt observe more rising events before our timeout
                                endEvent = e;
                            }
                        }
                        else if (e == lastEvent || e.Timestamp - previousEvent.Timestamp > maxIntervalDurationSeconds)
                        {
                            // Fallback to previous event if an event was not observed
                            var end = endEvent ?? e;
                            var interval = new TimeInterval(interestingEvent.Timestamp, end.Timestamp);
                            intervals.Add(interval);
                            interestingEvent = null;
                            endEvent = null;
                        }
                    }

                    if (e.Message == AudioRisingMessage)
                    {
                        previousEvent = e;
                        if (interestingEvent == null)
                        {
                            interestingEvent = e;
                        }
                    }

                    else if (e.Message == AudioFallingMessage)
                    {
                        if (!firstEvent)
                        {
                            // Falling event before any rising events (edge case)
                            var interval = new TimeInterval(sequence.StartTime, e.Timestamp);
                            intervals.Add(interval);
                        }
                    }

                    firstEvent = true;
                }
            }

            return intervals;
        }

        /// <summary>
        /// Builds a filter for this microphone's object id, for messages that start with "Audio"
        /// and end with "ing", and for timestamps strictly between the two bounds.
        /// </summary>
        private EventFilter CreateAudioEventFilter(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            var eventFilter = new EventFilter();
            eventFilter.Conditions = new Condition[]
            {
                new Condition
                {
                    Operator = Operator.Equals,
                    Target = Target.EventSource,
                    Value = microphone.FQID.ObjectId
                },
                new Condition
                {
                    Operator = Operator.Starts,
                    Target = Target.Message,
                    Value = "Audio"
                },
                new Condition
                {
                    Operator = Operator.Ends,
                    Target = Target.Message,
                    Value = "ing"
                },
                new Condition
                {
                    Operator = Operator.GreatherThan,
                    Target = Target.Timestamp,
                    Value = startTimeUtc
                },
                new Condition
                {
                    Operator = Operator.SmallerThan,
                    Target = Target.Timestamp,
                    Value = endTimeUtc
                }
            };

            return eventFilter;
        }

        /// <summary>
        /// For each block, event lines are paged in. After a call that grows the accumulated list,
        /// the window end moves to the timestamp of the last line in that list. Because the
        /// filter's upper bound is strict, that line is not returned again. The loop ends once the
        /// count no longer grows past lastCount.
        /// </summary>
        private Task<IEnumerable<EventLine>> GetAudioChangeEventLinesAsync(IEnumerable<TimeInterval> queryIntervals)
        {
            return Task.Run(() =>
            {
                var eventLines = new List<EventLine>();
                try
                {
                    foreach (var queryInterval in queryIntervals)
                    {
                        bool keepQuerying = true;
                        var lastCount = 0;
                        var queryStartTime = queryInterval.StartTime;
                        var queryEndTime = queryInterval.EndTime;
                        while (keepQuerying)
                        {
                            eventLines.AddRange(alarmClient.GetEventLines(0, EventBatchSize, CreateAudioEventFilter(queryStartTime, queryEndTime)).
                                Where(a => a.Message == AudioRisingMessage || a.Message == AudioFallingMessage));

                            if (eventLines.Count > lastCount)
                            {
                                //Update end date past our last item so that we don't miss any entries on next loop
                                queryEndTime = eventLines.LastOrDefault().Timestamp;
                                lastCount = eventLines.Count;
                            }
                            else
                            {
                                keepQuerying = false;
                            }
                        }
                    }

                    // The sort is needed because CalculateIntervals depends on chronological order
                    // and treats the last item as the latest event.
                    eventLines.Sort((a, b) => a.Timestamp.CompareTo(b.Timestamp));
                }
                catch (Exception ex)
                {
                    // Timeouts and communication failures are only logged, and the lines gathered
                    // so far are returned without the sort. Any other exception is rethrown and
                    // faults the task.
                    if (ex is TimeoutException || ex is CommunicationException)
                    {
                        // Timeout or communication exceptions exceptions may occur at shift  change
                        // Just log and continue
                        Log.Error($"Error fetching event lines: {ex.Message}");
                    }
                    else
                        throw;
                }

                return (IEnumerable<EventLine>)eventLines;
            });
        }
    }
}
