/*
 * Request body for getTable: the common request fields plus a params object that names the id of
 * the table to fetch.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;
    using System;

    public class GetTableRequest : Request
    {
        public GetTableRequest(Version apiVersion, string context, string method, string id) : base(apiVersion, context, method)
        {
            Params = new GetTableRequestParams();
            Params.Id = id;
        }

        [JsonProperty("params")]
        public GetTableRequestParams Params { get; set; }
    }
}
