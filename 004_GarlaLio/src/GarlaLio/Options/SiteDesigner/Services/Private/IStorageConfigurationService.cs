/*
 * Storage operations on Configuration API items: creating a storage under a folder, assigning a
 * device's storage by name, and reading or changing a storage's name, path, default flag, devices
 * and retention.
 */
using System.Collections.Generic;
using System;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform.Login;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IStorageConfigurationService
    {
        /// <summary>
        /// Retention and size are passed as strings, with retention in minutes. Signing is off
        /// unless requested.
        /// </summary>
        void AddStorage(ConfigurationItem storageFolder, string name, string description, string retentionTimeInMinutes, string maxSizeMb, bool signing = false);
        void SetStorageForDevice(ConfigurationItem deviceItem, string newStorageName, bool moveData = true);
        string GetDiskPath(ConfigurationItem storage);
        bool GetIsDefault(ConfigurationItem storage);
        string GetName(ConfigurationItem storage);
        List<ConfigurationItem> GetStorageDevices(ConfigurationItem storageItem);
        void SetName(ConfigurationItem storage, string value);
        /// <summary>
        /// Takes a TimeSpan, whereas AddStorage takes retention as a string of minutes.
        /// </summary>
        void SetRetainMinutes(ConfigurationItem storage, TimeSpan value);
    }
}
