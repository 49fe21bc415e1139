/*
 * Wraps one shared Milestone Configuration API client, pointed at the master site's server, to
 * read and write configuration item properties and walk the configuration tree. The client is
 * static: the first constructed instance creates and initializes it, and every later instance and
 * method reuses it, so one instance must be constructed before any query. Device lookups go from
 * hardware to its device folders to channel-ordered devices. Storage lookups go from the root item
 * to the recording server folder, then to each server's storage folder.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal class ConfigApiHelperService
    {
        /// <summary>
        /// Shared by all instances and set only once by the constructor; every method that queries
        /// the server depends on it.
        /// </summary>
        static ConfigApiClient client;

        public ConfigApiHelperService()
        {
            // Only the first instance builds and initializes the client; later instances skip this
            // block and reuse it.
            if (client == null)
            {
                client = new ConfigApiClient
                {
                    ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
                };

                client.Initialize();
            }
        }

        public Property GetProperty(ConfigurationItem configItem, string propertyKey)
        {
            // Returns null when no property has the key; with duplicate keys the first match wins.
            return configItem.Properties.FirstOrDefault((Property p) => p.Key == propertyKey);
        }

        /// <summary>
        /// Changes only the local item object and sends nothing to the server; an unknown key is
        /// silently ignored.
        /// </summary>
        public void SetPropertyNoServerValidation(ConfigurationItem configItem, string propertyKey, string value)
        {
            Property property = this.GetProperty(configItem, propertyKey);
            if (property != null)
            {
                property.Value = value;
            }
        }

        [Localizable(false)]
        public List<ConfigurationItem> GetSubItemsForHardware(
            ConfigurationItem hardware,
            bool getOnlyEnabledDevices,
            string itemType = null)
        {
            // Walks two levels: children of the hardware filtered to folder types, then each
            // folder's children, which are appended folder by folder.
            List<ConfigurationItem> sss = new List<ConfigurationItem>();

            if (hardware != null)
            {
                ConfigurationItem[] queryHardware = client.GetChildItems(hardware.Path);

                if (queryHardware != null)
                {
                    // Only the five folder item types accepted by IsValidSubItemType with isFolder
                    // true are searched; other children of the hardware are skipped.
                    foreach (ConfigurationItem subItem in queryHardware.Where(df => IsValidSubItemType(df, true)))
                    {
                        if (subItem != null)
                        {
                            ConfigurationItem[] queryDevice = client.GetChildItems(subItem.Path);

                            if (queryDevice.Any())
                            {
                                List<ConfigurationItem> deviceItems = new List<ConfigurationItem>();

                                // Both branches drop devices that lack a Channel property; the
                                // first also drops disabled devices.
                                if (getOnlyEnabledDevices)
                                    deviceItems.AddRange(queryDevice.Where((ConfigurationItem d) => d.EnableProperty.Enabled && d.Properties.FirstOrDefault((Property p) => p.Key == "Channel") != null));
                                else
                                    deviceItems.AddRange(queryDevice.Where((ConfigurationItem d) => d.Properties.FirstOrDefault((Property p) => p.Key == "Channel") != null));

                                // Channels are compared as integers, so channel 10 sorts after
                                // channel 2, unlike string order. Sorting is per folder, so a
                                // camera folder with channels 0,1 followed by a microphone folder
                                // with channel 0 yields 0,1,0.
                                var ordered = deviceItems.OrderBy((ConfigurationItem d) => int.Parse(d.Properties.FirstOrDefault((Property p) => p.Key == "Channel")?.Value));

                                // The type filter runs after sorting; a null or empty itemType
                                // keeps every type.
                                sss.AddRange(string.IsNullOrEmpty(itemType) ? ordered : ordered.Where((ConfigurationItem sci) => sci.ItemType == itemType));
                            }
                        }
                    }
                }
            }

            return sss;
        }

        public string GetPropertyValue(ConfigurationItem configItem, string propertyKey)
        {
            // Unlike GetProperty, this reads Value directly from the lookup result.
            return configItem.Properties.FirstOrDefault((Property p) => p.Key == propertyKey).Value;
        }

        [Localizable(false)]
        public void SetProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            // The value is changed locally first so the server validates the item with the new
            // value included.
            configItem.Properties.FirstOrDefault((Property p) => p.Key == propertyKey).Value = newValue;
            ValidateResult validateResult = client.ValidateItem(configItem);

            if (validateResult.ValidatedOk)
            {
                // Reassigned to the item the server returns, so the check below reads the value as
                // stored rather than as requested.
                configItem = client.SetItem(configItem).ResultItem;

                // A value that validated but came back different is still reported as a failure.
                if (GetPropertyValue(configItem, propertyKey) != newValue)
                {
                    throw new Exception(propertyKey + " could not be set");
                }
            }
            else
            {
                throw new Exception(string.Format("{0} could not be set: {1}", propertyKey, 0));
            }
        }

        /// <summary>
        /// String comparisons are case-sensitive. A null item, or a type in neither list, returns
        /// false. The device list has no counterpart to InputEventFolder.
        /// </summary>
        public bool IsValidSubItemType(ConfigurationItem configItem, bool isFolder)
        {
            if (configItem != null)
            {
                if (isFolder)
                {
                    if (configItem.ItemType.Equals(@"CameraFolder") || configItem.ItemType.Equals(@"SpeakerFolder") || configItem.ItemType.Equals(@"MicrophoneFolder") || configItem.ItemType.Equals(@"InputEventFolder") || configItem.ItemType.Equals(@"MetadataFolder"))
                    {
                        return true;
                    }
                }
                else
                {
                    if (configItem.ItemType.Equals(@"Camera") || configItem.ItemType.Equals(@"Speaker") || configItem.ItemType.Equals(@"Microphone") || configItem.ItemType.Equals(@"Metadata"))
                        return true;
                }
            }

            return false;
        }

        public ConfigurationItem GetFolderItems(ConfigurationItem cameraItem, string itemType)
        {
            // Takes the first child folder of the requested type, then returns that folder's first
            // child, or null if the folder is empty.
            ConfigurationItem folderItem = client.GetChildItems(cameraItem.Path)?.FirstOrDefault(f => f.ItemType == itemType);

            return client.GetChildItems(folderItem.Path)?.FirstOrDefault();
        }

        [Localizable(false)]
        public List<ConfigurationItem> GetRecordingServers()
        {
            List<ConfigurationItem> recordingServers = new List<ConfigurationItem>();

            try
            {
                // Starting from the root path "/", finds the RecordingServerFolder and returns its
                // children.
                ConfigurationItem root = client.GetItem("/");

                if (root != null)
                {
                    ConfigurationItem folderItem = client.GetChildItems(root.Path)?.FirstOrDefault(c => c.ItemType == @"RecordingServerFolder");

                    recordingServers = client.GetChildItems(folderItem.Path)?.ToList();
                }
            }
            catch (Exception ex)
            {
                Log.Error(@"Could not get recording servers.", ex);
            }

            return recordingServers;
        }

        public List<ConfigurationItem> GetRecordingServerStorages(ConfigurationItem recordingServer)
        {
            List<ConfigurationItem> recStorages = new List<ConfigurationItem>();

            // Items that are not of type RecordingServer yield an empty list.
            if (recordingServer != null && recordingServer.ItemType == @"RecordingServer")
            {
                ConfigurationItem item =
                    client.GetChildItems(recordingServer.Path)?.ToList().FirstOrDefault(c => c.ItemType == @"StorageFolder");
                
                recStorages.AddRange(client.GetChildItems(item.Path)?.ToList());
            }

            return recStorages;
        }

        public List<ConfigurationItem> GetAllStorages()
        {
            List<ConfigurationItem> storages = new List<ConfigurationItem>();

            // Storages of every recording server are concatenated in server order.
            List<ConfigurationItem> recordingServerFolders = GetRecordingServers();

            if (recordingServerFolders != null && recordingServerFolders.Any())
            {
                foreach (ConfigurationItem recordingServer in recordingServerFolders)
                {
                    storages.AddRange(GetRecordingServerStorages(recordingServer));
                }
            }

            return storages;
        }

        public string GetStorageNameByRetentionDays(TimeSpan timeSpan)
        {
            // Only whole days are used, so a span of 30 days and 12 hours gives "Keep recordings
            // for 30 days".
            return $@"Keep recordings for {timeSpan.Days} days";
        }
    }
}
