using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Vapix.ApiDiscovery
{
    /// <summary>
    /// Asks the device which JSON APIs it offers. A request is posted to
    /// telvonex-cgi/apidiscovery.cgi as
    /// <c>{"apiVersion":"1.0","context":"...","method":"getApiList"}</c>; the answer is either
    /// <c>{"apiVersion":"1.0","data":{"apiList":[{"id":"...","version":"1.0","name":"...","status":"..."}]}}</c>
    /// or <c>{"apiVersion":"1.0","error":{"code":...,"message":"..."}}</c>.
    /// </summary>
    [Localizable(false)]
    internal class ApiDiscoveryService
    {
        private const string Path = "telvonex-cgi/apidiscovery.cgi";
        private const string ApiVersion = "1.0";
        private const string Context = "Telvonex";

        private List<ApiData> apiList;

        public ApiDiscoveryService(IDeviceDriver deviceDriver)
        {
            DeviceDriver = deviceDriver;
        }

        /// <summary>
        /// The driver of the device, also used to call the APIs that were found.
        /// </summary>
        public IDeviceDriver DeviceDriver { get; }

        /// <summary>
        /// True when the device lists the API. The list is read once and kept.
        /// </summary>
        /// <exception cref="JsonResponseException">The device answered with an error.</exception>
        public async Task<bool> IsApiSupportedAsync(string apiId, CancellationToken ct = default(CancellationToken))
        {
            var list = await GetApiListAsync(ct);
            return list.Any(a => a.Id == apiId);
        }

        private async Task<List<ApiData>> GetApiListAsync(CancellationToken ct)
        {
            if (apiList != null)
            {
                return apiList;
            }

            var request = JsonConvert.SerializeObject(new { apiVersion = ApiVersion, context = Context, method = "getApiList" });
            var response = await DeviceDriver.SendPostCommandAsync(Path, request, ct);
            if (string.IsNullOrEmpty(response))
            {
                return new List<ApiData>();
            }

            var reply = JsonConvert.DeserializeObject<ListReply>(response);
            if (reply?.Error != null)
            {
                throw new JsonResponseException(reply.Error.Message, reply.Error.Code);
            }

            apiList = reply?.Data?.ApiList ?? new List<ApiData>();
            return apiList;
        }

        private class ListReply
        {
            [JsonProperty("data")]
            public ListData Data { get; set; }

            [JsonProperty("error")]
            public ErrorData Error { get; set; }
        }

        private class ListData
        {
            [JsonProperty("apiList")]
            public List<ApiData> ApiList { get; set; }
        }

        private class ApiData
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("version")]
            public string Version { get; set; }
        }

        private class ErrorData
        {
            [JsonProperty("code")]
            public int Code { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }
        }
    }
}
