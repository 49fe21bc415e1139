/*
 * Links a metadata key to the SearchFilterType it feeds. An optional converter can reshape raw
 * values before display; without one, GetValue returns the value unchanged.
 */
namespace Telvonex.SearchAgents.Metadata
{
    public class AcapFilterDefinition
    {
        /// <summary>
        /// May be null, which selects the pass-through branch in GetValue.
        /// </summary>
        private IFilterValueConverter converter;

        public AcapFilterDefinition(SearchFilterType filterType, string metadataKey, IFilterValueConverter converter = null)
        {
            this.FilterType = filterType;
            this.MetadataKey = metadataKey;
            this.converter = converter;
        }

        public SearchFilterType FilterType { get; private set; }

        public string MetadataKey { get; private set; }

        public string GetValue(string value)
        {
            if (converter != null)
            {
                return converter.GetValue(value);
            }
            else
            {
                return value;
            }
        }
    }
}
