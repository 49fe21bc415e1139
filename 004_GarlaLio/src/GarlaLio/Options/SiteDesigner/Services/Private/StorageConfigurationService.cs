/*
 * Reads and changes storage configuration on a site. It covers property access on a storage item,
 * adding a storage under a recording server, listing the devices that use a storage, and moving a
 * device to another storage. Reads and writes on an existing item go through a
 * ConfigApiUtilityService created in the constructor. Adding and the two device operations use the
 * base class's invoke pattern: a first invocation returns an item, parameters are set on it, and a
 * final invocation's State property decides success. Any other outcome throws an exception.
 */
using System;
using System.Collections.Generic;
using static System.Environment;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.Platform;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    [Localizable(false)]
    class StorageConfigurationService : BaseConfigurationService, IStorageConfigurationService
    {
        public static readonly string GetStorageDevicesMethod = "GetDevicesUsingStorage";
        public static readonly string AddStorageMethod = "AddStorage";
        /// <summary>
        /// A fixed disk path built from the current user's Personal folder; every storage added
        /// here gets it, because AddStorage takes no path argument.
        /// </summary>
        public static readonly string StorageDefaultPath = $"{Environment.GetFolderPath(SpecialFolder.Personal)}\\Milestone\\MediaDatabase";
        public static readonly string ChangeDeviceStorageMethod = "ChangeDeviceRecordingStorage";
        /// <summary>
        /// Parameter key that receives the new storage name in SetStorageForDevice.
        /// </summary>
        public static readonly string StorageItemPath = "ItemSelection";
        public static readonly string StorageMoveDataBool = "moveData";
        private readonly IConfigApiUtilityService configApiUtilityService;
        

        public StorageConfigurationService(ServerId siteId) : base(siteId)
        {
            configApiUtilityService = new ConfigApiUtilityService();
        }

        public void SetName(ConfigurationItem storage, string value)
        {
            configApiUtilityService.SetProperty(storage, StorageProperties.Name, value);
        }

        public void SetRetainMinutes(ConfigurationItem storage, TimeSpan value)
        {
            // Minutes are written as TotalMinutes text in the current culture, so 2 days becomes
            // "2880" and 90 seconds becomes 1.5 with the culture's decimal separator.
            configApiUtilityService.SetProperty(storage, StorageProperties.RetainMinutes, value.TotalMinutes.ToString());
        }

        public string GetName(ConfigurationItem storage)
        {
            return GetStringValueFromKey(storage, StorageProperties.Name);
        }

        /// <summary>
        /// Returns null when the item has no DiskPath property, instead of throwing.
        /// </summary>
        public string GetDiskPath(ConfigurationItem storage)
        {
            if (!configApiUtilityService.TryGetProperty(storage, StorageProperties.DiskPath, out var prop))
            {
                return null;

            }
            return prop.Value;
        }

        /// <summary>
        /// When IsDefault is missing, null reaches bool.Parse, which throws ArgumentNullException.
        /// A value that is not Boolean text throws FormatException.
        /// </summary>
        public bool GetIsDefault(ConfigurationItem storage)
        {
            return bool.Parse(configApiUtilityService.TryGetProperty(
                storage,
                StorageProperties.IsDefault,
                out var dbdiskPath
            )? dbdiskPath.Value : null
            );
        }

        /// <summary>
        /// The storage is added to the StorageFolder child of recordingServerItem. Retention and
        /// size are passed through as strings, and signing is written as "True" or "False".
        /// </summary>
        public void AddStorage(ConfigurationItem recordingServerItem, string name, string description, string retentionTimeInMinutes, string maxSizeMb, bool signing = false)
        {
            var storageFolderItem = GetStorageFolder(recordingServerItem);
            var methodInfo = InvokeMethod(ServiceSiteId, storageFolderItem, AddStorageMethod, true);
            SetParameter(methodInfo, StorageProperties.Name, name);
            SetParameter(methodInfo, StorageProperties.Description, description);
            SetParameter(methodInfo, StorageProperties.DiskPath, StorageDefaultPath);
            SetParameter(methodInfo, StorageProperties.RetainMinutes, retentionTimeInMinutes);
            SetParameter(methodInfo, StorageProperties.MaxSizeInMb, maxSizeMb);
            SetParameter(methodInfo, StorageProperties.IsSigning, signing.ToString());

            var outputItem = InvokeMethod(ServiceSiteId, methodInfo, AddStorageMethod, false);
            var state = outputItem.Properties.FirstOrDefault(p => p.Key == "State");
            if (state == null || state.Value != "Success")
            {
                throw new Exception($"Failed to add storage: {outputItem}");
            }
        }

        /// <summary>
        /// Returns the children only when State is "Success" and Children is non-null; an empty
        /// child list still counts as success, and any other outcome throws.
        /// </summary>
        public List<ConfigurationItem> GetStorageDevices(ConfigurationItem storageItem)
        {
            var methodInfo = InvokeMethod(ServiceSiteId, storageItem, GetStorageDevicesMethod, true);
            var outputItem = InvokeMethod(ServiceSiteId, methodInfo, GetStorageDevicesMethod, false);
            var state = outputItem.Properties.FirstOrDefault(p => p.Key == "State");
            if (state != null && state.Value == "Success" && (outputItem.Children != null))
            {
                return outputItem.Children?.ToList();
            }

            throw new Exception($"Failed to devices using the storage: {outputItem}");

        }

        public void SetStorageForDevice(ConfigurationItem deviceItem, string newStorageName, bool moveData = true)
        {
            var methodInfo = InvokeMethod(ServiceSiteId, deviceItem, ChangeDeviceStorageMethod, true);
            SetParameter(methodInfo, StorageItemPath, newStorageName);
            SetParameter(methodInfo, StorageMoveDataBool, moveData.ToString());
            // This final invocation also receives a five-second TimeSpan, and here both "Success"
            // and "Completed" count as success.
            var outputItem = InvokeMethod(ServiceSiteId, methodInfo, ChangeDeviceStorageMethod, false, TimeSpan.FromSeconds(5));
            var state = outputItem.Properties.FirstOrDefault(p => p.Key == "State");
            if (state == null || (state.Value != "Success" && state.Value != "Completed"))
            {
                throw new Exception($"Failed to change device storage: {outputItem}");
            }
        }

        /// <summary>
        /// Returns null if the item is null, is not of type RecordingServer, or has no
        /// StorageFolder child; if there are several, the first StorageFolder child is used.
        /// </summary>
        private ConfigurationItem GetStorageFolder(ConfigurationItem recordingServer)
        {
            ConfigurationItem storageFolder = null;

            if (recordingServer != null && recordingServer.ItemType == "RecordingServer")

            {
                // Get all child items of the Recording Server
                var recordingServerFolderItems = ConfigurationService.GetChildItems(recordingServer.Path)?.ToList();

                // Find the child item of type 'StorageFolder'
                storageFolder = recordingServerFolderItems?.FirstOrDefault(c =>
                    c.ItemType == "StorageFolder");
            }

            return storageFolder;
        }
    }
}
