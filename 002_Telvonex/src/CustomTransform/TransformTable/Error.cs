/*
 * Carries the numeric code and the message of an error object in a device reply.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;

    public class Error
    {
        public Error()
        {
        }

        [JsonProperty("code")]
        public int Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
