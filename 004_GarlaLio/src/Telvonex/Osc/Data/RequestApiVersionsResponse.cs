/*
 * Envelope reply whose "data" carries the list of supported API versions.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestApiVersionsResponse : BaseResponse
    {
        [JsonProperty("data")]
        public RequestApiVersionsData Data
        {
            get;
            set;
        }
    }
}
