using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvonex.DeviceBrowser.AcapStore.Private
{

    /// <summary>
    /// Kind of requests that can be sent to the server.
    /// </summary>
    internal enum ApiKind
    {
        /// <summary>
        /// Each value maps to one URL form in ApiService.GetUri, and a value missing there throws
        /// NotImplementedException.
        /// </summary>
        Acap,
        Product,
        /// <summary>
        /// Downloads the app package bytes for one downloadable version id.
        /// </summary>
        Binary,
        /// <summary>
        /// Downloads release notes as text for one downloadable version id.
        /// </summary>
        RelNotes
    }

    /// <summary>
    /// Service interface for the acap API.
    /// </summary>
    internal interface IApiService
    {
        /// <summary>
        /// Gets acaps available for download from the vendor web site. 
        /// </summary>
        /// <returns></returns>
        Task<IList<Acap>> GetAcapsAsync(Product product);
        /// <summary>
        /// Gets the existing products from the vendor web site. 
        /// </summary>
        /// <returns></returns>
        Task<IList<Product>> GetProductsAsync();

        /// <summary>
        ///  Downloads the release notes from the repository on the vendor web site.
        /// </summary>
        /// <param name="acapDownloadable">Reference to acap download. </param>
        Task<string> DownloadRelNotesAsync(AcapDownloadable acapDownloadable);

        /// <summary>
        /// Downloads the acap from the repository on the vendor web site.
        /// </summary>
        /// <param name="acapDownloadable">Reference to acap download.</param>
        Task<byte[]> DownloadBinaryAsync(AcapDownloadable acapDownloadable);
    }
}
