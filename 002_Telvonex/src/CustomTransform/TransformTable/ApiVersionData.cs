/*
 * Holds the list of API versions a device reports, read from the JSON field apiVersions.
 */
namespace CustomTransform.TransformTable
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class ApiVersionData
    {
        public ApiVersionData()
        {
        }

        [JsonProperty("apiVersions")]
        public List<Version> ApiVersions { get; set; }
    }
}
