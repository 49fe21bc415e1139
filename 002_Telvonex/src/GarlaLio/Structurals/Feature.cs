/*
 * One feature entry in the JSON feature description, with its names, request details, parameters
 * and body template.
 */
namespace GarlaLio.Structurals
{
    using System.Collections.Generic;

    public class Feature
    {
        public Feature()
        {
        }


        [Newtonsoft.Json.JsonPropertyAttribute("user")]
        public List<string> User { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("niceName")]
        public string NiceName { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("info")]
        public string Info { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("requestType")]
        public string RequestType { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("requestPayload")]
        public string RequestPayload { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("requestURL")]
        public string RequestURL { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("response")]
        public bool Response { get; set; }

        /// <summary>
        /// Kept as a raw JToken, so any JSON shape is accepted here without conversion.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("parameters")]
        public Newtonsoft.Json.Linq.JToken Parameters { get; set; }

        /// <summary>
        /// Template for the request body. FeatureService.GetJsonRequestData replaces each digit
        /// from 1 to 9 in it with a built parameter.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("jsonTemplate")]
        public string JsonTemplate { get; set; }
    }
}
