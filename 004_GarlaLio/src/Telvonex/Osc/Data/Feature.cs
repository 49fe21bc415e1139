/*
 * JSON model of one executable device control: how to call it (request type, URL, optional payload
 * kind and template) and which parameters it takes. ApiService reads RequestType, RequestURL and
 * Parameters to build GET requests, and JsonTemplate for POST bodies. Enum-typed properties are
 * read and written as their names, and Parameters go through ParametersConverter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telvonex.Osc.Data
{
    public class Feature
    {
        public Feature()
        {
            // Lists start empty so they can be iterated without null checks; JSON that omits a
            // property keeps its empty list.
            this.User = new List<string>();
            this.Parameters = new List<Parameter>();
        }

        [JsonProperty("user")]
        public List<string> User { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("niceName")]
        public string NiceName { get; set; }
        [JsonProperty("info")]
        public string Info { get; set; }
        [JsonProperty("requestType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public RequestType RequestType { get; set; }
        [JsonProperty("requestPayload", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public RequestPayload? RequestPayload { get; set; }
        [JsonProperty("requestURL")]
        public string RequestURL { get; set; }
        [JsonProperty("response")]
        public bool Response { get; set; }
        [JsonProperty("parameters", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ParametersConverter))]
        public List<Parameter> Parameters { get; set; }
        /// <summary>
        /// In the template, digits 1 to 9 mark where parameters go by position.
        /// </summary>
        [JsonProperty("jsonTemplate", NullValueHandling = NullValueHandling.Ignore)]
        public string JsonTemplate { get; set; }
    }
}
