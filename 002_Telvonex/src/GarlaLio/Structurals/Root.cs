/*
 * Outer JSON document of a feature description: the API version, context and method as strings,
 * with the feature tree under data.
 */
namespace GarlaLio.Structurals
{
    using Newtonsoft.Json;

    public class Root
    {
        public Root()
        {
        }

        [Newtonsoft.Json.JsonPropertyAttribute("apiVersion")]
        public string ApiVersion { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("context")]
        public string Context { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("method")]
        public string Method { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("data")]
        public Data Data { get; set; }
    }
}
