/*
 * Produces the properties shown for one search result from raw metadata items. For each item, the
 * first filter definition in any acap whose MetadataKey equals the item name supplies the property
 * name (the filter type description) and the converted value. Items with no matching definition
 * are silently left out.
 */
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.Metadata
{
    public class AcapSearchResultData : SearchResultData
    {
        private List<SimpleItem> simpleItems;
        private List<MetadataAcap> acapList;

        public AcapSearchResultData(Guid id, List<SimpleItem> simpleItems, List<MetadataAcap> acapList) : base(id)
        {
            this.simpleItems = simpleItems;
            this.acapList = acapList;
        }

        protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            var properties = new System.Collections.ObjectModel.Collection<ResultProperty>();

            foreach (var item in simpleItems)
            {
                // Definitions from all acaps are flattened and searched in list order, so when two
                // acaps share a key the earlier acap wins.
                var filterDefinition = acapList.SelectMany(a => a.FilterDefinitions).FirstOrDefault(f => f.MetadataKey == item.Name);
                if (filterDefinition != null)
                {
                    properties.Add(new ResultProperty(filterDefinition.FilterType.GetDescription(), filterDefinition.GetValue(item.Value)));
                }
            }

            // All work is done synchronously, and the result is wrapped in an already completed
            // task.
            return Task.FromResult<ICollection<ResultProperty>>(properties);
        }
    }
}
