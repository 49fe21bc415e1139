using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata
{
    class EventRule
    {
        internal IEnumerable<Condition> SourceConditions { get; private set; }
        internal IEnumerable<Condition> DataConditions { get; private set; }

        private string name;
        private string eventTopic;
        
        /// <summary>
        /// An EventRule contains conditions that are expected to be matched.
        /// 
        /// A `SimpleEvent` matches the rule when its topic equals the rule's topic
        /// and every source and data condition is matched.
        /// </summary>
        /// <param name="name">Name of the event.</param>
        /// <param name="eventTopic">Its topic (any events with topic not equal to this, fails to match)</param>
        /// <param name="sourceConditions">A list of conditions to check against <c>item.Source</c></param>
        /// <param name="dataConditions">A list of conditions to check against <c>item.Data</c></param>
        public EventRule(string name, string eventTopic, IEnumerable<Condition> sourceConditions, IEnumerable<Condition> dataConditions)
        {
            this.name = name;
            this.eventTopic = eventTopic;
            this.SourceConditions = sourceConditions;
            this.DataConditions = dataConditions;
        }

        /// <summary>
        /// Returns true if `simpleEvent` match all the conditions of this rule
        /// </summary>
        /// <param name="simpleEvent"></param>
        /// <returns></returns>
        public bool Match(SimpleEvent simpleEvent)
        {
            // Events whose property operation is "Initialized" are state snapshots, not changes,
            // so they never match.
            if (simpleEvent.PropertyOperation != "Initialized" && simpleEvent.Topic == this.eventTopic)
            {
                // A null condition set is skipped, and an empty set also passes; every condition
                // must match some item.
                if (this.SourceConditions == null || this.SourceConditions.All(s => s.MatchAny(simpleEvent.Source)))
                {
                    // Data conditions are only evaluated after all source conditions pass.
                    if (this.DataConditions == null || this.DataConditions.All(d => d.MatchAny(simpleEvent.Data)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
