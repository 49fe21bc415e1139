using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace GarlaLio.Options.SiteDesigner.Services
{
    [System.ComponentModel.Localizable(false)]
    internal class SiteDesignerWebRequestService : ISiteDesignerWebRequestService
    {
        /// <summary>
        /// The access code is appended unencoded as the token query value. Taken from the environment
        /// variable TELVONEX_SITEDESIGNER_URL when it is set, so runs can point at another server.
        /// </summary>
        private static string Url => System.Environment.GetEnvironmentVariable("TELVONEX_SITEDESIGNER_URL") ?? "https://sitedesigner.example/external-api/project/settings/v1?token=";

        public async Task<string> RequestProjectDataAsync(string accessCode, CancellationToken ct = default(CancellationToken))
        {
            WebClient webClient = new WebClient();
            webClient.Headers.Add("Accept", "Application/JSON");
            // The header is needed to get around problems with the WAF at Site Designer.
            webClient.Headers.Add("User-Agent: Milestone/Optimizer");

            // Helper to cancel the WebClient if it takes to long to get a response.
            using (CancellationTokenRegistration obj = ct.Register((() => webClient.CancelAsync())))
            {
                return await webClient.DownloadStringTaskAsync(Url + accessCode);
            }
        }
    }
}
