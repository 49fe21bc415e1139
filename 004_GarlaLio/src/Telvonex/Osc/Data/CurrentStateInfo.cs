/*
 * Holds the state of a toggle parameter. The JSON fields (request details, body and possible
 * states) are written only when non-null. The JsonIgnore properties carry the client-side loading
 * status, last and next states and error text that the menu builder reads to label items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class CurrentStateInfo
    {
        [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
        public string Url
        {
            get;
            set;
        }

        [JsonProperty("requestType", NullValueHandling = NullValueHandling.Ignore)]
        public string RequestType
        {
            get;
            set;
        }

        [JsonProperty("requestPayload", NullValueHandling = NullValueHandling.Ignore)]
        public string RequestPayload
        {
            get;
            set;
        }

        [JsonProperty("body", NullValueHandling = NullValueHandling.Ignore)]
        public string Body 
        {
            get;
            set;
        }

        /// <summary>
        /// While LoadingStatus is Loading, the menu builder takes the first entry's NiceName, so
        /// the list must be non-empty then.
        /// </summary>
        [JsonProperty("states", NullValueHandling = NullValueHandling.Ignore)]
        public List<ParameterState> States
        {
            get;
            set;
        }

        [JsonIgnore]
        public LoadingStatus LoadingStatus
        {
            get;
            set;
        }

        [JsonIgnore]
        public ParameterState LastKnownState
        {
            get;
            set;
        } = new ParameterState();

        /// <summary>
        /// Starts non-null because the Ok, Updating and Error menu cases read its NiceName and Info
        /// directly.
        /// </summary>
        [JsonIgnore]
        public ParameterState NextState
        {
            get;
            set;
        } = new ParameterState();

        [JsonIgnore]
        public string ErrorInfo
        {
            get;
            set;
        }
    }
}
