/*
 * Carries one rule match from the metadata search to OnMatch handlers. It holds the event time,
 * the metadata device item it came from, the event's data items, the first rule that matched and
 * the caller's cookie.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    class MatchEventArgs : EventArgs
    {
        public MatchEventArgs(DateTime timestamp, Item metadataItem, List<SimpleItem> simpleItems, EventRule matchedRule, object cookie)
        {
            this.Timestamp = timestamp;
            this.MetadataItem = metadataItem;
            this.SimpleItems = simpleItems;
            this.MatchedRule = matchedRule;
            this.Cookie = cookie;
        }

        public DateTime Timestamp { get; }
        public Item MetadataItem { get; }
        public List<SimpleItem> SimpleItems { get; }
        public EventRule MatchedRule { get; }
        public object Cookie { get; }
    }
}
