/*
 * Reply to getTable, carrying the table id and its Base64 contents under data.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;

    public class GetTableResponse : Response
    {
        public GetTableResponse()
        {
        }

        [JsonProperty("data")]
        public GetTableData Data { get; set; }
    }
}
