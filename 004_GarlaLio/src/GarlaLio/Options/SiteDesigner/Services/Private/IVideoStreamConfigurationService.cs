/*
 * Video stream operations on Configuration API items. The setters act on one stream item. Folder
 * methods pick streams by number for live or recording use and can fetch, add or remove them.
 * ResetActiveStreams works from the camera item and its driver settings.
 */
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IVideoStreamConfigurationService
    {
        void SetResolution(ConfigurationItem videoStream, int width, int height);
        void SetFrameRate(ConfigurationItem videoStream, double value);
        void SetCodec(ConfigurationItem videoStream, string value);
        void SetZipMaxGopSize(ConfigurationItem videoStream, int value);
        void SetZipGopMode(ConfigurationItem videoStream, string value);
        void SetZipFpsMode(ConfigurationItem videoStream, string value);
        void SetCompression(ConfigurationItem videoStream, int value);
        void SetZipCompression(ConfigurationItem videoStream, int value);
        void SetBitrateControlMode(ConfigurationItem videoStream, string value);
        void SetLiveStream(ConfigurationItem streamFolder, int streamNumber);
        void SetRecordingStream(ConfigurationItem streamFolder, int streamNumber);
        /// <summary>
        /// Returns the stream item with the given number in the folder; the per-stream setters
        /// above take this item.
        /// </summary>
        ConfigurationItem GetStream(ConfigurationItem streamFolder, int streamNumber);
        void AddStream(ConfigurationItem streamFolder);
        void RemoveStream(ConfigurationItem streamFolder, ConfigurationItem videoStream);
        void ResetActiveStreams(ConfigurationItem cameraItem, ConfigurationItem driverSettings);
    }
}
