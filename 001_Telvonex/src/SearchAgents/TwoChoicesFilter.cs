using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    public class TwoChoicesFilter : CustomSearchFilter
    {
        /// <summary>
        /// Always holds exactly the two options passed to the constructor, in that order.
        /// </summary>
        private List<FilterOption> options = new List<FilterOption>();

        /// <summary>
        /// A search filter offering exactly two options as a list selection. GetValue gives a value
        /// only when exactly one option is chosen, so selecting neither or both means no filtering.
        /// </summary>
        public TwoChoicesFilter(FilterOption optionA, FilterOption optionB)
        {
            options.Add(optionA);
            options.Add(optionB);
        }

        /// <summary>
        /// With one Guid, returns that option's value, or null if the Guid matches neither option.
        /// With zero or two Guids, returns an empty wrapper whose IsSet is false.
        /// </summary>
        public FilterValueWrapper GetValue(IReadOnlyCollection<Guid> selectedGuids)
        {
            if (selectedGuids.Count == 1)
            {
                return options.FirstOrDefault(o => o.Id == selectedGuids.First())?.Value;
            }
            else
            {
                return new FilterValueWrapper();
            }
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            ResetValue(value);
            return value;
        }

        /// <summary>
        /// Only checks the value type; unlike the other selection filters, it sets no selection, so
        /// a new value keeps the empty state of a fresh SelectionFilterValue.
        /// </summary>
        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is SelectionFilterValue selectionFilterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name, nameof(value));
            }
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            ListSelectionFilterConfiguration config = new ListSelectionFilterConfiguration();

            foreach (var option in options)
            {
                config.Items.Add(option.Id, option.Description);
            }

            return config;
        }
    }
}
