/*
 * Buffers licence-plate events per device so that repeated reports of one vehicle are sent once,
 * then matches them against EventRules. Events with a carID are grouped, and the last-arriving
 * event of a group is kept as its best guess, carrying the group's earliest timestamp. Events with
 * only plate text are queued unless that text is already queued, and all other events are matched
 * at once. Each device queue is capped at LookAhead and releases its oldest entries, and after the
 * base search StartAsync flushes the best guesses and the remaining ungrouped events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;

namespace Telvonex.SearchAgents.Lpv
{
    /// <summary>
    /// Keeps an event with its source and cookie so it can still be matched and sent after it
    /// leaves the queue.
    /// </summary>
    internal class LpvMetadataQueueItem
    {
        public LpvMetadataQueueItem(SimpleEvent simpleEvent, Item source, object cookie)
        {
            this.SimpleEvent = simpleEvent;
            this.Source = source;
            this.Cookie = cookie;
        }
        public SimpleEvent SimpleEvent { get; }
        public Item Source { get; }
        public object Cookie { get; }
    }

    internal class LpvMetadataSearcher : MetadataSearcher
    {
        /// <summary>
        /// Pending events per device in arrival order. StartAsync creates one for each searched
        /// device, so an event from any other device throws KeyNotFoundException.
        /// </summary>
        private Dictionary<FQID, Queue<LpvMetadataQueueItem>> eventQueue = new Dictionary<FQID, Queue<LpvMetadataQueueItem>>();
        /// <summary>
        /// Per device, the chosen event for each carID group not yet sent.
        /// </summary>
        private Dictionary<FQID, Dictionary<int, LpvMetadataQueueItem>> bestGuesses = new Dictionary<FQID, Dictionary<int, LpvMetadataQueueItem>>();

        public int LookAhead { get; set; } = 20;

        public override async Task StartAsync(IEnumerable<Item> deviceItemList, SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            eventQueue.Clear();
            bestGuesses.Clear();
            foreach (var item in deviceItemList)
            {
                eventQueue[item.FQID] = new Queue<LpvMetadataQueueItem>();
                bestGuesses[item.FQID] = new Dictionary<int, LpvMetadataQueueItem>();
            }

            await base.StartAsync(deviceItemList, searchParameters, ct);
            foreach (var lastGuess in bestGuesses.Values)
            {
                foreach (var guess in lastGuess.Values)
                {
                    SendIfMatch(guess);
                }
            }
            foreach (var queue in eventQueue.Values)
            {
                while (queue.Count > 0)
                {
                    var rest = queue.Dequeue();
                    // Grouped entries are dropped here because their best guesses were just sent.
                    // A plate-only event is sent only if no later queued event has the same text,
                    // so of repeats only the last survives.
                    if (GetFfGroupId(rest.SimpleEvent) == -1 && !queue.Any(e => GetFfGroupLp(e.SimpleEvent) == GetFfGroupLp(rest.SimpleEvent)))
                    {
                        SendIfMatch(rest);
                    }
                }
            }
        }

        private bool parseError;
        /// <summary>
        /// Catching XmlException keeps it from propagating out of this call. parseError is never
        /// cleared, not even by StartAsync, so only the first failure of this instance is logged.
        /// </summary>
        protected override void HandleMetadata(string metadata, DateTime timestamp, Item source, object cookie) // override to catch metadata parsing errors    
        {
            try
            {
                base.HandleMetadata(metadata, timestamp, source, cookie);
            }
            catch (XmlException e) // parsing of metadata failed
            {
                if (!parseError) // log only the first occurence
                {
                    Log.Error("Error when parsing metadata", e);
                }
                parseError = true;
            }
        }

        protected override void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            int ffGroupId = GetFfGroupId(simpleEvent);
            string ffGroupLp = GetFfGroupLp(simpleEvent);
            var item = new LpvMetadataQueueItem(simpleEvent, source, cookie);
            if (ffGroupId > -1)
            {
                eventQueue[source.FQID].Enqueue(item);
                // Take carID 7 arriving at 10 s, 12 s, then 11 s. The 12 s event takes timestamp
                // 10 and replaces the first guess; the 11 s event finds 10 < 11, takes timestamp
                // 10 and becomes the guess. A later 9 s event would not replace it, but the check
                // below lowers the guess's timestamp to 9.
                if (!bestGuesses[source.FQID].ContainsKey(ffGroupId) || bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp < simpleEvent.Timestamp)
                {
                    if (bestGuesses[source.FQID].ContainsKey(ffGroupId))
                    {
                        simpleEvent.Timestamp = bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp;
                    }
                    bestGuesses[source.FQID][ffGroupId] = item;
                }

                if (bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp > simpleEvent.Timestamp) // use the timestamp from the first Ff event for the whole match
                {
                    bestGuesses[source.FQID][ffGroupId].SimpleEvent.Timestamp = simpleEvent.Timestamp;
                }
            }
            else if (!string.IsNullOrEmpty(ffGroupLp))
            {
                // A repeat of an already queued plate text is dropped without being sent.
                if (!IsLpInQueue(simpleEvent, source))
                {
                    eventQueue[source.FQID].Enqueue(item);
                }
            }
            else
            {
                SendIfMatch(item);
            }

            // An evicted grouped event sends its group's best guess only when it was the group's
            // last queued event. An evicted plate-only event is sent unless an event with the same
            // text is still queued.
            while (eventQueue[source.FQID].Count > LookAhead)
            {
                var first = eventQueue[source.FQID].Dequeue();
                var firstId = GetFfGroupId(first.SimpleEvent);
                if (firstId > -1)
                {
                    if (!eventQueue[source.FQID].Any(e => GetFfGroupId(e.SimpleEvent) == firstId)) // no more events with this group id, send the event 
                    {
                        SendIfMatch(bestGuesses[source.FQID][firstId]);
                        bestGuesses[source.FQID].Remove(firstId);
                    }
                }
                else if (!IsLpInQueue(first.SimpleEvent, source))
                {
                    SendIfMatch(first);
                }
            }
        }

        private void SendIfMatch(LpvMetadataQueueItem item)
        {
            // Only the first matching rule is used, and an event that matches no rule is
            // discarded.
            foreach (var rule in EventRules)
            {
                if (rule.Match(item.SimpleEvent))
                {
                    SendMatch(item.SimpleEvent, item.Source, rule, item.Cookie);
                    return;
                }
            }
        }

        private bool IsLpInQueue(SimpleEvent item, Item source)
        {
            return eventQueue[source.FQID].Any(e => GetFfGroupLp(e.SimpleEvent) == GetFfGroupLp(item));
        }

        private int GetFfGroupId(SimpleEvent ffGroupEvent)
        {
            // Returns -1, meaning not grouped, when there is no carID item or its value is not an
            // integer.
            var carIdItem = ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "carID");
            if (carIdItem != null)
            {
                try
                {
                    return int.Parse(carIdItem.Value);
                }
                catch (FormatException e)
                {
                    Tracker.Instance.TrackError("FF group carID could not be parsed.", e);
                    return -1;
                }
            }
            return -1;
        }

        private string GetFfGroupLp(SimpleEvent ffGroupEvent)
        {
            var carIdItem = ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "text");
            if (carIdItem != null)
            {
                return carIdItem.Value;
            }
            return string.Empty;
        }

    }
}
