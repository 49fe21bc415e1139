/*
 * Carries what the tag edit control needs: the options to offer, the watermark text and whether
 * the drop-down button is on. Items starts as an empty list unless the constructor that takes
 * options is used.
 */
using System.Collections.Generic;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    public class TagFilterConfiguration : FilterConfigurationBase
    {
        public TagFilterConfiguration()
        {
        }

        public TagFilterConfiguration(List<FilterOption> items)
        {
            // Stores the caller's list by reference; a null argument replaces the default empty
            // list.
            this.Items = items;
        }

        public List<FilterOption> Items { get; private set; } = new List<FilterOption>();

        public string Watermark { get; set; }

        public bool DropDownButtonEnabled { get; set; }
    }
}
