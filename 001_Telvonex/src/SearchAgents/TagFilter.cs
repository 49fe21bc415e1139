/*
 * A multi-select search filter shown with the tag control instead of a plain list. Its value
 * handling matches SelectionFilter: the value stores the selected option Guids, reset restores
 * DefaultSelection, and GetValues maps Guids back to option values. GetFilterConfiguration passes
 * the options, Watermark and DropDownButtonEnabled to TagFilterConfiguration. TagUserControlPlugin
 * recognises that configuration type and builds a TagControlWrapper for it.
 */
using Telvonex.SearchAgents.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents
{
    public class TagFilter : CustomSearchFilter
    {
        private List<FilterOption> options;
        
        /// <summary>
        /// Always allows multiple values and inline editing; the options list is kept by reference.
        /// </summary>
        public TagFilter(List<FilterOption> options) : base()
        {
            AllowMultipleValues = true;
            this.options = options;
            UseInlineEdit = true;
        }

        public List<FilterOption> DefaultSelection { get; set; } = new List<FilterOption>();

        public string Watermark { get; set; }

        public bool DropDownButtonEnabled { get; set; }

        /// <summary>
        /// Returns the values in options order and ignores Guids that match no option.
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
            ResetValue(value);
            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            // Only SelectionFilterValue is accepted, because the tag control reads and writes
            // selected ids.
            if (!(value is SelectionFilterValue selectionFilterValue))
            {
                throw new ArgumentException("Does not match expected type: " + typeof(SelectionFilterValue).Name, nameof(value));
            }

            selectionFilterValue.SetSelectedIds(DefaultSelection.Select(s => s.Id));
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            // Watermark and DropDownButtonEnabled are read when the configuration is built, so any
            // later change to them needs a new configuration.
            return new TagFilterConfiguration(options) 
            { 
                Watermark = this.Watermark,
                DropDownButtonEnabled = this.DropDownButtonEnabled
            };
        }
    }
}
