using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Osc.Api
{
    /// <summary>
    /// Host Device Communication interface
    /// </summary>
    public interface IDeviceDriver
    {
        /// <summary>
        /// Send a http GET over ONVIF to the ACAP.
        /// </summary>
        /// <param name="path">The path for the URL to the CGI on the deivce</param>
        /// <param name="query">Any query to apply to the CGI</param>
        /// <param name="ct">A cancellation token</param>
        /// <returns>The GET request response</returns>
        Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default);

        /// <summary>
        /// Send a http POST over ONVIF to the ACAP.
        /// </summary>
        /// <param name="path">The path for the URL to the CGI on the deivce</param>
        /// <param name="postData">The data to POST to the CGI</param>
        /// <param name="ct">A cancellation token</param>
        /// <returns>The POST response</returns>
        Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default);
    }
}
