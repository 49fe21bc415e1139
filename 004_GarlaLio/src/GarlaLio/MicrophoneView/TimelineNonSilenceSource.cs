/*
 * Feeds the ribbon timeline with periods in which a microphone produced sound, built from its
 * AudioRising and AudioFalling alarm events. StartGetSequences starts an asynchronous pass that
 * reports cached results at once and collects the remaining requested intervals. Those are sorted,
 * one event search covers their whole span, and rising and falling events are paired into sound
 * intervals. Each requested interval then gets its own result, which is cached and reported
 * through OnSequencesRetrieved, so a repeated request on the same instance skips the alarm client
 * unless the interval covers the current time.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.Util;

namespace GarlaLio.MicrophoneView
{
    /// <summary>
    /// Subclass of TimelineSequenceSource
    /// Takes care of transforming audio events towards the ribbon timeline
    /// </summary>
    internal class TimelineNonSilenceSource : TimelineSequenceSource
    {
        /// <summary>
        /// These texts serve both as search filters and to tell rising from falling events when
        /// pairing.
        /// </summary>
        private const string AudioRisingMessage = "AudioRising";
        private const string AudioFallingMessage = "AudioFalling";
        /// <summary>
        /// Upper limit of lines asked for in each GetEventLines call; larger result sets are
        /// reached by repeated, narrower searches.
        /// </summary>
        private const int EventBatchSize = 10000;

        private readonly Guid nonSilenceSourceGuid;
        private readonly IAlarmClient alarmClient;
        private readonly Item microphone;
        /// <summary>
        /// Longest a sound run may grow in CalculateIntervals before it is closed and a new one
        /// started.
        /// </summary>
        private readonly TimeSpan maxIntervalDurationSeconds = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Keyed by requested interval; PopulateTimeline overwrites entries and nothing here
        /// removes them.
        /// </summary>
        private ConcurrentDictionary<TimeInterval, TimelineSourceQueryResult> cache = new ConcurrentDictionary<TimeInterval, TimelineSourceQueryResult>();

        public TimelineNonSilenceSource(Item microphone)
        {
            this.microphone = microphone;
            nonSilenceSourceGuid = Guid.NewGuid();

            AlarmClientManager alarmClientManager = new AlarmClientManager();
            alarmClient = alarmClientManager.GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
        }

        public override Guid Id => nonSilenceSourceGuid;

        public override string Title => Properties.Resources.MicrophoneViewNonSilenceTimelineSourceTitle;

        public override TimelineSequenceSourceType SourceType => TimelineSequenceSourceType.Ribbon;

        public override Color RibbonContentColor => BrandColors.Yellow4;

        public override void StartGetSequences(IEnumerable<TimeInterval> intervals)
        {
            // Not awaited; the task goes to Track under a label, and results arrive later through
            // OnSequencesRetrieved.
            UpdateNonSilenceIntervalsAsync(intervals).Track(Tracker.Instance, "Get Audio Intervals");
        }

        /// <summary>
        /// Update the UI
        /// </summary>
        private async Task UpdateNonSilenceIntervalsAsync(IEnumerable<TimeInterval> intervals)
        {
            /* Go through intervals and get data from the cache if it is cached already.
                The items left on the queryIntervals object after this are intervals that are not in the cache */
            List<TimeInterval> queryIntervals = new List<TimeInterval>();
            foreach (TimeInterval interval in intervals)
            {
                // An interval overlapping the current moment is queried again even when cached,
                // since new events may still arrive inside it.
                if (!cache.ContainsKey(interval) || interval.OverlapsWith(DateTime.Now, DateTime.Now))
                {
                    queryIntervals.Add(interval);
                }
                else
                {
                    OnSequencesRetrieved(new List<TimelineSourceQueryResult> { cache[interval] });
                }
            }

            /* Get and handle events if queryIntervals is not empty */
            if (queryIntervals.Count > 0)
            {
                // Sorting by start lets GetAudioChangeEventLinesAsync take the first interval's
                // start and the last interval's end as the bounds of a single search.
                queryIntervals.Sort((TimeInterval a, TimeInterval b) => a.StartTime.CompareTo(b.StartTime));
                IEnumerable<EventLine> allEventLines = await GetAudioChangeEventLinesAsync(queryIntervals);
                List<TimeInterval> eventIntervals = CalculateIntervals(allEventLines, queryIntervals);
                PopulateTimeline(queryIntervals, eventIntervals);
            }
        }

        private void PopulateTimeline(IEnumerable<TimeInterval> queryIntervals, List<TimeInterval> eventIntervals)
        {
            // Insert data area objects for the timeline
            foreach (TimeInterval queryInterval in queryIntervals)
            {
                // dataAreas is created anew for each query interval, so each result holds only
                // its own areas.
                List<TimelineDataArea> dataAreas = new List<TimelineDataArea>();
                // Keeps any event interval overlapping the query interval by more than a point;
                // areas are not clipped, so an interval crossing two query intervals appears whole
                // in both.
                foreach (TimeInterval eventInterval in eventIntervals.Where(e => e.StartTime < queryInterval.EndTime && e.EndTime > queryInterval.StartTime))
                {
                    dataAreas.Add(new TimelineDataArea(eventInterval));
                }

                TimelineSourceQueryResult result = new TimelineSourceQueryResult(queryInterval)
                {
                    Sequences = dataAreas
                };
                // A newer result for the same interval replaces the old one, so a re-queried live
                // interval refreshes its entry.
                cache.AddOrUpdate(queryInterval, result, (TimeInterval key, TimelineSourceQueryResult val) => result);

                OnSequencesRetrieved(new List<TimelineSourceQueryResult> { result });
            }
        }

        /// <summary>
        /// Pairs risingNoise and fallingNoise events together to create a list of intervals
        /// </summary>
        private List<TimeInterval> CalculateIntervals(IEnumerable<EventLine> eventLines, IEnumerable<TimeInterval> queryIntervals)
        {
            List<TimeInterval> intervals = new List<TimeInterval>();

            foreach (TimeInterval queryInterval in queryIntervals)
            {
                // eventLines is sorted by timestamp, so this is the latest event strictly inside
                // the query interval; reaching it closes any open run.
                EventLine lastEvent = eventLines.Where(e => e.Timestamp < queryInterval.EndTime && e.Timestamp > queryInterval.StartTime).LastOrDefault();

                // startingEvent opens the current run, lastRisingNoiseEvent is the latest rising
                // event, and lastFallingNoiseEvent is a falling event held back in case sound
                // resumes soon.
                EventLine startingEvent = null;
                EventLine lastRisingNoiseEvent = null;
                EventLine lastFallingNoiseEvent = null;

                bool isNotFirstEvent = false;

                // Sorted by start time
                foreach (EventLine e in eventLines.Where(e => e.Timestamp < queryInterval.EndTime && e.Timestamp > queryInterval.StartTime))
                {
                    /* If we have a starting event, we check if the current event is the last queried event
                        or if the time difference between the current event and the starting event exceeds max event duration.
                        If so, we create an interval with the start time as the starting event.
                    */
                    if (startingEvent != null)
                    {
                        // A falling event ends the run only if it is the last event or the run
                        // exceeds 60 seconds; otherwise it is held, so rising 0 s, falling 5 s,
                        // rising 10 s, falling 15 s (last) gives one interval 0–15 s, while rising
                        // 0 s, falling 70 s closes 0–70 s at once.
                        if (e.Message == AudioFallingMessage)
                        {
                            TimeInterval timeInterval = new TimeInterval(startingEvent.Timestamp, e.Timestamp);

                            // Create a fallbacked shorter sequence if the sequence is too long
                            if (e == lastEvent || timeInterval.Duration > maxIntervalDurationSeconds)
                            {
                                intervals.Add(timeInterval);
                                startingEvent = null;
                                lastFallingNoiseEvent = null;
                            }
                            else
                            {
                                lastFallingNoiseEvent = e;
                            }
                        }
                        else if (e == lastEvent || e.Timestamp - lastRisingNoiseEvent.Timestamp > maxIntervalDurationSeconds)
                        {
                            EventLine lastEventToUse = lastFallingNoiseEvent ?? e;
                            TimeInterval timeInterval = new TimeInterval(startingEvent.Timestamp, lastEventToUse.Timestamp);
                            intervals.Add(timeInterval);
                            startingEvent = null;
                            lastFallingNoiseEvent = null;
                        }
                    }

                    // Only the first rising event of a run becomes its start; later ones just
                    // update lastRisingNoiseEvent.
                    if (e.Message == AudioRisingMessage)
                    {
                        lastRisingNoiseEvent = e;

                        if (startingEvent == null)
                        {
                            startingEvent = e;
                        }
                    }
                    else if (e.Message == AudioFallingMessage && !isNotFirstEvent)
                    {
                        // A falling event seen first in the query interval means sound began
                        // before it, so the interval starts at the query interval's start.
                        TimeInterval timeInterval = new TimeInterval(queryInterval.StartTime, e.Timestamp);
                        intervals.Add(timeInterval);
                    }

                    isNotFirstEvent = true;
                }
            }

            return intervals;
        }

        /// <summary>
        /// Creates an event filter that only returns audio events from this device
        /// </summary>
        private EventFilter CreateAudioEventFilter(string audioEventMessage, DateTime startTime, DateTime endTime)
        {
            EventFilter eventFilter = new EventFilter
            {
                Conditions = new Condition[]
                {
                    new Condition
                    {
                        // Together the conditions select this microphone's events with the given
                        // message whose timestamps lie strictly between start and end; events
                        // exactly on a bound are left out.
                        Operator = Operator.Equals,
                        Target = Target.SourcePath,
                        Value = microphone.FQID.ObjectId
                    },
                    new Condition
                    {
                        Operator = Operator.Equals,
                        Target = Target.Message,
                        Value = audioEventMessage
                    },
                    new Condition
                    {
                        Operator = Operator.GreaterThan,
                        Target = Target.Timestamp,
                        Value = startTime
                    },
                    new Condition
                    {
                        Operator = Operator.LessThan,
                        Target = Target.Timestamp,
                        Value = endTime
                    }
                }
            };

            return eventFilter;
        }

        private Task<IEnumerable<EventLine>> GetAudioChangeEventLinesAsync(IEnumerable<TimeInterval> queryIntervals)
        {
            // Runs on the thread pool because GetEventLines is called synchronously in a loop.
            return Task.Run(() =>
            {
                List<EventLine> eventLines = new List<EventLine>();
                // HashSet.Add returns false for an Id already seen, so the Where clauses drop
                // lines that a repeated search returns again.
                HashSet<Guid> seenIds = new HashSet<Guid>();

                DateTime startTime = queryIntervals.First().StartTime;
                DateTime endTime = queryIntervals.Last().EndTime;

                bool getEvents = true;
                int fallbackCount = 0;
                while (getEvents)
                {
                    // Each round searches rising and falling events in the same window from offset
                    // 0, at most EventBatchSize of each.
                    eventLines.AddRange(alarmClient.GetEventLines(0, EventBatchSize, CreateAudioEventFilter(AudioRisingMessage, startTime, endTime)).Where(l => seenIds.Add(l.Id)));
                    eventLines.AddRange(alarmClient.GetEventLines(0, EventBatchSize, CreateAudioEventFilter(AudioFallingMessage, startTime, endTime)).Where(l => seenIds.Add(l.Id)));

                    // Get all events by moving the endtime to the last received event
                    if (eventLines.Count > fallbackCount)
                    {
                        // When a round adds unseen lines, the end bound moves to the timestamp of
                        // the last line appended, narrowing the next window; a round adding
                        // nothing ends the loop.
                        endTime = eventLines.LastOrDefault().Timestamp;
                        fallbackCount = eventLines.Count;
                    }
                    else
                    {
                        getEvents = false;
                    }
                }

                // Lines arrive grouped by message, so sorting by timestamp is needed for the
                // ordered walk in CalculateIntervals.
                eventLines.Sort((EventLine a, EventLine b) => a.Timestamp.CompareTo(b.Timestamp));

                return (IEnumerable<EventLine>)eventLines;
            });
        }
    }
}
