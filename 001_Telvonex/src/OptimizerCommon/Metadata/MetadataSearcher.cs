/*
 * Turns metadata packets into rule matches. Each packet is parsed as XML, and every notification
 * message in it becomes a SimpleEvent tagged with its topic. The events are tested against
 * EventRules in list order, and the first matching rule raises OnMatch. Counters reset at each
 * StartAsync, and GetSearchInfo summarises them. EventRules must be set before a search, or the
 * first packet throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    class MetadataSearcher : MetadataReader
    {
        public virtual event MatchEventHandler OnMatch;
        public virtual IList<EventRule> EventRules { get; set; }
        public int MatchCount { get; private set; }
        public int PacketCount { get; private set; }
        public int EventCount { get; private set; }
        public int ErrorCount { get; private set; }
        public int AnalyticsCount { get; private set; }

        public override Task StartAsync(IEnumerable<Item> deviceItemList, SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            // Resetting here makes GetSearchInfo report only the latest search.
            MatchCount = 0;
            PacketCount = 0;
            EventCount = 0;
            ErrorCount = 0;
            AnalyticsCount = 0;
            return base.StartAsync(deviceItemList, searchParameters, ct);
        }

        public string GetSearchInfo()
        {
            return $"{MatchCount} matches (Packets: {PacketCount} Events: {EventCount} " +
                   $"Errors: {ErrorCount} Analytics: {AnalyticsCount})";
        }

        protected override void HandleMetadata(string metadata, DateTime timestamp, Item source, object cookie)
        {
            PacketCount++;
            if (EventRules == null)
            {
                // Thrown before the try below, so it escapes the reading task and is rethrown when
                // StartAsync is awaited.
                throw new Exception("No event rules set");
            }
            string xml = metadata;
            try
            {
#pragma warning disable S1481 // Unused local variables should be removed
                XNamespace wsnt = "http://docs.oasis-open.org/wsn/b-2";
                XNamespace tt = "http://www.onvif.org/ver10/schema";
                // http://docs.oasis-open.org/wsn/b-2/NotificationMessage
                // http://www.onvif.org/ver10/schema/Message
                var metadataXml = XElement.Load(new StringReader(xml));
                // Descendants searches at any depth, so one packet can yield several events, or
                // none while still counting as a packet.
                var notifications = metadataXml.Descendants(wsnt + "NotificationMessage").Select(el => el);
                foreach (var notification in notifications)
                {
                    // First throws InvalidOperationException if a notification lacks a Topic or a
                    // Message; like a failed deserialization, it counts as one parse error.
                    var messageTopic = notification.Descendants(wsnt + "Topic").First().Value;
                    var messageMessage = notification.Descendants(tt + "Message").First();
                    // A failure stops the rest of this packet: events already counted and matched
                    // stay, while later notifications and the analytics check are skipped.
                    XmlSerializer serializer = new XmlSerializer(typeof(SimpleEvent));
                    var simpleEvent = (SimpleEvent)serializer.Deserialize(messageMessage.CreateReader());
                    // Topic is not part of the deserialized message, so it is copied from the
                    // notification's wsnt:Topic element for EventRule.Match to compare.
                    simpleEvent.Topic = messageTopic;
                    EventCount++;
                    HandleSimpleEvent(simpleEvent, source, cookie);
                }
                // A packet containing VideoAnalytics is counted as an Analytics metadata packet
                if (metadataXml.Descendants(tt + "VideoAnalytics").Any())
                {
                    AnalyticsCount++;
                }
#pragma warning restore S1481 // Unused local variables should be removed
            }
            catch (Exception e) when (e is XmlException || e is InvalidOperationException)
            {
                ErrorCount++;
                // Only the first error of a search is logged, showing at most 100 characters of
                // the packet; a 40-character packet is shown whole.
                if (ErrorCount == 1)
                {
                    Log.Warn($"At least one parse error occurred: {e.Message} (data: \"{xml.Substring(0, Math.Min(100, xml.Length))}...\")");
                }
            }
        }

        protected virtual void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            foreach (var rule in EventRules)
            {
                if (rule.Match(simpleEvent))
                {
                    // We found a match, break off the loop!
                    SendMatch(simpleEvent, source, rule, cookie);
                    return;
                }
            }
        }

        protected void SendMatch(SimpleEvent simpleEvent, Item source, EventRule matchedRule, object cookie)
        {
            // Counted even with no OnMatch subscriber; only the event's Data items go into the
            // args, not Source or Key.
            MatchCount++;
            OnMatch?.Invoke(this, new MatchEventArgs(simpleEvent.Timestamp, source, simpleEvent.Data.Items, matchedRule, cookie));
        }
    }
}
