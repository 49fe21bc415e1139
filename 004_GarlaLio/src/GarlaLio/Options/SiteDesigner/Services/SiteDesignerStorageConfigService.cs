using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GarlaLio.Options.SiteDesigner.Api;
using GarlaLio.Options.SiteDesigner.Services.Private;
using GarlaLio.Properties;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services
{
    /// <summary>
    /// Creates storage areas on each recording server to match the retention times of that server's
    /// paired cameras.
    /// </summary>
    internal class SiteDesignerStorageConfigService : ISiteDesignerStorageConfigService
    {
        #region Private fields

        /// <summary>
        /// Matches a recording server path with a GUID in brackets, so it can be compared with the
        /// recording server item's Path.
        /// </summary>
        [Localizable(false)] private static readonly string RecordingServerPathRegex =
            @"RecordingServer\[\w{8}-\w{4}-\w{4}-\w{4}-\w{12}\]";

        #endregion

        private readonly ConfigApiUtilityService configApiUtilityService;
        private readonly StorageConfigurationService storageConfigService;

        public SiteDesignerStorageConfigService()
        {
            var serverId = Configuration.Instance.ServerFQID.ServerId;
            configApiUtilityService = new ConfigApiUtilityService();
            storageConfigService = new StorageConfigurationService(serverId);
        }

        /// <summary>
        /// Automatically configure all available recording servers to get the correct retention durations from the Site designer.
        /// If there's only 1 camera with a given retention duration, it will modify the existing storage to get that retention time.
        /// If there is a need for more storage areas for the amount of diff retention times, it will create storage names for each diff length.
        /// </summary>
        /// <param name="pairedDevices">Currently selected and paired devices in the view</param>
        [Localizable(false)]
        public void StartStorageSetup(List<PairedDevice> pairedDevices)
        {
            var recordingServers = configApiUtilityService.GetAllRecordingServers();
            foreach (var recordingServer in recordingServers)
            {
                // Filter the devices whose hardware is on this recording server
                var devicesForRecordingServer = pairedDevices.Where(d => GetIfHardwareIsOnRecordingServer(d.Hardware, recordingServer)).ToList();
                var storages = configApiUtilityService.GetRecordingServerStorages(recordingServer);
                // Takes the first storage flagged as default; null when none is flagged.
                var defaultStorage = storages.FirstOrDefault(s => storageConfigService.GetIsDefault(s));
                var uniqueRetentionTimes = GetUniqueRetentionTimes(devicesForRecordingServer);
                // A default storage with any storage devices counts as user modified and is left
                // as it is.
                var hasUserModifiedStorages = storageConfigService.GetStorageDevices(defaultStorage).Any();
                // The default storage is renamed and retimed only when it is unmodified and every
                // camera on the server shares one retention time.
                if (!hasUserModifiedStorages && uniqueRetentionTimes.Count == 1)
                {
                    // Get retention times from unique retention lookup
                    ModifyExistingStorage(defaultStorage, uniqueRetentionTimes.First().Key);
                }
                else
                {
                    // Create new storages and set their retention times
                    foreach (var uniqueRetentionTime in uniqueRetentionTimes)
                    {
                        // Create new storage area with retention time that modified camera uses
                        var newStorageName = string.Format("Keep recordings for {0} days", uniqueRetentionTime.Key.Days);
                        // An existing storage with the same name is kept as it is and its
                        // retention is not updated.
                        if (storages.FirstOrDefault(s => storageConfigService.GetName(s) == newStorageName) != null)
                        {
                            continue;
                        }

                        storageConfigService.AddStorage(recordingServer, newStorageName, Resources.SiteDesignerStorageDescription,
                            uniqueRetentionTime.Key.TotalMinutes.ToString(),
                            GetStorageDiskSizeMb(storageConfigService.GetDiskPath(defaultStorage)).ToString(), false);
                    }
                }
            }
        }

        private void ModifyExistingStorage(ConfigurationItem storage, TimeSpan timeSpan)
        {
            var newStorageName = string.Format("Keep recordings for {0} days", timeSpan.Days);
            storageConfigService.SetName(storage, newStorageName);
            storageConfigService.SetRetainMinutes(storage, timeSpan);
        }

        /// <summary>
        /// Groups cameras by retention time; the lookup keys are the distinct retention times on
        /// this server.
        /// </summary>
        private ILookup<TimeSpan, List<SdCamera>> GetUniqueRetentionTimes(List<PairedDevice> pairedDevices)
        {
            var sdCameras = new List<SdCamera>();
            foreach (var pairedDevice in pairedDevices)
            {
                if (pairedDevice.Design is SdCamera sdCamera)
                {
                    sdCameras.Add(sdCamera);
                    continue;
                }

                if (pairedDevice.Design is SdMultiChannelCamera sdMultiChannelCamera)
                {
                    sdCameras.AddRange(sdMultiChannelCamera.Cameras);
                }
            }

            return sdCameras.GroupBy(c => c.Recording.Storage.RetentionTimeDays).ToLookup(g => g.Key,
                g => g.ToList());
        }

        private bool GetIfHardwareIsOnRecordingServer(ConfigurationItem hardware,
            ConfigurationItem recordingServerToCheck)
        {
            var match = Regex.Match(hardware.ParentPath, RecordingServerPathRegex);
            // Path strings must match exactly, including the case of the GUID.
            return match.Success && match.Value == recordingServerToCheck.Path;
        }

        private int GetStorageDiskSizeMb(string storageDiskPath)
        {
            // Matches drives by the first character of the path only, so it assumes a drive-letter
            // path such as "D:\...".
            var driveinfo = DriveInfo.GetDrives().FirstOrDefault(d => d.Name.First() == storageDiskPath.First());
            if (driveinfo == null)
            {
                throw new Exception("Could not get storage size");
            }

            // Uses decimal megabytes: 500,000,000,000 bytes gives 500000; the int cast limits the
            // size to about 2.1 PB.
            return (int)(driveinfo.TotalSize / 1000000);
        }
    }
}
