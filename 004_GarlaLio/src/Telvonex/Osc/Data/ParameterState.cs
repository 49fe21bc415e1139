/*
 * One named state of a parameter, with display name, info text, value, path and a match value;
 * null properties are left out when written.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class ParameterState
    {
        [JsonProperty("niceName", NullValueHandling = NullValueHandling.Ignore)]
        public string NiceName
        {
            get;
            set;
        }

        [JsonProperty("info", NullValueHandling = NullValueHandling.Ignore)]
        public string Info
        {
            get;
            set;
        }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as object, so it holds whatever JSON shape the "match" field carries, whether a
        /// string, a number or a nested token.
        /// </summary>
        [JsonProperty("match", NullValueHandling = NullValueHandling.Ignore)]
        public object Match
        {
            get;
            set;
        }

        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string Path
        {
            get;
            set;
        }
    }
}
