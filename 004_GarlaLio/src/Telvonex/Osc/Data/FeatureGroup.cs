/*
 * JSON model of one node in the feature tree: a group holds its own features plus nested groups,
 * which ApiService walks recursively. Status is read and written as its enum name and is left out
 * when null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telvonex.Osc.Data
{
    public class FeatureGroup
    {
        public FeatureGroup()
        {

            this.Features = new List<Feature>();
            // Both lists start empty, so a node that omits either still walks cleanly.
            this.FeatureGroups = new List<FeatureGroup>();
        }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }
        [JsonProperty("niceName", NullValueHandling = NullValueHandling.Ignore)]
        public string NiceName { get; set; }
        [JsonProperty("features")]
        public List<Feature> Features { get; set; }
        [JsonProperty("featureGroups")]
        public List<FeatureGroup> FeatureGroups { get; set; }
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public FeatureStatus? Status { get; set; }
    }
}
