/*
 * Wraps one configuration API client for reading and changing items on the master site's
 * management server. The first constructor call creates the static client, and every later
 * instance shares it, so the instance methods need at least one instance to have been built. The
 * static helpers work only on items passed in and never touch the client. Lookups walk the item
 * tree by path, from the root "/" through recording server and storage folders, or from hardware
 * through device folders. Writes validate, save and read the value back, and throw when it
 * differs.
 */
namespace GarlaLio.Options.SiteDesigner.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telvonex.LoggerRegistryConfig;
    using VideoOS.ConfigurationAPI;

    using VideoOS.Platform;

    internal class ConfigApiUtilityService
    {
        /// <summary>
        /// Builds the client only while the static field is null, taking host name and port from
        /// the master site's server identity; later instances reuse that client unchanged.
        /// </summary>
        public ConfigApiUtilityService()
        {
            if (client == null)
            {
                client = new Telvonex.OptimizerCommon.Administration.MipSdk.ConfigApiClient
                {
                    ServerAddress =
                                            VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId
                                                .ServerHostname,
                    Serverport = VideoOS.Platform.EnvironmentManager.Instance.MasterSite.ServerId.Serverport,
                };
                client.Initialize();
            }
        }

        /// <summary>
        /// Static, so all instances share it for the life of the process; it stays null until the
        /// first constructor call.
        /// </summary>
        private static Telvonex.OptimizerCommon.Administration.MipSdk.ConfigApiClient client;

        /// <summary>
        /// Retreive a ConfigurationItem Property
        /// </summary>
        /// <param name="configItem">Configuration Item</param>
        /// <param name="propertyKey">Property identifier</param>
        /// <returns>Property object or Null</returns>
        public static Property GetProperty(ConfigurationItem configItem, string propertyKey)
        {
            // Keys are matched by exact, case-sensitive comparison, and the first match wins if a
            // key appears more than once.
            return configItem.Properties.FirstOrDefault(p => p.Key == propertyKey);
        }

        /// <summary>
        /// This is a specific implementation to set properties that are Editable, but server does not support that validation.
        /// </summary>
        /// <param name="configItem">Configuration Item</param>
        /// <param name="propertyKey">Property identifier</param>
        /// <param name="value">Property value</param>
        public static void SetPropertyNoServerValidation(ConfigurationItem configItem, string propertyKey, string value)
        {
            Property prop = GetProperty(configItem, propertyKey);
            if (prop != null)
            {
                // Only the local item changes here: nothing is validated or sent to the server,
                // and a missing key is silently ignored.
                prop.Value = value;
            }
        }

        public static bool IsValidSubItemType(ConfigurationItem configItem, bool isFolder)
        {
            if (configItem != null)
            {
                if (isFolder)
                {
                    // Folder mode accepts these five container types; a null item or any other
                    // type falls through to false.
                    if (configItem.ItemType.Equals("CameraFolder") || configItem.ItemType.Equals("SpeakerFolder") || configItem.ItemType.Equals("MicrophoneFolder") || configItem.ItemType.Equals("InputEventFolder") || configItem.ItemType.Equals("MetadataFolder"))
                    {
                        return true;
                    }
                }
                else if (configItem.ItemType.Equals("Camera") || configItem.ItemType.Equals("Speaker") || configItem.ItemType.Equals("Microphone") || configItem.ItemType.Equals("Metadata"))
                {
                    // Device mode accepts camera, speaker, microphone and metadata items only.
                    return true;
                }
            }

            return false;
        }

        public static string GetStorageNameByRetentionDays(TimeSpan timeSpan)
        {
            // Uses only the whole Days component, so 36 hours gives "Keep recordings for 1 days"
            // and 23 hours gives 0 days.
            return $"Keep recordings for {timeSpan.Days} days";
        }

        /// <summary>
        /// Collects devices under a hardware item in two levels: its device-folder children, then
        /// each folder's children that carry a Channel property, optionally limited to enabled
        /// items and to one item type. A null hardware item, or a null folder list from the client,
        /// gives an empty list.
        /// </summary>
        public List<ConfigurationItem> GetSubItemsForHardware(ConfigurationItem hardware, bool getOnlyEnabledDevices, string itemType = null)
        {
            var childItems = new List<ConfigurationItem>();

            if (hardware != null)
            {
                var devices = client.GetChildItems(hardware.Path)?.Where(df => IsValidSubItemType(df, true));
                if (devices != null)
                {
                    foreach (var device in devices)
                    {
                        if (device != null)
                        {
                            var subItem = client.GetChildItems(device.Path);
                            if (subItem.Any())
                            {
                                var devicesList = new List<ConfigurationItem>();
                                if (getOnlyEnabledDevices)
                                {
                                    // Items without a Channel property are dropped in both
                                    // branches because the ordering below parses that value.
                                    devicesList.AddRange(subItem.Where(d => d.EnableProperty.Enabled && d.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel) != null));
                                }
                                else
                                {
                                    devicesList.AddRange(subItem.Where(d => d.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel) != null));
                                }

                                // Channel values must parse as integers, and ordering is numeric,
                                // so "10", "2", "0" become 0, 2, 10. Sorting happens per folder,
                                // so the result stays grouped by folder in the client's order.
                                var orderedDevicesList = devicesList.OrderBy(d => int.Parse((d.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel)?.Value)));

                                // A null or empty itemType keeps every device; otherwise only
                                // exact type matches are added.
                                childItems.AddRange(!string.IsNullOrEmpty(itemType) ? orderedDevicesList.Where(sci => sci.ItemType == itemType) : orderedDevicesList);
                            }
                        }
                    }
                }
            }

            return childItems;
        }

        /// <summary>
        /// Retreive the value of a ConfigurationItem Property
        /// </summary>
        /// <param name="configItem">Configuration Item</param>
        /// <param name="propertyKey">Property identifier</param>
        /// <returns>Property value</returns>
        public string GetPropertyValue(ConfigurationItem configItem, string propertyKey)
        {
            return configItem.Properties.FirstOrDefault(p => p.Key == propertyKey).Value;
        }

        /// <summary>
        /// Set a ConfigurationItem property and save the item after server validation.
        /// </summary>
        /// <param name="configItem">Configuration Item</param>
        /// <param name="propertyKey">Property identifier</param>
        /// <param name="newValue">Property value</param>
        public void SetProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            var prop = configItem.Properties.FirstOrDefault(p => p.Key == propertyKey);
            // The value is changed on the caller's item object, so it stays changed even if
            // validation or saving then throws.
            prop.Value = newValue;

            var validationResult = client.ValidateItem(configItem);

            if (validationResult.ValidatedOk)
            {
                // Reassigning only the local variable lets the read-back below check the server's
                // returned copy while the caller keeps its own item.
                configItem = client.SetItem(configItem).ResultItem;

                // The saved value must equal newValue as an exact string, otherwise the call
                // throws even though the save completed.
                if (GetPropertyValue(configItem, propertyKey) != newValue)
                {
                    throw new Exception($"{propertyKey} could not be set");
                }
            }
            else
            {
                throw new Exception($"{propertyKey} could not be set: {validationResult}");
            }
        }

        public ConfigurationItem GetFolderItemsOfType(ConfigurationItem cameraItem, string itemType)
        {
            var children = client.GetChildItems(cameraItem.Path);
            // Takes the first child of the requested type and returns the first item inside it, or
            // null when that folder has no children.
            var folder = children?.FirstOrDefault(f => f.ItemType == itemType);
            var childItems = client.GetChildItems(folder.Path);
            return childItems?.FirstOrDefault();
        }

        public List<ConfigurationItem> GetAllRecordingServers()
        {
            var recServers = new List<ConfigurationItem>();
            try
            {
                var rootNode = client.GetItem("/");

                if (rootNode != null)
                {
                    // The servers are the children of the root child whose type is
                    // RecordingServerFolder.
                    var recServersFolder = client.GetChildItems(rootNode.Path).FirstOrDefault(c => c.ItemType == "RecordingServerFolder");

                    recServers = client.GetChildItems(recServersFolder.Path)?.ToList();
                }
            }
            catch (Exception e)
            {
                // An exception is logged rather than rethrown, and the empty list created above is
                // returned, because the assignment to recServers is the last step in the try
                // block.
                Log.Error("Could not get recording servers.", e);
            }

            return recServers;
        }

        public List<ConfigurationItem> GetRecordingServerStorages(ConfigurationItem recordingServer)
        {
            var storages = new List<ConfigurationItem>();

            // Null or any item type other than RecordingServer yields an empty list without a
            // server call.
            if (recordingServer != null && recordingServer.ItemType == "RecordingServer")
            {
                var recServerPath = client.GetChildItems(recordingServer.Path)?.ToList();
                var storageFolder = recServerPath?.FirstOrDefault(c =>
                    c.ItemType == "StorageFolder");
                // The storages are the children of the server's StorageFolder child, in the order
                // the client returns them.
                storages.AddRange(client.GetChildItems(storageFolder.Path)?.ToList());
            }

            return storages;
        }

        public List<ConfigurationItem> GetAllStorages()
        {
            var storages = new List<ConfigurationItem>();
            // May come back null as well as empty; both cases return an empty list.
            var recServers = GetAllRecordingServers();

            if (recServers != null && recServers.Any())
            {
                foreach (var recServer in recServers)
                {
                    // Concatenates every server's storages into one flat list, grouped by server
                    // order, without recording which server each came from.
                    storages.AddRange(GetRecordingServerStorages(recServer));
                }
            }

            return storages;
        }
    }
}
