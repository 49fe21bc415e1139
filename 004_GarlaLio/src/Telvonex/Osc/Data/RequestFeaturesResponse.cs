/*
 * Reply to a features request: the base response fields plus data.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestFeaturesResponse : BaseResponse
    {
        [JsonProperty("data")]
        public RequestFeaturesData Data { get; set; }
    }
}
