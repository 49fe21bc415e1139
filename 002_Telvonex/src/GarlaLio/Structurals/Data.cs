/*
 * Data section of a Root document, holding the feature description.
 */
namespace GarlaLio.Structurals
{
    public class Data
    {
        public Data()
        {
        }

        [Newtonsoft.Json.JsonPropertyAttribute("featureDescription")]
        public FeatureDescription FeatureDescription { get; set; }
    }
}
