/*
 * Top of the feature tree under Data: a name, a display name, nested feature groups and the
 * features listed directly at this level.
 */
namespace GarlaLio.Structurals
{
    public class FeatureDescription
    {
        public FeatureDescription()
        {
        }

        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("niceName")]
        public string NiceName { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("featureGroups")]
        public FeatureGroup[] FeatureGroups { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("features")]
        public Feature[] Features { get; set; }
    }
}
