using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Interface to an implementation of a device driver.
    /// The driver should handle authentication (Digest/Basic),
    /// SSL validation if necessary etc.
    /// <see cref="HttpDeviceDriver"/>
    /// <see cref="DeviceDriverFactory"/>
    /// </summary>
    internal interface IDeviceDriver
    {
        /// <summary>
        /// True if device driver supports logging.
        /// </summary>
        bool LoggingEnabled { get; set; }
        /// <summary>
        /// Maximum number of characters to output to log from a response.
        /// </summary>
        int LoggingMaxResponseLength { get; set; }
        /// <summary>
        /// Device driver capabilities.
        /// <see cref="DeviceDriverCapability"/>
        /// </summary>
        DeviceDriverCapability Capabilities { get; }

        /// <summary>
        /// HTTP/1.0 GET command to remote device.
        /// Device driver is responsible for authentication.
        /// Device driver is responsible for deciding if this methods can use an immediate or cached URL instead of the target host.
        /// The device driver may decide to disallow URLs that requires more than 3 seconds to complete.
        /// Changes that have been made to the device driver state like host, port, authentication, connection key and URL resolve state might affect the caller that relies on an immediate URL on another thread.
        /// At http://www.w3.org/Protocols/rfc1945/rfc1945 there is a description of the protocol.
        /// Since URL consists of [host+]path[:port]?query[#ref], only path and query should be used.
        /// <example><code>const string path = "telvonex-cgi/param.cgi";
        /// const string query = "action=list&amp;group=System.Date,System.Time";</code></example>
        /// </summary>
        /// <param name="path">Path, e.g. "telvonex-cgi/param.cgi"</param>
        /// <param name="query">All attributes of the query should be URL encoded by the caller. <example><code>"action=" + Uri.EscapeUriString("list") + "&amp;group=" + Uri.EscapeUriString("System.Date,System.Time")</code></example></param>
        /// <param name="ct">Token that can cancel the operation.</param>
        /// <returns>Either null or response body as text.</returns>
        Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default(CancellationToken));
        /// <summary>
        /// HTTP/1.0 POST command to remote device. Content-Type: application/x-www.form-urlencoded.
        /// </summary>
        /// <param name="path">Path, e.g. "telvonex-cgi/param.cgi"</param>
        /// <param name="postData">All data should be URL encoded by the caller. <example><code>"root.Date.DST.Enabled=no" + "&amp;" + Uri.EscapeUriString("root.Time.Timezone") + Uri.EscapeUriString("=GMT")</code></example></param>
        /// <param name="ct">Token that can cancel the operation.</param>
        /// <returns>Response as text. If statusCode >= 300 the caller should handle the response!</returns>
        Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default(CancellationToken));
        /// <summary>
        /// HTTP/1.1 POST command to remote device.
        /// </summary>
        /// <param name="path">Path, e.g. "telvonex-cgi/param.cgi"</param>
        /// <param name="query"><example><code>"color=blue&amp;size=med"</code></example> Takes precedence over postData.</param>
        /// <param name="postData">Object is serialized via JsonConvert.SerializeObject().</param>
        /// <param name="contentType">HTTP Content-Type, e.g. "application/json". Default is "application/octet-stream".</param>
        /// <param name="ct">Token that can cancel the operation.</param>
        /// <returns>Response as text. If statusCode >= 300 the caller should handle the response!</returns>
        /// <exception cref="HttpRequestException"></exception>
        /// <remarks>If query != null it takes precedence over postData. If contentType == null and postData is a string, the contentType will be guessed on the first 4 chars.
        /// If they are equal to JSON, XML in any case or {} or [] it will be guessed as "application/json".</remarks>
        Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType = null, CancellationToken ct = default(CancellationToken));
    }
}
