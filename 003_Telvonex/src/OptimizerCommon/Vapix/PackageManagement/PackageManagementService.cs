/*
 * Lists the packages installed on a device. ListAsync serializes a "list" request, SendAsync posts
 * it through the device driver in one of two ways, and Json.NET maps the answer onto the private
 * reply classes, which are then copied into PackageInfo objects. An empty response gives an empty
 * list. An error object in the answer becomes a JsonResponseException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Vapix.PackageManagement
{
    /// <summary>
    /// Package management over the device's JSON API (version 1.3). A request is posted to
    /// telvonex-cgi/packagemanager.cgi as
    /// <c>{"apiVersion":"1.3","context":"...","method":"list"}</c>; the answer is either
    /// <c>{"apiVersion":"1.3","data":[{"id":"...","versionName":"...","generation":3,"state":"active","mainPage":"..."}]}</c>
    /// or <c>{"apiVersion":"1.3","error":{"code":...,"message":"..."}}</c>.
    /// </summary>
    internal class PackageManagementService : IPackageManagement
    {
        private const string Path = "telvonex-cgi/packagemanager.cgi";
        private const string ApiVersion = "1.3";
        private const string Context = "Telvonex";

        private readonly IDeviceDriver deviceDriver;

        public PackageManagementService(IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }

        /// <inheritdoc/>
        /// <exception cref="JsonResponseException">The device answered with an error.</exception>
        public async Task<IEnumerable<PackageInfo>> ListAsync(CancellationToken ct = default(CancellationToken))
        {
            // Anonymous-type property names become the JSON keys as written, so their camelCase
            // spelling is what the device sees.
            var request = JsonConvert.SerializeObject(new { apiVersion = ApiVersion, context = Context, method = "list" });
            var response = await SendAsync(request, ct);

            // Checked again after the await, so a cancellation that arrives while the post is
            // finishing still throws before any parsing.
            ct.ThrowIfCancellationRequested();
            // A null or empty body is taken as no packages rather than as an error.
            if (string.IsNullOrEmpty(response))
            {
                return new List<PackageInfo>();
            }

            // StringEnumConverter lets the string in "state" (e.g. "active") deserialize into the
            // State enum by name.
            var reply = JsonConvert.DeserializeObject<ListReply>(response, new StringEnumConverter());
            // The error object is checked before the data, so a reply that carries an error never
            // yields a list.
            if (reply.Error != null)
            {
                throw new JsonResponseException(reply.Error.Message, reply.Error.Code);
            }

            // A reply without "data" gives an empty list. ToList returns a finished list, not a
            // query still bound to the reply object.
            return (reply.Data ?? new List<PackageData>())
                .Select(p => new PackageInfo
                {
                    Id = p.Id,
                    VersionName = p.VersionName,
                    Generation = p.Generation,
                    State = p.State,
                    MainPage = p.MainPage
                })
                .ToList();
        }

        /// <summary>
        /// Posts as JSON where the driver can set a content type, else as a plain text post.
        /// </summary>
        private Task<string> SendAsync(string json, CancellationToken ct)
        {
            // Both flags are needed: a content type alone cannot carry a byte body, and a byte
            // body without a content type would not be marked as JSON.
            if (deviceDriver.Capabilities.HasFlag(DeviceDriverCapability.ContentType) &&
                deviceDriver.Capabilities.HasFlag(DeviceDriverCapability.BinaryPost))
            {
                // The JSON goes as the UTF-8 body, with an empty string in the second argument.
                return deviceDriver.SendPostCommandAsync(Path, string.Empty, Encoding.UTF8.GetBytes(json), "application/json", ct);
            }

            // Fallback: the JSON text is handed to the driver's plain text post.
            return deviceDriver.SendPostCommandAsync(Path, json, ct);
        }

        #region Reply
        private class ListReply
        {
            [JsonProperty("apiVersion")]
            public string ApiVersion { get; set; }

            [JsonProperty("data")]
            public List<PackageData> Data { get; set; }

            [JsonProperty("error")]
            public ErrorData Error { get; set; }
        }

        private class PackageData
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("versionName")]
            public string VersionName { get; set; }

            /// <summary>
            /// A package whose JSON has no "generation" keeps the int default 0.
            /// </summary>
            [JsonProperty("generation")]
            public int Generation { get; set; }

            [JsonProperty("state")]
            public State State { get; set; }

            [JsonProperty("mainPage")]
            public string MainPage { get; set; }
        }

        private class ErrorData
        {
            [JsonProperty("code")]
            public int Code { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }
        }
        #endregion
    }
}
