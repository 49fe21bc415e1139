using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    /// <summary>
    /// The dewarping plug-in's part of an export. Dewarping is done in the client while viewing, so
    /// the export carries the recorded (warped) video as it is and the plug-in adds no files of its
    /// own; it logs the export and reports its part done when the export completes.
    /// </summary>
    public class DewarpExportManager : ExportManager
    {
        public DewarpExportManager(ExportParameters exportParameters) : base(exportParameters)
        {
        }

        /// <summary>
        /// Called before the client starts writing the export.
        /// </summary>
        public override void ExportStarting()
        {
            Progress = 0;
            Log.Info("Export starting: {0} item(s) from {1} to {2} into \"{3}\"",
                ExportParameters?.Items?.Count ?? 0, ExportParameters?.StartTime, ExportParameters?.EndTime, ExportParameters?.DestinationPath);
        }

        /// <summary>
        /// Called when the client has written the export.
        /// </summary>
        public override void ExportComplete()
        {
            Progress = 100;
            Log.Info("Export complete: \"{0}\"", ExportParameters?.DestinationPath);
        }

        /// <summary>
        /// Called when the user cancels the export.
        /// </summary>
        public override void ExportCancelled()
        {
            Log.Info("Export cancelled: \"{0}\"", ExportParameters?.DestinationPath);
        }
    }
}
