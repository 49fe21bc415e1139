/*
 * Payload listing the offered API versions, read from "apiVersions" as System.Version values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestApiVersionsData
    {
        [JsonProperty("apiVersions")]
        public List<Version> ApiVersions
        {
            get;
            set;
        }
    }
}
