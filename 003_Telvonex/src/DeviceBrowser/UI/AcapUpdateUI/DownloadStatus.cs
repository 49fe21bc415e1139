/*
 * Lists the states a download can be in: ready, processing, done or error.
 */
using Telvonex.LoggerRegistryConfig;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.AcapUpdateUI
{
    /// <summary>
    /// Status.
    /// </summary>
    public enum DownloadStatus
    {
        Ready,
        Processing,
        Done,
        Error
    }
}
