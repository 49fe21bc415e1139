/*
 * Response whose "data" maps string keys to feature groups, on top of the shared envelope fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestAllFeaturesResponse : BaseResponse
    {
        [JsonProperty("data")]
        public Dictionary<string, FeatureGroup> Data
        {
            get;
            set;
        }
    }
}
