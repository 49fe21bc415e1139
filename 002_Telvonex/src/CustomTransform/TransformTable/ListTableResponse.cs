/*
 * Reply to listTables, with the table list under the JSON field data.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;

    public class ListTableResponse : Response
    {
        public ListTableResponse()
        {
        }

        [JsonProperty("data")]
        public ListTableData Data { get; set; }
    }
}
