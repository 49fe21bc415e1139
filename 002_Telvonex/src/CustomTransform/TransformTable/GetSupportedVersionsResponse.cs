/*
 * Reply to the getSupportedVersions call, with the version list under the JSON field data.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;

    public class GetSupportedVersionsResponse : Response
    {
        public GetSupportedVersionsResponse()
        {
        }

        [JsonProperty("data")]
        public ApiVersionData Data { get; set; }
    }
}
