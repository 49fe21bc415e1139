/*
 * Common JSON envelope for replies: API version, context and method strings plus an optional
 * error; the response subclasses add a typed "data" payload.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class BaseResponse
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion
        {
            get;
            set;
        }

        [JsonProperty("context")]
        public string Context
        {
            get;
            set;
        }

        [JsonProperty("method")]
        public string Method
        {
            get;
            set;
        }

        [JsonProperty("error")]
        public Error Error
        {
            get;
            set;
        }
    }
}
