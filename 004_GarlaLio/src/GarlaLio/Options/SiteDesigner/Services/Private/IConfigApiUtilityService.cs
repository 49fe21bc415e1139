/*
 * Helpers over the VideoOS Configuration API item tree: listing recording servers, time profiles
 * and a server's storages, finding folders and hardware sub-items, and reading or writing item
 * properties by key.
 */
using System.Collections.Generic;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IConfigApiUtilityService
    {
        List<ConfigurationItem> GetAllRecordingServers();
        List<ConfigurationItem> GetAllTimeProfiles();
        ConfigurationItem GetFolderItems(ConfigurationItem cameraItem, string folderItemType);
        List<ConfigurationItem> GetRecordingServerStorages(ConfigurationItem recordingServer);
        ConfigurationItem GetServerSubFolderByItemType(string itemType);
        List<ConfigurationItem> GetSubItemsForHardware(ConfigurationItem hardware, bool getOnlyEnabledDevices, string itemType = null);
        void SetProperty(ConfigurationItem configItem, string propertyKey, string newValue);
        /// <summary>
        /// Follows the Try pattern: it returns whether the key was found and passes the property
        /// back through the out parameter.
        /// </summary>
        bool TryGetProperty(ConfigurationItem configItem, string propertyKey, out Property property);
    }
}
