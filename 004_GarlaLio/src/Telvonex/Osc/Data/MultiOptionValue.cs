/*
 * One choice of a multi-option parameter; ToString returns NiceName, its display text.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class MultiOptionValue
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        public override string ToString()
        {
            return this.NiceName;
        }
    }
}
