/*
 * One group in the feature tree. It holds features and can nest further groups, so the tree can
 * reach any depth.
 */
namespace GarlaLio.Structurals
{
    public class FeatureGroup
    {
        public FeatureGroup()
        {
        }

        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("niceName")]
        public string NiceName { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("features")]
        public Feature[] Features { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("featureGroups")]
        public FeatureGroup[] FeatureGroups { get; set; }
    }
}
