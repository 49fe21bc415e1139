using Telvonex.OptimizerCommon.Administration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services
{
    [Localizable(false)]
    internal class StreamConfigurationService : BaseConfigurationService, IStreamConfigurationService
    {
        #region Constructor

        public StreamConfigurationService(ServerId siteId) : base(siteId)
        { }

        #endregion Constructor

        #region Public Methods

        public void SetFramerate(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.FPS, value);
        }

        public void SetCodec(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Codec, value);
        }

        public void SetResolution(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Resolution, value);
        }

        public void SetCompression(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Compression, value);
        }

        public void SetZipMaxGopSize(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.MaxGOPSize, value);
        }

        public void SetZipGopMode(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZGopMode, value);
        }

        public void SetZipFpsMode(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZFpsMode, value);
        }

        public void SetZipCompression(ConfigurationItem videoStream, string value)
        {
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZipCompression, value);
        }

        public void SetBitrateControlMode(ConfigurationItem videoStream, string value)
        {
            // Only a value that parses to true changes anything, and it sets Average. False or a
            // value that fails to parse leaves the current mode as it is, so this method never
            // switches back to another mode.
            if (Boolean.TryParse(value, out bool avg))
            {
                if (avg)
                {
                    SetVideoStreamProperty(videoStream, VideoStreamProperties.BitrateControlMode, BitrateControlModes.Average);
                }
            }
        }

        public void SetLiveStream(ConfigurationItem streamFolder, int streamNumber)
        {
            SetActiveStreamOfType(streamFolder, streamNumber, VideoStreamProperties.LiveStream);
        }

        public void SetRecordingStream(ConfigurationItem streamFolder, int streamNumber)
        {
            SetActiveStreamOfType(streamFolder, streamNumber, VideoStreamProperties.RecordingStream);
        }

        public ConfigurationItem GetStream(ConfigurationItem streamFolder, int streamNumber)
        {
            // Streams are found by the display name "Video stream N", so stream numbers follow
            // that naming, e.g. 2 matches "Video stream 2". The result is null when no child
            // matches or the folder has no children.
            return streamFolder.Children?.FirstOrDefault(s => s.DisplayName == $"Video stream {streamNumber}");
        }

        public void AddStream(ConfigurationItem streamFolder)
        {
            // This is a two-step method call. The first call, with the flag set to true, yields a
            // task item for AddStream, and the second call runs that item. The result's "State"
            // property must read "Success" or the call throws.
            ConfigurationItem initAddStream = InvokeMethod(ServiceSiteId, streamFolder, "AddStream", true);
            ConfigurationItem addStreamResult = InvokeMethod(ServiceSiteId, initAddStream, "AddStream", false);
            Property addStreamResultProperty = addStreamResult.Properties.FirstOrDefault(p => p.Key == "State");

            if (addStreamResultProperty == null || addStreamResultProperty.Value != "Success")
            {
                // The message names the password operation but this failure is about adding a
                // stream; the result item is included for diagnosis.
                throw new Exception(string.Format("Failed to set hardware password: {0}", addStreamResult));
            }
        }

        public void RemoveStream(ConfigurationItem streamFolder, ConfigurationItem videoStream)
        {
            // create a new instance of removestreamAPI to use
            ConfigurationItem initRemoveStream = InvokeMethod(ServiceSiteId, streamFolder, "RemoveStream", true);
            // The server picks the stream to remove by its "Name" property, not its display name.
            // This line throws if the stream has no such property, because GetProperty then
            // returns null.
            SetParameter(initRemoveStream, "ItemSelection", GetProperty(videoStream, "Name").Value);
            ConfigurationItem removeStreamResult = InvokeMethod(ServiceSiteId, initRemoveStream, "RemoveStream", false);

            Property removeStreamResultProperty = removeStreamResult.Properties.FirstOrDefault(p => p.Key == "State");
            // Any State other than "Success", or no State at all, is treated as a failure of the
            // removal.
            if (removeStreamResultProperty == null || removeStreamResultProperty.Value != "Success")
            {
                throw new Exception(string.Format("Failed to set hardware password: {0}", removeStreamResult));
            }
        }

        public void ResetActiveStreams(ConfigurationItem cameraItem, ConfigurationItem driverSettings)
        {
            ConfigurationItem driverVideoStream1 = GetStream(driverSettings, 1);
            ConfigurationItem streamFolder = GetFolderItems(cameraItem, "StreamFolder");

            // Stream 1 of the driver settings is the reference stream; if the camera has no stream
            // with that display name, one is added first, so that every other stream can then be
            // removed.
            if (!streamFolder.Children.Any(s => s.DisplayName == driverVideoStream1.DisplayName))
            {
                AddStream(streamFolder);
            }

            IEnumerable<ConfigurationItem> cameraVideoStreams = streamFolder?.Children;

            // streams besides the default, which need to be removed
            IEnumerable<ConfigurationItem> obsoleteCameraVideoStreams = cameraVideoStreams?.Where(s => s.DisplayName != driverVideoStream1.DisplayName);

            // This enumeration is lazy and runs over the folder's children while RemoveStream
            // calls are made. It throws if the stream folder or its children are null, because the
            // null-conditional chain above then leaves the sequence null.
            foreach (var stream in obsoleteCameraVideoStreams)
            {
                RemoveStream(streamFolder, stream);
            }
        }

        public void EnableAnalyticsOnMetadataStream(ConfigurationItem metadataStream)
        {
            // Metadata switches take the text values "yes" and "no" and go through the same
            // validate-and-save path as the video settings.
            SetVideoStreamProperty(metadataStream, "MetadataAnalytics", "yes");
        }

        public void DisableAnalyticsOnMetadataStream(ConfigurationItem metadataStream)
        {
            SetVideoStreamProperty(metadataStream, "MetadataAnalytics", "no");
        }

        public void EnableEventsOnMetadataStream(ConfigurationItem metadataStream)
        {
            SetVideoStreamProperty(metadataStream, "MetadataEvents", "yes");
        }

        public void DisableEventsOnMetadataStream(ConfigurationItem metadataStream)
        {
            SetVideoStreamProperty(metadataStream, "MetadataEvents", "no");
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Get the item's property.
        /// </summary>
        /// <param name="configItem">item to find the property</param>
        /// <param name="propertyKey">key of property to get.</param>
        /// <returns>property item matching the given key, null if no match</returns>
        private Property GetProperty(ConfigurationItem configItem, string propertyKey)
        {
            if (configItem == null)
            {
                return null;
            }

            return configItem.Properties.FirstOrDefault(p => p.Key == propertyKey);
        }

        /// <summary>
        /// Set an item's property that always passes validation without revalidation.
        /// This only works for selectable properties where the key can be different from the value shown in UI.
        /// </summary>
        /// <param name="configItem">ConfigurationItem that has the setting being changed</param>
        /// <param name="propertyKey">property key pointed to the to value being changed</param>
        /// <param name="value">string with the new value to be set</param>
        private void SetPropertyNoServerValidation(ConfigurationItem configItem, string propertyKey, string value)
        {
            // The value is changed only on the local item. Nothing is validated or saved here, and
            // a missing key is silently ignored.
            Property prop = GetProperty(configItem, propertyKey);

            if (prop != null)
            {
                prop.Value = value;
            }
        }

        /// <summary>
        /// Gets the video stream property with the given property name.
        /// </summary>
        /// <remarks>
        /// The video stream properties are buried as a subpath of the Key and is structured differently
        /// for each driver and device. This algorithm finds the property by looking for the given property
        /// name surrounded by "/" on both sides. This should be the same for all drivers and devices.
        /// </remarks>
        /// <param name="videoStreamItem">The video stream item.</param>
        /// <param name="propertyName">The name of the property to find.</param>
        /// <returns>Property with the given property name.</returns>
        private Property GetVideoStreamProperty(ConfigurationItem videoStreamItem, string propertyName)
        {
            if (videoStreamItem == null)
            {
                return null;
            }

            // The match needs a slash on both sides, so a key holding "FPS" as part of a longer
            // segment name is not taken. The first matching key wins if several match.
            Property prop = videoStreamItem.Properties.FirstOrDefault(p => p.Key.Contains("/" + propertyName + "/"));

            return prop;
        }

        /// <summary>
        /// Set the item's property value and validates to resolve dependencies, if any
        /// </summary>
        /// <param name="configItem">ConfigurationItem that has the setting being changed</param>
        /// <param name="propertyKey">property key pointed to the to value being changed</param>
        /// <param name="newValue">string with the new value to be set</param>
        /// <exception cref="Exception">thrown if validate is not ok</exception>
        private void SetVideoStreamProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            // Unlike SetPropertyNoServerValidation, this throws when the key is missing, so each
            // setter above fails loudly on a driver that lacks the property.
            Property prop = GetVideoStreamProperty(configItem, propertyKey);

            if (prop != null)
            {
                prop.Value = newValue;

                ValidateResult videoValidationResult = ConfigurationService.ValidateItem(configItem);
                if (videoValidationResult.ValidatedOk)
                {
                    // SetItem returns a parent whose children are the saved items, so the stream
                    // is looked up again by display name to read back the value the server
                    // actually stored.
                    configItem = (ConfigurationService.SetItem(configItem).ResultItem)
                        ?.Children?.FirstOrDefault(i => i.DisplayName == configItem.DisplayName);

                    // Validation alone is not enough: a server may accept the item yet store
                    // another value. Only an exact string match with the requested value counts as
                    // success, so a value the server normalizes also throws here.
                    if (configItem == null || GetProperty(configItem, prop.Key)?.Value != newValue)
                    {
                        throw new Exception(propertyKey + " could not be set");
                    }
                }
                else
                {
                    throw new Exception(string.Format("{0} could not be set: {1}", propertyKey, videoValidationResult));
                }
            }
            else
            {
                throw new Exception("Property with key " + propertyKey + " could not be found");
            }
        }

        private void SetActiveStreamOfType(ConfigurationItem streamFolder, int selectedStreamNumber, string streamTypePropertyKey)
        {
            ConfigurationItem selectedStream = GetStream(streamFolder, selectedStreamNumber);

            // set this property with no validation, as we have proved we know the source of truth
            // which is a much cleaner and less laggy approach
            if (streamFolder?.Children != null && selectedStream != null)
            {
                // Each stream in the folder is marked local-only: the chosen stream is set to the
                // text "True" and all others to "False", so exactly one stream holds the role
                // before the single save below.
                foreach (ConfigurationItem stream in streamFolder.Children)
                {
                    string propValue = stream.DisplayName == selectedStream.DisplayName ? bool.TrueString : bool.FalseString;
                    SetPropertyNoServerValidation(stream, streamTypePropertyKey, propValue);
                }
            }

            // as new selection validation is no longer part of every selection, 
            // we do still need to validate once after the selection portion has been completed
            // to ensure the selection itself took hold
            ValidateSelectedStreams(streamFolder, selectedStream, streamTypePropertyKey);
        }

        private void ValidateSelectedStreams(ConfigurationItem configItem, ConfigurationItem stream, string streamTypePropertyKey)
        {
            ValidateResult videoValidationResult = ConfigurationService.ValidateItem(configItem);

            if (videoValidationResult.ValidatedOk)
            {
                // The check below reads the children of the item the server returns, so a save
                // that failed or did not apply the flag is reported.
                var resultItem = ConfigurationService.SetItem(configItem).ResultItem;

                ConfigurationItem selectedStream =
                   resultItem?.Children?.FirstOrDefault(s => s.DisplayName == stream.DisplayName);

                // The comparison uses bool.TrueString because the flags were written with that
                // exact text above.
                if (GetProperty(selectedStream, streamTypePropertyKey)?.Value != bool.TrueString)
                {
                    throw new Exception("New selected stream could not be set");
                }
            }
            else
            {
                throw new Exception(string.Format("New selected stream could not be set could not be set: {0}", videoValidationResult));
            }
        }

        private ConfigurationItem GetFolderItems(ConfigurationItem cameraItem, string itemType)
        {
            // This takes the first child folder of the given item type, then returns that folder's
            // first child item. It throws if no folder matches, because folder is then null.
            var folder = ConfigurationService.GetChildItems(cameraItem.Path)?.FirstOrDefault(f => f.ItemType == itemType);

            var item = ConfigurationService.GetChildItems(folder.Path)?.FirstOrDefault();
            return item;
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Video Stream Property constants for the generic driver.
    /// </summary>
    [Localizable(false)]
    internal class VideoStreamProperties
    {
        /// <summary>
        /// Codec property
        /// </summary>
        public static string Codec => "Codec";

        /// <summary>
        /// FPS property
        /// </summary>
        public static string FPS => "FPS";

        /// <summary>
        /// Max GOP Size property.
        /// </summary>
        public static string MaxGOPSize => "MaxGOPSize";

        /// <summary>
        /// Streaming Mode property.
        /// </summary>
        public static string StreamingMode => "StreamingMode";

        /// <summary>
        /// Target Bitrate property.
        /// </summary>
        public static string TargetBitrate => "TargetBitrate";

        /// <summary>
        /// Max Bitrate property.
        /// </summary>
        public static string MaxBitrate => "MaxBitrate";

        /// <summary>
        /// Retention Time property name.
        /// </summary>
        public static string RetentionTime => "RetentionTime";

        /// <summary>
        /// The compression property.
        /// </summary>
        public static string Compression => "Compression";

        /// <summary>
        /// The resolution property.
        /// </summary>
        public static string Resolution => "Resolution";

        /// <summary>
        /// The zip compression property.
        /// </summary>
        public static string ZipCompression => "ZStrength";

        /// <summary>
        /// The zip Gop Mode.
        /// </summary>
        public static string ZGopMode => "ZGopMode";

        /// <summary>
        /// Zip FPS Mode
        /// </summary>
        public static string ZFpsMode => "ZFpsMode";

        /// <summary>
        /// Zip GOP length
        /// </summary>
        public static string ZGopLength => "ZGopLength";

        /// <summary>
        /// The bitrate control mode property.
        /// </summary>
        public static string BitrateControlMode => "ControlMode";

        /// <summary>
        /// Active Live Stream
        /// </summary>
        public static string LiveStream => "LiveDefault";

        /// <summary>
        /// Active Recording Stream
        /// </summary>
        public static string RecordingStream => "Record";
    }

    /// <summary>
    /// Contract for storage settings. Retention and maximum size are passed as strings.
    /// </summary>
    internal interface IStorageConfigurationService
    {
        void AddStorage(ConfigurationItem storageFolder, string name, string description,
            string retentionTimeInMinutes, string maxSizeMb, bool signing = false);

        /// <summary>
        /// Data is moved to the new storage unless the caller passes false.
        /// </summary>
        void ChangeDeviceStorage(ConfigurationItem deviceItem, string newStoragePath, bool moveData = true);

        string GetDiskPath(ConfigurationItem storage);

        string GetIsDefault(ConfigurationItem storage);

        string GetName(ConfigurationItem storage);

        List<ConfigurationItem> GetStorageDevices(ConfigurationItem storageItem);

        void SetMaxSizeInMb(ConfigurationItem storage, string value);

        void SetName(ConfigurationItem storage, string value);

        void SetRetainMinutes(ConfigurationItem storage, string value);
    }

    internal interface IStreamConfigurationService
    {
        void SetResolution(ConfigurationItem videoStream, string value);

        void SetFramerate(ConfigurationItem videoStream, string value);

        void SetCodec(ConfigurationItem videoStream, string value);

        void SetZipMaxGopSize(ConfigurationItem videoStream, string value);

        void SetZipGopMode(ConfigurationItem videoStream, string value);

        void SetZipFpsMode(ConfigurationItem videoStream, string value);

        void SetCompression(ConfigurationItem videoStream, string value);

        void SetZipCompression(ConfigurationItem videoStream, string value);

        void SetBitrateControlMode(ConfigurationItem videoStream, string value);

        void SetLiveStream(ConfigurationItem streamFolder, int streamNumber);

        void SetRecordingStream(ConfigurationItem streamFolder, int streamNumber);

        ConfigurationItem GetStream(ConfigurationItem streamFolder, int streamNumber);

        void AddStream(ConfigurationItem streamFolder);

        void RemoveStream(ConfigurationItem streamFolder, ConfigurationItem videoStream);

        void ResetActiveStreams(ConfigurationItem cameraItem, ConfigurationItem driverSettings);

        void EnableAnalyticsOnMetadataStream(ConfigurationItem metadataStream);

        void DisableAnalyticsOnMetadataStream(ConfigurationItem metadataStream);

        void EnableEventsOnMetadataStream(ConfigurationItem metadataStream);

        void DisableEventsOnMetadataStream(ConfigurationItem metadataStream);
    }
}
