using GarlaLio.Options.SiteDesigner.Api;
using GarlaLio.Options.SiteDesigner.Services.Private;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services
{
    /// <summary>
    /// Use this service to set values for devices that will be paired with Milestone VMS hardware.
    /// </summary>
    internal class SiteDesignerStreamConfigService : ISiteDesignerStreamConfigService
    {
        private readonly IConfigApiUtilityService configApiUtilityService;
        private readonly StreamConfigurationService streamConfigService;
        private readonly IStorageConfigurationService storageConfigService;
        private readonly IDeviceConfigurationService deviceConfigService;

        public SiteDesignerStreamConfigService()
        {
            var siteId = VideoOS.Platform.Configuration.Instance.ServerFQID.ServerId;
            configApiUtilityService = new ConfigApiUtilityService();
            streamConfigService = new StreamConfigurationService(siteId);
            storageConfigService = new StorageConfigurationService(siteId);
            deviceConfigService = new DeviceConfigurationService(siteId);
        }

        /// <summary>
        /// Only devices whose hardware is enabled and whose VMS side carries a ConfigurationItem as
        /// UserData are touched; others are skipped without error.
        /// </summary>
        public void SetupStreamSettings(List<PairedDevice> pairedDevices)
        {
            foreach (var pairedDevice in pairedDevices)
            {
                if (pairedDevice.Hardware.EnableProperty.Enabled)
                {
                    var hardwareConfigItem = pairedDevice.Vms.UserData as ConfigurationItem;
                    if (hardwareConfigItem != null)
                    {
                        // Disabled sub items are listed too, so a microphone the design wants can
                        // be enabled; each step checks the enabled state it needs.
                        var hardwareSubItems = configApiUtilityService.GetSubItemsForHardware(hardwareConfigItem, false);
                        // Storage runs before stream settings, so a failure to find a sub device
                        // stops the run before any stream is changed.
                        ChangeStorage(pairedDevice, hardwareSubItems);
                        SetupStreamSettingsForHardwareSubItems(pairedDevice, hardwareSubItems);
                    }
                }
            }
        }

        [System.ComponentModel.Localizable(false)]
        private void ChangeStorage(PairedDevice pairedDevice, List<ConfigurationItem> hardwareSubItems)
        {
            // A single-sensor design applies one retention value to every sub item of the
            // hardware, including microphones and metadata.
            if (pairedDevice.Design is SdCamera sdCamera)
            {
                var retentionTimeDays = sdCamera.Recording.Storage.RetentionTimeDays;

                // The text must match a storage name in the VMS; retention of 30 days gives "Keep
                // recordings for 30 days".
                string storageRetentionText = $"Keep recordings for {retentionTimeDays.Days} days";

                foreach (var cfgItem in hardwareSubItems)
                {
                    storageConfigService.SetStorageForDevice(cfgItem, storageRetentionText, true);
                }
            }
            else if (pairedDevice.Design is SdMultiChannelCamera sdMultiChannelCamera)
            {
                // Design cameras are matched to sub items by position: design camera i goes to the
                // sub item whose Channel property equals i.
                var sdCameras = sdMultiChannelCamera.Cameras.ToList();
                for (int i = 0; i < sdMultiChannelCamera.Cameras.Count(); i++)
                {
                    // Only camera items are matched, so the channel's camera is picked whatever
                    // the folder order. A missing or non-numeric Channel property on a camera
                    // throws here.
                    var cfgItem = hardwareSubItems.Find(s => s.ItemType == "Camera" && int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == i);
                    if (cfgItem == null)
                    {
                        // This could happen if the channel didn't exist on multi channel device, the number / count is not in sync or some other unexpected case.
                        throw new System.Exception($"Could not locate subdevice {i} for {pairedDevice.Design.Name}");
                    }

                    // A disabled channel is found but given no storage.
                    if (cfgItem.EnableProperty.Enabled)
                    {
                        var retentionTimeDays = sdCameras[i].Recording.Storage.RetentionTimeDays;

                        string storageRetentionText = $"Keep recordings for {retentionTimeDays.Days} days";

                        storageConfigService.SetStorageForDevice(cfgItem, storageRetentionText, true);
                    }
                }
            }
        }

        private void SetupStreamSettingsForHardwareSubItems(PairedDevice pairedDevice, List<ConfigurationItem> hardwareSubItems)
        {
            // Nothing is changed, not even audio or metadata, unless at least one design camera
            // has video stream settings.
            if (HasStreamSettings(pairedDevice))
            {
                if (pairedDevice.Design is SdCamera sdCamera)
                {
                    // A single-sensor camera always uses channel 0.
                    SetupStreamSettingsForCamera(hardwareSubItems, sdCamera, 0);
                    SetupStreamSettingsForCameraMicrophone(hardwareSubItems, sdCamera, 0);
                    SetupStreamSettingsForCameraMetadata(hardwareSubItems, 0);
                }
                else if (pairedDevice.Design is SdMultiChannelCamera sdMultiChannelCamera)
                {
                    var sdCameras = sdMultiChannelCamera.Cameras.ToList();
                    for (int i = 0; i < sdMultiChannelCamera.Cameras.Count(); i++)
                    {
                        SetupStreamSettingsForCamera(hardwareSubItems, sdCameras[i], i);
                        SetupStreamSettingsForCameraMicrophone(hardwareSubItems, sdCameras[i], i);
                        SetupStreamSettingsForCameraMetadata(hardwareSubItems, i);
                    }
                }
            }
        }

        /// <summary>
        /// Enables Video StreamSettings (stream1 & stream2) for <paramref name="sdCamera"/> if needed and configures values if needed.
        /// </summary>
        /// <param name="hardwareSubItems">list of all subitems (including all sub folders) from the hardware item.</param>
        /// <param name="sdCamera">config to apply.</param>
        /// <param name="itemIndex">for a single sensor camera this value needs to be 0.
        /// For a multi camera this value corresponds to each sensor and needs to match the index  in the camera/channel list.</param>
        private void SetupStreamSettingsForCamera(List<ConfigurationItem> hardwareSubItems, SdCamera sdCamera, int itemIndex)
        {
            // Throws if no camera exists for the channel, for example when the design lists more
            // sensors than the hardware has.
            ConfigurationItem cameraItem = hardwareSubItems.Find(s => s.ItemType == "Camera" && int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == itemIndex);
            if (cameraItem == null)
            {
                // This could happen if the channel didn't exist on multi channel device, the stream count could not be in sync or some other unexpected case.
                throw new System.Exception($"Could not locate camera {itemIndex} for {sdCamera.Name}");
            }
            if (cameraItem.EnableProperty.Enabled)
            {
                // Motion recording settings win over continuous ones for the main stream; live
                // settings become the sub stream.
                SdRecordingModeSettings mainStreamProfile = sdCamera.Recording.Motion ?? sdCamera.Recording.Continuous;
                SdRecordingModeSettings subStreamProfile = sdCamera.Recording.Live;
                // When recording and live use the same settings, one driver stream serves both, so
                // no second stream is added.
                bool profileIsShared = mainStreamProfile != null && mainStreamProfile.Equals(subStreamProfile);

                if (sdCamera.Recording.HasVideoStreamSettings)
                {
                    var driverSettings = configApiUtilityService.GetFolderItems(cameraItem, "DeviceDriverSettingsFolder");
                    // Active streams are reset first so that streams added by an earlier run do
                    // not pile up.
                    streamConfigService.ResetActiveStreams(cameraItem, driverSettings);

                    // Note that the Stream(0) -sub profile is handled automatically with the Stream(0) profile if using just one.
                    if (profileIsShared)
                    {
                        SetStreamDriverSettings(driverSettings, sdCamera.Recording.ZipStream, subStreamProfile, 1);
                    }
                    else
                    {
                        bool streamsAreEnabled = false;

                        // setup Stream(0)
                        if (subStreamProfile != null)
                        {
                            // Driver stream 1 takes the live profile whenever one exists.
                            SetStreamDriverSettings(driverSettings, sdCamera.Recording.ZipStream, subStreamProfile, 1);
                            streamsAreEnabled = true;
                        }

                        // setup Stream(1)
                        if (mainStreamProfile != null)
                        {
                            if (streamsAreEnabled)
                            {
                                // With both profiles, driver stream 2 gets the recording profile,
                                // a second VMS stream is added and made the recording stream. The
                                // folder is read again after AddStream so the new stream is
                                // included.
                                SetStreamDriverSettings(driverSettings, sdCamera.Recording.ZipStream, mainStreamProfile, 2);
                                var streamFolder = configApiUtilityService.GetFolderItems(cameraItem, "StreamFolder");
                                streamConfigService.AddStream(streamFolder);
                                streamFolder = configApiUtilityService.GetFolderItems(cameraItem, "StreamFolder");
                                streamConfigService.SetRecordingStream(streamFolder, 2);
                            }
                            else
                            {
                                // With no live profile, the recording profile goes on driver
                                // stream 1.
                                SetStreamDriverSettings(driverSettings, sdCamera.Recording.ZipStream, mainStreamProfile, 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Note that this wont create a microphone item if it doesn't exist since they could've been hidden at setup.
        /// </summary>
        private void SetupStreamSettingsForCameraMicrophone(List<ConfigurationItem> hardwareSubItems, SdCamera sdCamera, int itemIndex)
        {
            // Microphone settings are applied only when the item is found; none is created.
            var micItem = hardwareSubItems.Find(s => s.ItemType == "Microphone" && int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == itemIndex);
            if (micItem != null)
            {
                bool liveViewEnabled = sdCamera.Recording.Audio.LiveViewEnabled;
                bool recordingEnabled = sdCamera.Recording.Audio.RecordingEnabled;

                // handle microphone enabled state
                if (micItem.EnableProperty.Enabled)
                {
                    // The microphone is disabled only when the design wants neither live audio nor
                    // recording.
                    if (!liveViewEnabled && !recordingEnabled)
                    {
                        deviceConfigService.SetEnabledProperty(micItem, false);
                    }
                }
                else if (liveViewEnabled || recordingEnabled)
                {
                    deviceConfigService.SetEnabledProperty(micItem, true);
                }

                // handle microphone audio recording property
                if (micItem.EnableProperty.Enabled && recordingEnabled)
                {
                    deviceConfigService.SetRecordingEnabled(micItem, true);
                }
            }
        }

        private void SetupStreamSettingsForCameraMetadata(List<ConfigurationItem> hardwareSubItems, int itemIndex)
        {
            var metadatas = hardwareSubItems.Find(s => s.ItemType == "Metadata" && int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == itemIndex);
            if (metadatas != null)
            {
                // Throws if the metadata item has no driver settings folder, since the folder
                // lookup dereferences it.
                var driverSettings = configApiUtilityService.GetFolderItems(metadatas, "DeviceDriverSettingsFolder");
                //This assumes stream 0 since there is only one supported metadata type (analytics metadata).
                var stream0 = driverSettings.Children.FirstOrDefault(c => c.ItemType == "Stream");
                streamConfigService.EnableAnalytics(stream0);
                streamConfigService.EnableEvents(stream0);
            }
        }

        /// <summary>
        /// videoStreamNumber is the driver stream number, 1 or 2, not a list index.
        /// </summary>
        private void SetStreamDriverSettings(ConfigurationItem driverSettings, SdZipStream sdZipStreamSettings, SdRecordingModeSettings sdRecordingModeSettings, int videoStreamNumber)
        {
            var stream = streamConfigService.GetStream(driverSettings, videoStreamNumber);
            streamConfigService.SetFrameRate(stream, sdRecordingModeSettings.Fps);
            streamConfigService.SetResolution(stream, sdRecordingModeSettings.Resolution.Horizontal, sdRecordingModeSettings.Resolution.Vertical);
            streamConfigService.SetCodec(stream, sdRecordingModeSettings.VideoEncoding);
            streamConfigService.SetCompression(stream, sdRecordingModeSettings.Compression);
            // The bitrate mode is passed as the text of AverageBitrate, so its ToString must give
            // a value the driver accepts.
            streamConfigService.SetBitrateControlMode(stream, sdRecordingModeSettings.AverageBitrate.ToString());
            streamConfigService.SetZipFpsMode(stream, sdZipStreamSettings.FpsMode);
            streamConfigService.SetZipGopMode(stream, sdZipStreamSettings.GopMode);
            streamConfigService.SetZipMaxGopSize(stream, sdZipStreamSettings.GopMax);
            streamConfigService.SetZipCompression(stream, sdZipStreamSettings.ZipStrength);
        }

        /// <summary>
        /// For a multi-channel camera one sensor with video settings is enough to return true.
        /// </summary>
        private bool HasStreamSettings(PairedDevice pairedDevice)
        {
            var design = pairedDevice.Design;
            if (design is SdCamera cam)
            {
                if (cam.Recording.HasVideoStreamSettings)
                {
                    return true;
                }
            }
            else if (design is SdMultiChannelCamera multiCam)
            {
                if (multiCam.Cameras.Any(c => c.Recording.HasVideoStreamSettings))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
