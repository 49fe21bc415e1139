/*
 * Payload of a listTables reply: the table descriptions read from the JSON items array.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ListTableData
    {
        public ListTableData()
        {
        }

        [JsonProperty("items")]
        public List<TableDescription> TableDescriptionList { get; set; }
    }
}
