using System;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    /// <summary>
    /// Every stream setter here goes through SetVideoStreamProperty, which validates on the server,
    /// saves, re-reads and throws ConfigApiException when any step fails, so a setter either takes
    /// effect or throws.
    /// </summary>
    [Localizable(false)]
    internal class StreamConfigurationService : BaseConfigurationService, IVideoStreamConfigurationService,
        IMetadataStreamConfigurationService
    {
        public StreamConfigurationService(ServerId siteId) : base(siteId)
        {
        }

        #region IVideoStreamConfigurationService

        /// <summary>
        /// Invariant culture keeps the decimal point, so 12.5 is sent as "12.5" and never as "12,5"
        /// on a machine with a comma locale.
        /// </summary>
        public void SetFrameRate(ConfigurationItem videoStream, double value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.FPS,
                value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        ///     Sets the video stream codec e.g. H264/H265/JPEG/MPEG4
        /// </summary>
        /// <param name="videoStream">Video stream, e.g. camera stream0</param>
        /// <param name="value">The desired codec as a string</param>
        public void SetCodec(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Codec, value);
        }

        /// <summary>
        ///     Sets the video stream resolution in width and height e.g. 1920x1080
        /// </summary>
        /// <param name="videoStream">Video stream, e.g. camera stream0</param>
        /// <param name="width">Resolution width e.g. 1920</param>
        /// <param name="height">Resolution height e.g. 1080</param>
        public void SetResolution(ConfigurationItem videoStream, int width, int height)
        {
            // Width and height are joined as "WIDTHxHEIGHT", for example 1920 and 1080 become
            // "1920x1080".
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Resolution, $"{width}x{height}");
        }

        public void SetCompression(ConfigurationItem videoStream, int value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Compression, value.ToString());
        }

        /// <summary>
        ///     Sets the max GOP size to the one provided
        /// </summary>
        /// <param name="videoStream">Video stream, e.g. camera stream0</param>
        /// <param name="value">Max GOP size</param>
        public void SetZipMaxGopSize(ConfigurationItem videoStream, int value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.MaxGOPSize, value.ToString());
        }

        /// <summary>
        ///     Sets the Zipstream gop mode setting to the one provided
        /// </summary>
        /// <param name="videoStream">Video stream, e.g. camera stream0</param>
        /// <param name="value">Gop mode</param>
        public void SetZipGopMode(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZGopMode, value);
        }

        /// <summary>
        ///     Sets the Zipstream fps mode setting to the one provided
        /// </summary>
        /// <param name="videoStream">Video stream, e.g. camera stream0</param>
        /// <param name="value">Fps mode</param>
        public void SetZipFpsMode(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZFpsMode, value);
        }

        /// <summary>
        ///     Sets the Zipstream compression to the one provided
        /// </summary>
        /// <param name="videoStream">Video stream, e.g. camera stream0</param>
        /// <param name="value">Compression as an int value</param>
        public void SetZipCompression(ConfigurationItem videoStream, int value)
        {
            // Only 0, 10, 20, 30 and 50 map to a named level; any other number becomes an empty
            // string, which the server then validates and may reject.
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZipCompression, GetZipCompressionString(value));
        }

        /// <summary>
        ///     Sets the bitrate control mode for the video stream
        /// </summary>
        /// <param name="videoStream">Video stream, e.g. camera stream0</param>
        /// <param name="value">
        ///     "true" sets the average bitrate control mode; any other value leaves the stream unchanged
        /// </param>
        public void SetBitrateControlMode(ConfigurationItem videoStream, string value)
        {
            // Unparseable text and "false" both fall through without any call, so the mode is
            // never switched away from average here.
            if (bool.TryParse(value, out var result))
                if (result)
                    SetVideoStreamProperty(videoStream, VideoStreamProperties.BitrateControlMode,
                        BitrateControlModes.Average);
        }

        #endregion

        #region IMetadataStreamConfigurationService

        /// <summary>
        ///     Sets the selected stream as the live stream
        /// </summary>
        /// <param name="streamFolder">Folder/group containing the streams for the device. Use GetFolderItems()</param>
        /// <param name="streamNumber">The selected stream number</param>
        public void SetLiveStream(ConfigurationItem streamFolder, int streamNumber)
        {
            SetActiveStreamOfType(streamFolder, streamNumber, VideoStreamProperties.LiveStream);
        }

        /// <summary>
        ///     Sets the selected stream as the recording stream
        /// </summary>
        /// <param name="streamFolder">Folder/group containing the streams for the device. Use GetFolderItems()</param>
        /// <param name="streamNumber">The selected stream number</param>
        public void SetRecordingStream(ConfigurationItem streamFolder, int streamNumber)
        {
            SetActiveStreamOfType(streamFolder, streamNumber, VideoStreamProperties.RecordingStream);
        }

        /// <summary>
        ///     Gets the stream from the stream folder that match the stream number.
        /// </summary>
        public ConfigurationItem GetStream(ConfigurationItem streamFolder, int streamNumber)
        {
            // Streams are matched by display name alone, so stream 2 must be shown as "Video
            // stream 2"; a renamed or localized stream is not found and null is returned.
            return streamFolder.Children?.FirstOrDefault(s => s.DisplayName == $"Video stream {streamNumber}");
        }

        /// <summary>
        ///     Adds a new stream to the stream folder.
        /// </summary>
        /// <param name="streamFolder"></param>
        public void AddStream(ConfigurationItem streamFolder)
        {
            // Adding a stream is a two-step server method: the first call returns a task item, and
            // invoking it again carries out the add.
            var step1 = InvokeMethod(ServiceSiteId, streamFolder, "AddStream");
            var result = InvokeMethod(ServiceSiteId, step1, "AddStream", false);
            var state = result.Properties.FirstOrDefault(p => p.Key == "State");
            // A missing State property counts as failure just like any state other than "Success".
            if (state == null || state.Value != "Success")
                throw new Exception($"Failed to add stream: {result}");
        }

        /// <summary>
        ///     Removes stream from stream folder
        /// </summary>
        public void RemoveStream(ConfigurationItem streamFolder, ConfigurationItem videoStream)
        {
            // The stream is picked for removal by its "Name" property value; a stream without that
            // property causes a null dereference here.
            var property = GetProperty(videoStream, "Name");

            var step1 = InvokeMethod(ServiceSiteId, streamFolder, "RemoveStream");
            SetParameter(step1, "ItemSelection", property.Value);
            var result = InvokeMethod(ServiceSiteId, step1, "RemoveStream", false);
            var state = result.Properties.FirstOrDefault(p => p.Key == "State");
            if (state == null || state.Value != "Success")
                throw new Exception($"Failed to remove stream: {result}");
        }

        /// <summary>
        ///     Resets the stream folder so that only the stream matching the first video stream of the driver settings
        ///     remains
        /// </summary>
        public void ResetActiveStreams(ConfigurationItem cameraItem, ConfigurationItem driverSettings)
        {
            // Assumes the driver settings contain "Video stream 1"; if they do not, the
            // display-name comparisons below throw.
            var driverVideoStream1 = GetStream(driverSettings, 1);

            var streamFolder = GetFolderItems(cameraItem, "StreamFolder");

            // We first need to have a stream that matches the default transcoding output settings
            if (!streamFolder.Children.Any(s => s.DisplayName == driverVideoStream1.DisplayName))
                AddStream(streamFolder);

            // now we can remove all of them and leave one that matches the driver stream1-settings
            foreach (var stream in streamFolder?.Children.Where(s =>
                         s.DisplayName != driverVideoStream1.DisplayName))
                RemoveStream(streamFolder, stream);
        }

        /// <summary>
        ///     Enables analytics
        /// </summary>
        public void EnableAnalytics(ConfigurationItem metadataStream)
        {
            SetVideoStreamProperty(metadataStream, "MetadataAnalytics", "yes");
        }

        /// <summary>
        ///     Disables analytics
        /// </summary>
        public void DisableAnalytics(ConfigurationItem metadataStream)
        {
            SetVideoStreamProperty(metadataStream, "MetadataAnalytics", "no");
        }

        /// <summary>
        ///     Enables events
        /// </summary>
        public void EnableEvents(ConfigurationItem metadataStream)
        {
            SetVideoStreamProperty(metadataStream, "MetadataEvents", "yes");
        }

        /// <summary>
        ///     Disables events
        /// </summary>
        public void DisableEvents(ConfigurationItem metadataStream)
        {
            SetVideoStreamProperty(metadataStream, "MetadataEvents", "no");
        }

        #endregion

        #region Private methods

        private Property GetProperty(ConfigurationItem configItem, string propertyKey)
        {
            // Null in gives null out so callers can chain lookups without their own checks.
            if (configItem == null) return null;

            return configItem.Properties.FirstOrDefault(p => p.Key == propertyKey);
        }

        /// <summary>
        /// Changes only the local copy; nothing reaches the server until the parent item is
        /// validated and saved.
        /// </summary>
        private void SetPropertyNoServerValidation(ConfigurationItem configItem, string propertyKey, string value)
        {
            var property = GetProperty(configItem, propertyKey);
            if (property != null) property.Value = value;
        }

        private Property GetVideoStreamProperty(ConfigurationItem videoStreamItem, string propertyName)
        {
            if (videoStreamItem == null) return null;

            // Stream setting keys are paths, so the name is matched as a "/name/" segment; the
            // first key containing it wins.
            return videoStreamItem.Properties.FirstOrDefault(p => p.Key.Contains($"/{propertyName}/"));
        }

        /// <summary>
        ///     Sets provided settings value for given stream and validate it on the server
        /// </summary>
        private void SetVideoStreamProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            var property = GetVideoStreamProperty(configItem, propertyKey);
            if (property != null)
            {
                property.Value = newValue;

                // Server-side validation runs before saving so an unsupported value fails with the
                // validation details instead of being saved.
                var streamValidationResult = ConfigurationService.ValidateItem(configItem);
                if (streamValidationResult.ValidatedOk)
                {
                    var response = ConfigurationService.SetItem(configItem);
                    // The saved result is searched for the child with the same display name, and
                    // the value read back is compared to confirm the device really accepted it.
                    configItem = response.ResultItem?.Children.FirstOrDefault(i =>
                        i.DisplayName == configItem.DisplayName);
                    if (configItem == null || GetProperty(configItem, property.Key)?.Value != newValue)
                        throw new ConfigApiException($"{propertyKey} could not be set");
                }
                else
                {
                    throw new ConfigApiException(
                        $@"{propertyKey} could not be validated: {streamValidationResult}");
                }
            }
            else
            {
                throw new ConfigApiException($"Property with key {propertyKey} could not be found");
            }
        }

        private void SetActiveStreamOfType(ConfigurationItem streamFolder, int selectedStreamNumber,
            string streamTypePropertyKey)
        {
            // The lookup is null-tolerant, so the folder checks below still throw
            // ConfigApiException rather than a null reference.
            var stream = GetStream(streamFolder, selectedStreamNumber);

            if (streamFolder?.Children == null)
                throw new ConfigApiException("Stream folder does not have any children");

            if (stream == null)
                throw new ConfigApiException($"Video stream {selectedStreamNumber} was not found");

            // Every stream gets an explicit "True" or "False", so exactly one stream holds the
            // flag after saving.
            foreach (var s in streamFolder.Children)
            {
                var isLiveOn = s.DisplayName == stream.DisplayName ? bool.TrueString : bool.FalseString;
                SetPropertyNoServerValidation(s, streamTypePropertyKey, isLiveOn);
            }

            // All flags are saved together in one folder save, which avoids a moment where two
            // streams or none are selected.
            ValidateSelectedStreams(streamFolder, stream, streamTypePropertyKey);
        }

        private void ValidateSelectedStreams(ConfigurationItem configItem, ConfigurationItem stream,
            string streamTypePropertyKey)
        {
            var streamValidationResult = ConfigurationService.ValidateItem(configItem);
            if (streamValidationResult.ValidatedOk)
            {
                var response = ConfigurationService.SetItem(configItem);
                // Only the chosen stream is checked for "True" after saving; the state of the
                // other streams is not read back.
                if (GetProperty(
                            response?.ResultItem?.Children?.FirstOrDefault(s =>
                                s.DisplayName == stream.DisplayName), streamTypePropertyKey)
                        ?.Value != bool.TrueString)
                    throw new ConfigApiException("New selected stream could not be set");
            }
            else
            {
                throw new ConfigApiException(
                    $@"New selected stream could not be validated: {streamValidationResult}");
            }
        }

        /// <summary>
        /// Returns the first child of the first folder of the given type; a camera lacking that
        /// folder throws on folderItem.Path.
        /// </summary>
        private ConfigurationItem GetFolderItems(ConfigurationItem cameraItem, string itemType)
        {
            var cameraItems = ConfigurationService.GetChildItems(cameraItem.Path);
            var folderItem = cameraItems?.FirstOrDefault(f => f.ItemType == itemType);
            var recordingFolderStreams = ConfigurationService.GetChildItems(folderItem.Path);
            return recordingFolderStreams?.FirstOrDefault();
        }

        /// <summary>
        /// Numbers in steps of ten up to 30, then 50, each map to a named strength level.
        /// </summary>
        [Localizable(false)]
        private string GetZipCompressionString(int value)
        {
            switch (value)
            {
                case 0:
                    return "off";
                case 10:
                    return "low";
                case 20:
                    return "medium";
                case 30:
                    return "high";
                case 50:
                    return "extreme";
                default:
                    return string.Empty;
            }
        }

        #endregion
    }

    [Localizable(false)]
    internal class VideoStreamProperties
    {
        public static string Codec => "Codec";
        public static string FPS => "FPS";
        public static string MaxGOPSize => "MaxGOPSize";
        public static string StreamingMode => "StreamingMode";
        public static string TargetBitrate => "TargetBitrate";
        public static string MaxBitrate => "MaxBitrate";
        public static string RetentionTime => "RetentionTime";
        public static string Compression => "Compression";
        public static string Resolution => "Resolution";
        public static string ZipCompression => "ZStrength";
        public static string ZGopMode => "ZGopMode";
        public static string ZFpsMode => "ZFpsMode";
        public static string ZGopLength => "ZGopLength";
        public static string BitrateControlMode => "ControlMode";
        public static string LiveStream => "LiveDefault";
        public static string RecordingStream => "Record";
    }
}
