/*
 * A multi-select search filter over a fixed list of options. The platform shows it as a list
 * selection with each option's Description. Its value stores the selected option Guids, and
 * GetValues turns those back into the options' FilterValueWrappers. A new or reset value selects
 * the DefaultSelection, which starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    public class SelectionFilter : CustomSearchFilter
    {
        private List<FilterOption> options;
        
        /// <summary>
        /// Multiple values are always allowed; the options list is kept by reference, not copied.
        /// </summary>
        public SelectionFilter(List<FilterOption> options) : base()
        {
            AllowMultipleValues = true;
            this.options = options;
        }

        public List<FilterOption> DefaultSelection { get; set; } = new List<FilterOption>();

        /// <summary>
        /// Result order follows the options list, not the order of the selected Guids. Guids that
        /// match no option are ignored, and an empty selection gives an empty list.
        /// </summary>
        public List<FilterValueWrapper> GetValues(IReadOnlyCollection<Guid> selectedGuids)
        {
            return options.Where(o =>
            {
                return selectedGuids.Contains(o.Id);
            }).Select(o =>
            {
                return o.Value;
            }).ToList();
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            // Resetting at creation makes a new value start at the default selection.
            ResetValue(value);
            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            // Only SelectionFilterValue is accepted; any other value type throws
            // ArgumentException.
            if (!(value is SelectionFilterValue selectionFilterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name, nameof(value));
            }

            // Only the Ids of DefaultSelection are used, so default entries should be members of
            // options for GetValues to find them.
            selectionFilterValue.SetSelectedIds(DefaultSelection.Select(s => s.Id));
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            ListSelectionFilterConfiguration config = new ListSelectionFilterConfiguration();

            foreach (var option in options)
            {
                // Each option Id is a dictionary key, so two options with the same Id would make
                // this Add fail.
                config.Items.Add(option.Id, option.Description);
            }

            return config;
        }
    }
}
