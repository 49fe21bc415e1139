using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    /// <summary>
    /// <para>
    /// Additional logic on top of SDK client. 
    /// </para>
    /// <para>
    /// This service redefines existing SDK ConfigApiClient, but the existing one seems only available with explicit login.
    /// SiteDesignerStreamConfigService is called after a login but not directly so we cant use the explicit login that ConfigApiClient needs.
    /// Hence this service that defines its own client. This concept can be used to include more logic as needed.
    /// </para>
    /// </summary>
    internal class ConfigApiUtilityService : IConfigApiUtilityService
    {
        /// <summary>
        /// <para>
        /// Shared ConfigApiClient ensures that we dont have unnecessary amount of clients. Not really needed since
        /// ConfigApiClient is more of a helper class with static methods. More of an internal caching service that could be reused.
        /// </para>
        /// <para>
        /// This "cache" will be destroyed when plugin is unregistered.
        /// </para>
        /// </summary>
        private static Telvonex.OptimizerCommon.Administration.MipSdk.ConfigApiClient client;

        public ConfigApiUtilityService()
        {
            // The client is shared by all instances and built once, against the master site's
            // server, on first construction.
            if (client == null)
            {
                client = new Telvonex.OptimizerCommon.Administration.MipSdk.ConfigApiClient
                {
                    ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
                };

                client.Initialize();
            }
        }

        public bool TryGetProperty(ConfigurationItem configItem, string propertyKey, out Property property)
        {
            property = configItem.Properties.FirstOrDefault(p => p.Key == propertyKey);
            return (property != null);
        }

        /// <summary>
        /// Items come back grouped by folder and sorted by Channel within each folder, so the same
        /// channel can appear once per folder type.
        /// </summary>
        public List<ConfigurationItem> GetSubItemsForHardware(ConfigurationItem hardware, bool getOnlyEnabledDevices, string itemType = null)
        {
            var hardwareSubItems = new List<ConfigurationItem>();

            if (hardware != null)
            {
                // get subfolders (camera-folder, audio-folder, event-folder, metadata-folder or other)
                var subFolders = client.GetChildItems(hardware.Path);
                // first lets remove non-supported item types
                var validSubFolders = subFolders?.Where(df => IsValidSubItemType(df, true));
                if (validSubFolders != null)
                {
                    foreach (var subFolder in validSubFolders)
                    {
                        if (subFolder != null)
                        {
                            // get sub items per folder
                            var subFolderItems = client.GetChildItems(subFolder.Path);
                            if (subFolderItems != null && subFolderItems.Any())
                            {
                                var fullList = new System.Collections.Generic.List<ConfigurationItem>();
                                if (getOnlyEnabledDevices)
                                {
                                    fullList.AddRange(subFolderItems.Where(d => d.EnableProperty.Enabled));
                                }
                                else
                                {
                                    fullList.AddRange(subFolderItems);
                                }
                                // Every returned item must have a numeric Channel property, or
                                // int.Parse throws and the whole call fails.
                                var sortedItems = fullList.OrderBy(d => int.Parse(d.Properties.FirstOrDefault(p => p.Key == "Channel").Value));

                                // add device sub items that matches the device type criteria (or filtering)
                                // add all sub items if not filtering.
                                hardwareSubItems.AddRange(!string.IsNullOrEmpty(itemType) ? sortedItems.Where(sci => sci.ItemType == itemType) : sortedItems);
                            }
                        }
                    }
                }
            }
            return hardwareSubItems;
        }

        /// <summary>
        /// If validation of the change fails it will throw an <see cref="System.Exception"/>.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void SetProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            // Throws when the property is missing, validation fails, or the saved item does not
            // carry the new value.
            if (TryGetProperty(configItem, propertyKey, out var property))
            {
                property.Value = newValue;
                var validateResult = client.ValidateItem(configItem);
                if (validateResult.ValidatedOk)
                {
                    var resultItem = client.SetItem(configItem);
                    // The server's returned item replaces the local one so the check reads the
                    // value actually saved.
                    configItem = resultItem.ResultItem;
                    if (!TryGetProperty(configItem, propertyKey, out property) || property.Value != newValue)
                    {
                        throw new System.Exception($"{ property?.DisplayName ?? propertyKey } could not be set"); 
                    }
                }
                else
                {
                    throw new ConfigApiException($"{propertyKey} could not be validated: {validateResult}");
                }
            }
            else
            {
                throw new System.Exception($"{propertyKey} could not be set");
            }
        }

        /// <summary>
        /// Gets the first folder item from <paramref name="parentItem"/>'s children, then gets the first folder item, from that folder's children and returns it.
        /// </summary>
        /// <returns>First folder item from the <paramref name="parentItem"/>'s children, e.g. driver settings folder item from the hardware item</returns>
        public ConfigurationItem GetFolderItems(ConfigurationItem parentItem, string folderItemType)
        {
            var children = client.GetChildItems(parentItem.Path);
            var folderItem = children?.FirstOrDefault(f => f.ItemType == folderItemType);
            // Throws if no child of the given type exists, because folderItem is then null.
            var childrenToFolderItem = client.GetChildItems(folderItem.Path);
            return childrenToFolderItem?.FirstOrDefault();
        }

        public List<ConfigurationItem> GetAllRecordingServers()
        {
            var rootItem = client.GetItem("/");
            if (rootItem == null)
            {
                throw new System.Exception("Recording servers could not be found");
            }

            var serverFolder = client.GetChildItems(rootItem.Path).FirstOrDefault(c => c.ItemType == "RecordingServerFolder");
            // Assumes a RecordingServerFolder exists under the root item.
            var recordingServers = client.GetChildItems(serverFolder.Path);

            return recordingServers.ToList();
        }
        public List<ConfigurationItem> GetRecordingServerStorages(ConfigurationItem recordingServer)
        {
            if (recordingServer == null || recordingServer.ItemType != "RecordingServer")
            {
                throw new System.Exception("Invalid config item");
            }

            var subItems = client.GetChildItems(recordingServer.Path);
            // Assumes the recording server has a StorageFolder child.
            var storageFolder = subItems.ToList().FirstOrDefault(c => c.ItemType == "StorageFolder");
            var storages = client.GetChildItems(storageFolder.Path);

            return storages.ToList();
        }

        public ConfigurationItem GetServerSubFolderByItemType(string itemType)
        {
            var rootItem = client.GetItem("/");
            if (rootItem == null)
            {
                throw new System.Exception("Server item not found");
            }

            return client.GetChildItems(rootItem.Path).FirstOrDefault(c => c.ItemType == itemType);
        }

        /// <summary>
        /// Can be empty list if no TimeProfiles exist.
        /// </summary>
        public List<ConfigurationItem> GetAllTimeProfiles()
        {
            var list = new List<ConfigurationItem>();
            var timeProfileFolder = GetServerSubFolderByItemType("TimeProfileFolder");

            // Returns null if empty so we need null coalesce.
            return client.GetChildItems(timeProfileFolder.Path)?.ToList() ?? list;
        }

        /// <summary>
        /// Example: A config item with type Folder can have children of type CameraFolder, SpeakerFolder, MicrophoneFolder, InputEventFolder, MetadataFolder. 
        /// </summary>
        private bool IsValidSubItemType(ConfigurationItem configItem, bool isFolder)
        {
            if (configItem != null)
            {
                if (isFolder)
                {
                    // Item type comparisons are exact and case-sensitive.
                    if (configItem.ItemType.Equals("CameraFolder") ||
                        configItem.ItemType.Equals("SpeakerFolder") ||
                        configItem.ItemType.Equals("MicrophoneFolder") ||
                        configItem.ItemType.Equals("InputEventFolder") ||
                        configItem.ItemType.Equals("MetadataFolder"))
                    {
                        return true;
                    }
                }
                else
                {
                    if (configItem.ItemType.Equals("Camera") ||
                        configItem.ItemType.Equals("Speaker") ||
                        configItem.ItemType.Equals("Microphone") ||
                        configItem.ItemType.Equals("Metadata"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
