/*
 * Payload of a getTable reply: the table id and its contents as a Base64 string. The private
 * setters are filled only by deserialization.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;

    public class GetTableData
    {
        public GetTableData()
        {
        }

        [JsonProperty("id")]
        public string Id { get; private set; }
        [JsonProperty("table")]
        public string TableDataBase64 { get; private set; }
    }
}
