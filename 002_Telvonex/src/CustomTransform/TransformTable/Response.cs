/*
 * Common fields of every device reply. TransformTableService treats a non-null Error as a failed
 * call and throws.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;
    using System;

    public class Response
    {
        public Response()
        {
        }

        [JsonProperty("apiVersion")]
        public Version ApiVersion { get; set; }
        [JsonProperty("method")]
        public string Method { get; set; }
        [JsonProperty("error")]
        public Error Error { get; set; }
    }
}
