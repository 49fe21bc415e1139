using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Vapix.ApiDiscovery;

namespace Telvonex.OptimizerCommon.Vapix.PtzAutotracking
{
    /// <summary>
    /// Settings of the PTZ autotracking application. Requests are posted to
    /// local/telvonex-ptz-autotracking/settings.fcgi as
    /// <c>{"apiVersion":"1.0","context":"Optimizer","method":"...","params":{...}}</c>; the answer
    /// is <c>{"apiVersion":"1.0","data":{...}}</c> or <c>{"apiVersion":"1.0","error":{"code":...,"message":"..."}}</c>.
    /// The application is supported when the device's API discovery lists it.
    /// </summary>
    [Localizable(false)]
    internal class AutotrackingConfiguration : IAutotrackingConfiguration
    {
        /// <summary>
        /// Id of the autotracking API in the device's API list.
        /// </summary>
        public const string ApiId = "ptz-autotracking";

        private const string Path = "local/telvonex-ptz-autotracking/settings.fcgi";
        private const string ApiVersion = "1.0";
        private const string Context = "Optimizer";

        private readonly ApiDiscoveryService apiDiscoveryService;

        public AutotrackingConfiguration(ApiDiscoveryService apiDiscoveryService)
        {
            this.apiDiscoveryService = apiDiscoveryService;
        }

        /// <summary>
        /// A device that cannot answer the discovery request is taken as not supporting it.
        /// </summary>
        public async Task<bool> IsSupportedAsync(CancellationToken ct = default(CancellationToken))
        {
            try
            {
                return await apiDiscoveryService.IsApiSupportedAsync(ApiId, ct);
            }
            catch (JsonResponseException)
            {
                return false;
            }
            catch (DeviceDriverException)
            {
                return false;
            }
        }

        public async Task<bool> GetStateAsync(CancellationToken ct = default(CancellationToken))
        {
            var data = await SendAsync("getAutotrackingState", new JObject(), ct);
            return data?["enabled"]?.Value<bool>() ?? false;
        }

        public Task SetStateAsync(bool enabled, CancellationToken ct = default(CancellationToken))
        {
            return SendAsync("setAutotrackingState", new JObject { ["enabled"] = enabled }, ct);
        }

        public Task SetTargetAsync(int targetId, CancellationToken ct = default(CancellationToken))
        {
            return SendAsync("setAutotrackingTarget", new JObject { ["targetId"] = targetId }, ct);
        }

        /// <summary>
        /// Sends one method and returns the reply's data.
        /// </summary>
        /// <exception cref="JsonResponseException">The device answered with an error or nothing.</exception>
        private async Task<JToken> SendAsync(string method, JObject parameters, CancellationToken ct)
        {
            var request = new JObject
            {
                ["apiVersion"] = ApiVersion,
                ["context"] = Context,
                ["method"] = method,
                ["params"] = parameters,
            };
            var response = await apiDiscoveryService.DeviceDriver.SendPostCommandAsync(Path, request.ToString(Formatting.None), ct);
            if (string.IsNullOrEmpty(response))
            {
                throw new JsonResponseException(method + ": empty response", 0);
            }

            var reply = JObject.Parse(response);
            var error = reply["error"];
            if (error != null)
            {
                throw new JsonResponseException((string)error["message"], (int?)error["code"] ?? 0);
            }

            return reply["data"];
        }
    }
}
