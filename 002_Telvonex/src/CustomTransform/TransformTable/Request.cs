/*
 * Common JSON body of every device call: the API version, the context and the method name.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;
    using System;

    public class Request
    {
        public Request(Version apiVersion, string context, string method)
        {
            this.ApiVersion = apiVersion.ToString(2);
            this.Context = context;
            this.Method = method;
        }

        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }
        [JsonProperty("context")]
        public string Context { get; set; }
        [JsonProperty("method")]
        public string Method { get; set; }
    }
}
