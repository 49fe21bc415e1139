/*
 * Manages recording storages: it renames them, changes their retention and maximum size, reads
 * their name, disk path and default flag, creates storages, lists the devices using a storage, and
 * moves a device to another storage. Property edits follow a validate, save and read-back step.
 * Create, list and move each call a named server method twice through the base class, setting
 * parameters on the first result before the second call, and succeed only when the final State
 * property is "Success".
 */
namespace GarlaLio.Options.SiteDesigner.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Telvonex.OptimizerCommon.Administration;

    using VideoOS.ConfigurationAPI;
    using VideoOS.Platform;

    /// <inheritdoc />
    /// <summary>
    /// This StorageConfigurationService class is implementing ConfigurationService base class.
    /// </summary>
    [Localizable(false)]
    internal class StorageConfigurationService : BaseConfigurationService, IStorageConfigurationService
    {
        /// <summary>
        /// This name and the other Method fields are passed unchanged as the method identifier to
        /// InvokeMethod.
        /// </summary>
        public static readonly string GetStorageDevicesMethod = "GetDevicesUsingStorage";

        public static readonly string AddStorageMethod = "AddStorage";

        /// <summary>
        /// Built on the machine running this code from the current user's Documents folder plus a
        /// fixed subfolder, and used as the disk path of every storage AddStorage creates.
        /// </summary>
        public static readonly string StorageDefaultPath = string.Concat(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            @"\Milestone\MediaDatabase");

        public static readonly string ChangeDeviceStorageMethod = "ChangeDeviceRecordingStorage";

        /// <summary>
        /// Parameter keys that ChangeDeviceStorage sets on the first-pass item: the target storage
        /// path and the moveData flag.
        /// </summary>
        public static readonly string StorageItemPath = "ItemSelection";

        public static readonly string StorageMoveDataBool = "moveData";

        /// <inheritdoc/>
        public StorageConfigurationService(ServerId siteId)
            : base(siteId)
        {
        }

        public void SetName(ConfigurationItem storage, string value)
        {
            SetStorageProperty(storage, StorageProperties.Name, value);
        }

        public void SetRetainMinutes(ConfigurationItem storage, string value)
        {
            SetStorageProperty(storage, StorageProperties.RetainMinutes, value);
        }

        public void SetMaxSizeInMb(ConfigurationItem storage, string value)
        {
            SetStorageProperty(storage, StorageProperties.MaxSizeInMb, value);
        }

        public string GetName(ConfigurationItem storage)
        {
            return ConfigApiUtilityService.GetProperty(storage, StorageProperties.Name).Value;
        }

        public string GetDiskPath(ConfigurationItem storage)
        {
            return ConfigApiUtilityService.GetProperty(storage, StorageProperties.DiskPath).Value;
        }

        /// <summary>
        /// Unlike GetName and GetDiskPath, this uses ?. and returns null when the item has no
        /// IsDefault property.
        /// </summary>
        public string GetIsDefault(ConfigurationItem storage)
        {
            return ConfigApiUtilityService.GetProperty(storage, StorageProperties.IsDefault)?.Value;
        }

        public void AddStorage(ConfigurationItem storageFolder, string name, string description, string retentionTimeInMinutes, string maxSizeMb, bool signing = false)
        {
            // Pre Invoke
            var firstPassItem = InvokeMethod(ServiceSiteId, storageFolder, AddStorageMethod, true);
            // Every parameter is sent as a string: retention in minutes and size in megabytes as
            // the caller gives them, and signing as "True" or "False".
            SetParameter(firstPassItem, StorageProperties.Name, name);
            SetParameter(firstPassItem, StorageProperties.Description, description);
            // The disk path is always the fixed default, not a caller choice.
            SetParameter(firstPassItem, StorageProperties.DiskPath, StorageDefaultPath);
            SetParameter(firstPassItem, StorageProperties.RetainMinutes, retentionTimeInMinutes);
            SetParameter(firstPassItem, StorageProperties.MaxSizeInMb, maxSizeMb);
            SetParameter(firstPassItem, StorageProperties.IsSigning, signing.ToString());

            // Second invoke
            var secondPassItem = InvokeMethod(ServiceSiteId, firstPassItem, AddStorageMethod, false);

            // A missing State property counts as failure, the same as any value other than
            // "Success", and the exception text includes the second-pass item.
            var resultProperty = secondPassItem.Properties.FirstOrDefault(p => p.Key == "State");
            if (resultProperty == null || resultProperty.Value != "Success")
            {
                throw new Exception($"Failed to add storage: {secondPassItem}");
            }
        }

        public List<ConfigurationItem> GetStorageDevices(ConfigurationItem storageItem)
        {
            var firstPassItem = InvokeMethod(ServiceSiteId, storageItem, GetStorageDevicesMethod, true);
            var result = InvokeMethod(ServiceSiteId, firstPassItem, GetStorageDevicesMethod, false);
            var resultProperty = result.Properties.FirstOrDefault(p => p.Key == "State");
            if (resultProperty != null && resultProperty.Value == "Success")
            {
                // A successful result without children yields an empty list rather than null.
                return result.Children?.ToList() ?? new List<ConfigurationItem>();
            }
            else
            {
                throw new Exception($"Failed to devices using the storage: {result}");
            }
        }

        public void ChangeDeviceStorage(ConfigurationItem deviceItem, string newStoragePath, bool moveData = true)
        {
            // Pre Invoke
            var firstPassItem = InvokeMethod(ServiceSiteId, deviceItem, ChangeDeviceStorageMethod, true);

            // Set Parameters
            SetParameter(firstPassItem, StorageItemPath, newStoragePath);
            // moveData defaults to true, so callers that omit it send "True".
            SetParameter(firstPassItem, StorageMoveDataBool, moveData.ToString());

            // Second invoke
            var result = InvokeMethod(ServiceSiteId, firstPassItem, ChangeDeviceStorageMethod, false);

            var resultProperty = result.Properties.FirstOrDefault(p => p.Key == "State");
            if (resultProperty == null || resultProperty.Value != "Success")
            {
                throw new Exception($"Failed to change device storage: {result}");
            }
        }

        private void SetStorageProperty(ConfigurationItem storageItem, string key, string newValue)
        {
            var prop = ConfigApiUtilityService.GetProperty(storageItem, key);
            // The value is changed on the caller's item before validation and stays changed if
            // this method throws.
            prop.Value = newValue;

            var validationResult = ConfigurationService.ValidateItem(storageItem);

            if (validationResult.ValidatedOk)
            {
                storageItem = ConfigurationService.SetItem(storageItem).ResultItem;
                // Re-reads the value from the item the server returned, so the comparison reflects
                // what was saved; the error messages use the property's display name, not its key.
                prop = ConfigApiUtilityService.GetProperty(storageItem, key);

                if (prop.Value != newValue)
                {
                    throw new Exception($"{prop.DisplayName} could not be set");
                }
            }
            else
            {
                throw new Exception($"{$"{prop.DisplayName} could not be set: "}{validationResult}");
            }
        }
    }
}
