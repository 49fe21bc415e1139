/*
 * Params object of a getTable request, holding the id of the wanted table.
 */
namespace CustomTransform.TransformTable 
{
    using Newtonsoft.Json;

    public class GetTableRequestParams
    {
        public GetTableRequestParams()
        {
        }

        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
