/*
 * Error part of a response: "errorCode" is read into the ErrorCode enum and "errorMsg" as text.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class Error
    {
        [JsonProperty("errorCode")]
        public ErrorCode Code
        {
            get;
            set;
        }

        [JsonProperty("errorMsg")]
        public string Message
        {
            get;
            set;
        }
    }
}
