/*
 * Id and description of one table. It is built by hand for the file source, or filled from a
 * listTables reply.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;

    public class TableDescription
    {
        public TableDescription(string id, string description)
        {
            this.Id = id;
            this.Description = description;
        }

        [JsonProperty("id")]
        public string Id { get; private set; }
        [JsonProperty("description")]
        public string Description { get; private set; }
    }
}
