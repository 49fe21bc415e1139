/*
 * Wrapper whose featureDescription property holds the root feature group.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestFeaturesData
    {
        [JsonProperty("featureDescription")]
        public FeatureGroup FeatureDescription { get; set; }
    }
}
