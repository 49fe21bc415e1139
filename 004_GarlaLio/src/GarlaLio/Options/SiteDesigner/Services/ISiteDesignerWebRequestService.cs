/*
 * Contract for fetching project data as a string for an access code, asynchronously and with
 * optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal interface ISiteDesignerWebRequestService
    {
        Task<string> RequestProjectDataAsync(string accessCode, CancellationToken ct = default);
    }
}
