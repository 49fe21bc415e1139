using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// A condition for matching when filtering metadata events.
    /// Partial matching is also an option that if enabled, will return matched for
    /// any occurrence of the condition when the condition contained in a larger value.
    /// This flag is disabled by default.
    /// </summary>
    class Condition
    {
        /// <summary>
        /// A single value is wrapped in a list, so both constructors behave alike.
        /// </summary>
        public Condition(string name, string value, bool partialMatch = false, bool ignoreCase = false) : this(name, new List<string> { value }, partialMatch, ignoreCase)
        {

        }

        public Condition(string name, List<string> valueList, bool partialMatch = false, bool ignoreCase = false)
        {
            this.Name = name;
            this.Value = valueList;
            this.PartialMatch = partialMatch;
            this.IgnoreCase = ignoreCase;
        }

        public string Name { get; }
        public List<string> Value { get; }
        public bool PartialMatch { get; }
        public bool IgnoreCase { get; }

        /// <summary>
        /// Returns true if the condition matches any item in itemHolder.Items
        /// </summary>
        /// <param name="itemHolder"></param>
        /// <returns>bool</returns>
        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
            {
                // Items is null when the list had no SimpleItem elements, and enumerating it then
                // throws.
                foreach (var item in itemHolder.Items)
                {
                    // Do a name match
                    if (item.Name == this.Name)
                    {
                        // The name comparison is always case-sensitive; IgnoreCase applies only to
                        // values.
                        var comparisonType = this.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                        foreach (var value in this.Value)
                        {
                            // An empty condition value gives index 0; with partial matching it
                            // matches any item with this name.
                            int idx = item.Value.IndexOf(value, comparisonType);

                            // Do (partial) value match based on current value of PartialMatch
                            if (idx == 0 && item.Value.Length == value.Length)
                            {
                                return true;
                            }
                            else if (this.PartialMatch && idx >= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
