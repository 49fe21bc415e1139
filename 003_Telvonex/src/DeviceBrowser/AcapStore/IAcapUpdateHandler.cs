using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Telvonex.DeviceBrowser.AcapStore
{
    /// <summary>
    /// Handles acap updates.
    /// </summary>
    internal interface IAcapUpdateHandler
    {
        /// <summary>
        /// Checks for updated ACAP based on a version and a device's model/hardware, but not higher
        /// than what the device supports.
        /// </summary>
        /// <param name="acapVersion">The currently installed ACAP version.</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        bool IsUpdateAvailable(AcapVersion acapVersion, Device device, bool hideForgotten);

        /// <summary>
        /// Gets a updated ACAP version based on a version and a device's model/hardware.
        /// </summary>
        /// <param name="acapVersion">The currently installed ACAP version.</param>
        /// <param name="device">The device.</param>
        /// <returns>The updated version or null if no update exists.</returns>
        AcapDownloadable GetAcapUpdate(AcapVersion acapVersion, Device device);

        /// <summary>
        /// Downloads the acap from the repository on the vendor web site.
        /// </summary>
        /// <param name="acapDownloadable">Reference to acap download.</param>
        Task<byte[]> DownloadAcapBinaryAsync(AcapDownloadable acapDownloadable);

        /// <summary>
        /// Downloads the release notes from the repository on the vendor web site.
        /// </summary>
        /// <param name="acapDownloadable">Reference to acap download. </param>
        Task<string> DownloadAcapRelNotesAsync(AcapDownloadable acapDownloadable);

        /// <summary>
        /// Initializes the different downloaders and downloads lists with acaps.
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// Update list with available acaps that can be downloaded.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        Task UpdateAcapListAsync(Device device);

        /// <summary>
        /// Add an updated acap version to the "forgotten" list, which means
        /// that the updated acap version won't be suggested.
        /// </summary>
        /// <param name="acapDownloadable"></param>
        void AddForgottenVersion(AcapDownloadable acapDownloadable);

        /// <summary>
        /// Remove an updated acap from the "forgotten" list, which means
        /// that the updated acap version can be suggested again.
        /// </summary>
        /// <param name="acapDownloadable"></param>
        void RemoveForgottenVersion(AcapDownloadable acapDownloadable);
    }
}
