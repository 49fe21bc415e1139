/*
 * Walks the VideoOS Configuration API tree from a given path and turns each Hardware item whose
 * model DeviceHelper recognizes as Telvonex into a Device, while counting the other hardware it
 * meets. One static ConfigApiClient is built by the first constructor and shared by every
 * instance. When folder info is requested, FillNodesCamera first walks the camera-group tree to
 * fill deviceFolderDictionary, and only then walks the recording servers, so that
 * GetRelatedFolders can attach folder chains to each new Device. Devices whose details could not
 * be read up front get Device_OnDeviceDetailsRequest as a callback, which later reads driver
 * settings and, optionally, the password. FindAll clears the device list after each call, but the
 * counters and the folder dictionary stay on the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using static VideoOS.ConfigurationAPI.ConfigurationFaultException;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    class DeviceFinder
    {
        /// <summary>
        /// Shared by all instances: the first constructor sets its host and port from the master
        /// site, and later constructors reuse it unchanged.
        /// </summary>
        private static ConfigApiClient client;

        /// <summary>
        /// Not used during the walk; it is passed to AddDeviceDetails when a device's details
        /// callback fires.
        /// </summary>
        private bool getPassword;
        private bool getFolderInfo;
        /// <summary>
        /// Stored as doubles because they go straight into the double-valued metrics dictionary in
        /// FindAll; FillDeviceItems adds one per Hardware item, and the shown code never resets
        /// them.
        /// </summary>
        private double telvonexDeviceCount;
        private double nonTelvonexDeviceCount;
        private double interconnectedDeviceCount;
        private List<Device> deviceList = new List<Device>();
        /// <summary>
        /// Maps a hardware Id Guid to its chain of camera-group folders, innermost first;
        /// TraverseFolders writes it and GetRelatedFolders reads it.
        /// </summary>
        Dictionary<Guid, List<FolderData>> deviceFolderDictionary = new Dictionary<Guid, List<FolderData>>();

        public DeviceFinder(bool getPassword, bool getFolderInfo = false)
        {
            if (DeviceFinder.client == null)
            {
                DeviceFinder.client = new ConfigApiClient()
                {
                    ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
                };
                DeviceFinder.client.Initialize();
            }
            this.getPassword = getPassword;
            this.getFolderInfo = getFolderInfo;
        }

        /// <summary>
        /// The default path "/" starts the walk at the configuration root; the elapsed time in the
        /// log covers only FillNodesCamera.
        /// </summary>
        public IList<Device> FindAll(string path = "/", bool trackDevices = false)
        {
            DateTime start = DateTime.Now;

            object measureId = Tracker.Instance.StartMeasureOperation("Find All Devices");
            FillNodesCamera(path);
            TimeSpan duration = DateTime.Now - start;
            // Returns a copy and then clears the list, so a later FindAll on the same instance
            // does not return these devices again.
            IList<Device> result = deviceList.ToList<Device>();
            deviceList.Clear();
            Tracker.Instance.StopMeasureOperation(measureId);
            Log.Info("Found {0} devices in {1} seconds", result.Count, duration.TotalSeconds);
            if(trackDevices)
            {
                Dictionary<string, double> metrics = new Dictionary<string, double>()
                {
                    { "TelvonexDeviceCount", telvonexDeviceCount},
                    { "OtherDeviceCount", nonTelvonexDeviceCount},
                    { "InterconnectedDeviceCount", interconnectedDeviceCount}
                };
                // The counts are totals since construction, because they are never cleared between
                // calls.
                Tracker.Instance.TrackEvent("Site Info", null, metrics);
            }
            return result;
        }

        /// <summary>
        /// Descends only through RecordingServer, RecordingServerFolder and HardwareFolder items
        /// and hands each Hardware item to FillDeviceItems; every other child type is skipped.
        /// </summary>
        private void AddChildren(ConfigurationItem item)
        {
            if (item == null)
            {
                return;
            }

            // Children are fetched from the server only on the first visit and are then cached on
            // the item through ChildrenFilled.
            var childItems = item.ChildrenFilled ? item.Children : client.GetChildItems(item.Path);
            item.ChildrenFilled = true;
            item.Children = childItems;

            if (childItems != null)
            {
                foreach (var childItem in childItems)
                {
                    if (childItem.ItemType == "RecordingServer" ||
                        childItem.ItemType == "RecordingServerFolder" ||
                        childItem.ItemType == "HardwareFolder" ||
                        childItem.ItemType == "Hardware")
                    {
                        if (childItem.ItemType == "Hardware")
                        {
                            FillDeviceItems(childItem);
                        }
                        else
                        {
                            AddChildren(childItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the camera-group side of the tree. folder is the FolderData of the enclosing
        /// CameraGroup, or null at the root and directly under a CameraGroupFolder; CameraFolder
        /// children are handed to TraverseFolders with that folder.
        /// </summary>
        private void GetFolders(ConfigurationItem item, FolderData folder, List<FolderData> folderList)
        {
            if (item == null)
            {
                return;
            }

            var childItems = item.ChildrenFilled ? item.Children : client.GetChildItems(item.Path);
            item.ChildrenFilled = true;
            item.Children = childItems;

            if (childItems != null)
            {
                foreach (var childItem in childItems)
                {
                    if (childItem.ItemType == "CameraGroupFolder" ||
                        childItem.ItemType == "CameraGroup" ||
                        childItem.ItemType == "CameraFolder")
                    {
                        if (childItem.ItemType == "CameraFolder")
                        {
                            TraverseFolders(childItem.Path, folder, folderList);
                        }
                        else
                        {
                            AddFolderInfo(childItem, folderList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A CameraGroup is appended to the shared folderList before recursing, so parents always
        /// sit before their children in the list that GetSubFolderList reads.
        /// </summary>
        private void AddFolderInfo(ConfigurationItem childItem, List<FolderData> folderList)
        {
            if (childItem.ItemType == "CameraGroup")
            {
                if (childItem.ParentPath.Equals("/CameraGroupFolder"))
                {
                    // A top-level group starts a new branch, so entries from sibling branches are
                    // dropped first.
                    folderList.Clear();
                }
                folderList.Add(new FolderData(childItem, folderList));
                // A second FolderData is passed down here instead of the one just added; this
                // works because GetSubFolderList matches entries by Id.
                GetFolders(childItem, new FolderData(childItem, folderList), folderList);
            }
            else
            {
                GetFolders(childItem, null, folderList);
            }
        }

        /// <summary>
        /// For each child of the camera folder, it takes the text between the first '[' and ']' of
        /// the child's ParentPath and parses it as a Guid. A malformed value throws
        /// FormatException, which ends up in the general catch of FillNodesCamera.
        /// </summary>
        private void TraverseFolders(string path, FolderData folder, List<FolderData> folderList)
        {
            foreach (var camera in client.GetChildItems(path))
            {
                char[] chars = { '[', ']' };
                string deviceId = camera.ParentPath.Split(chars)[1];
                if (deviceFolderDictionary.ContainsKey(new Guid(deviceId)))
                {
                    List<FolderData> subList = GetSubFolderList(folder, folderList);
                    // Union merges the new chain into the existing one and drops entries that are
                    // equal under FolderData's equality.
                    deviceFolderDictionary[new Guid(deviceId)] = deviceFolderDictionary[new Guid(deviceId)].Union(subList).ToList();
                }
                else
                {
                    List<FolderData> subList = GetSubFolderList(folder, folderList);
                    deviceFolderDictionary.Add(new Guid(deviceId), subList);
                }
            }
        }

        /// <summary>
        /// Builds the chain from folder up to the root in a single pass from the newest entry to
        /// the oldest. For example, with the list [A, B (parent A), C (parent B)] and folder C, it
        /// picks C, then B, then A, and returns [C, B, A].
        /// </summary>
        private List<FolderData> GetSubFolderList(FolderData folder, List<FolderData> folderList)
        {
            List<FolderData> subList = new List<FolderData>();
            Guid id = folder.Id;
            foreach (var fd in folderList.Reverse<FolderData>())
            {
                if (fd.Id == id)
                {
                    subList.Add(fd);
                    id = fd.ParentId;
                }
            }
            return subList;
        }

        /// <summary>
        /// Builds a complete Device from a lazily created one. Driver settings are read only when
        /// the serial number is null or empty, and the password only when requested. The new Device
        /// is built with true as its last argument, where FillDeviceItems passes false.
        /// </summary>
        private Device AddDeviceDetails(Device device, ConfigurationItem item, bool getPassword)
        {
            // On 9 series these might be empty
            string serialNumber = device.SerialNumber;
            string firmwareVersion = device.FirmwareVersion;
            int httpsPort = device.HttpsPort;
            string username = device.UserName;
            string model = device.Model;
            SecurityOptions? securityOptions = device.SecurityOptions;
            string deviceId = string.Empty;
            string password = string.Empty;

            // Get deviceId and username
            foreach (VideoOS.ConfigurationAPI.Property prop in item.Properties)
            {
                if (prop.Key == "Id")
                {
                    deviceId = prop.Value;
                }
                else if (prop.Key == "UserName")
                {
                    username = prop.Value;
                }
            }

            // If firmware is empty get device details
            if (serialNumber == null || serialNumber == String.Empty)
            {
                SecurityOptions securityOptionCalculated;
                // Overwrites the model, firmware, serial, HTTPS port and security options that
                // were copied from the device.
                GetDeviceDetails(deviceId, out model, out firmwareVersion, out serialNumber, out httpsPort, out securityOptionCalculated);
                securityOptions = securityOptionCalculated;
            }

            // If the password is needed
            if (getPassword)
            {
                try
                {
                    password = Utility.GetPassword(item, client);
                }
                catch (Exception e)
                {
                    // The failure is only logged, so the device is still returned, with an empty
                    // password.
                    Log.Error("Failed to get password for {0}: {1}", device.Host, e.Message);
                }
            }
            return new Device(device.Name, device.Id, device.DeviceType, device.Host, model, firmwareVersion, serialNumber, username, password, device.HttpPort, httpsPort, null, GetRelatedFolders(item), securityOptions, item, device.DetailsRequestCallback, true);
        }

        /// <summary>
        /// Registered as the callback in FillDeviceItems. The cast of UserData relies on the
        /// ConfigurationItem that was passed to the Device constructor there.
        /// </summary>
        private Device Device_OnDeviceDetailsRequest(object sender, EventArgs e)
        {
            var device = (Device)sender;
            var item = (ConfigurationItem)device.UserData;
            return AddDeviceDetails(device, item, getPassword);
        }

        /// <summary>
        /// Reads Address, Model, Id and UserName from the Hardware item's properties. The ports
        /// start at 80 and 443 and change only when the address carries a port.
        /// </summary>
        private void FillDeviceItems(ConfigurationItem item)
        {
            // Get properties
            string displayName = string.Empty;
            string model = string.Empty;
            string deviceIpAddress = string.Empty;
            string deviceId = string.Empty;
            int httpPort = 80;
            string username = string.Empty;
            string serialNumber = string.Empty;
            string firmwareVersion = string.Empty;
            int httpsPort = 443;
            DeviceType deviceType = DeviceType.Generic;
            SecurityOptions? securityOptions = null;
            bool isInterconnected = false;

            displayName = item.DisplayName;
            foreach (VideoOS.ConfigurationAPI.Property prop in item.Properties)
            {
                // Get IP address
                if (prop.Key == "Address")
                {
                    // If we have an https address then get httpsPort
                    if (prop.Value.StartsWith("https"))
                    {
                        // An https address updates only httpsPort and a plain one only httpPort,
                        // so the other port keeps its default.
                        deviceIpAddress = DeviceHelper.GetHostFromAddress(prop.Value, ref httpsPort);
                    }
                    else
                    {
                        deviceIpAddress = DeviceHelper.GetHostFromAddress(prop.Value, ref httpPort);
                    }
                }
                // Get model
                else if (prop.Key == "Model")
                {
                    model = prop.Value;
                }
                // Get deviceId used to fetch targeted information
                else if (prop.Key == "Id")
                {
                    deviceId = prop.Value;
                }
                // Get username
                else if (prop.Key == "UserName")
                {
                    username = prop.Value;
                }
            }

            // On 9 series these might be empty
            if (model.Equals(string.Empty))
            {
                SecurityOptions specifiedSecurityOption;
                GetDeviceDetails(deviceId, out model, out firmwareVersion, out serialNumber, out httpsPort, out specifiedSecurityOption);
                securityOptions = specifiedSecurityOption;
            }

            // Ensure only Telvonex devices are passed
            if (DeviceHelper.IsTelvonexDevice(model, out deviceType, out isInterconnected))
            {
                telvonexDeviceCount += 1;
                // The password is left empty here and is filled only through the callback. The
                // folders come from the dictionary that the earlier folder pass built.
                var dev = new Device(displayName, item.Path, deviceType, deviceIpAddress, model, firmwareVersion, serialNumber
                                    , username, string.Empty, httpPort, httpsPort, null, GetRelatedFolders(item), securityOptions
                                    , item, Device_OnDeviceDetailsRequest, false);
                deviceList.Add(dev);
            }
            else if(isInterconnected)
            {
                interconnectedDeviceCount += 1;
            }
            else
            {
                nonTelvonexDeviceCount += 1;
            }
        }

        /// <summary>
        /// Returns the list stored in the dictionary itself, not a copy, or a new empty list when
        /// there is no Id or no entry.
        /// </summary>
        private List<FolderData> GetRelatedFolders(ConfigurationItem item)
        {
            Property prop = item.Properties.FirstOrDefault(c => c.Key == "Id");
            if (prop != null && deviceFolderDictionary.ContainsKey(new Guid(prop.Value)))
            {
                return deviceFolderDictionary[new Guid(prop.Value)];
            }
            else
                return new List<FolderData>();
        }

        private void FillNodesCamera(string path)
        {
            ConfigurationItem item = null;
            try
            {
                // If this fails, item stays null, and both GetFolders and AddChildren return at
                // once, so FindAll yields no devices.
                item = client.GetItem(path);
            }
            catch (Exception e)
            {
                Log.Error("Unable to build treeView", e);
            }

            try
            {
                // The folder pass must run before AddChildren, or GetRelatedFolders finds no
                // entries.
                if (getFolderInfo)
                {
                    List<FolderData> folderList = new List<FolderData>();
                    GetFolders(item, null, folderList);
                }
                AddChildren(item);
            }
            catch (FaultException<ServerExceptionFault> e) when (e.Message.ToLower().Contains("guid"))
            {
                // Only faults whose message mentions "guid" end here; any other exception goes to
                // the tracker. Either way the walk stops, and devices already added are kept.
                Log.Error("Unrecognized Guid Format In GetDeviceDetails");
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Fill Nodes Error", e);
            }
        }

        /// <summary>
        /// Reads the item HardwareDriverSettings[deviceId] and matches the properties of its first
        /// child by key prefix. Outputs not found keep the defaults: empty strings, port 443 and
        /// None.
        /// </summary>
        private void GetDeviceDetails(string deviceId, out string modelName, out string firmwareVersion, out string serialNumber, out int httpsPort, out SecurityOptions securityOptions)
        {
            bool isHttpsEnabled = false;
            modelName = string.Empty;
            serialNumber = string.Empty;
            firmwareVersion = string.Empty;
            httpsPort = 443;
            securityOptions = SecurityOptions.None;

            try
            {
                ConfigurationItem driverConfig = client.GetItem(String.Format("HardwareDriverSettings[{0}]", deviceId));
                foreach (VideoOS.ConfigurationAPI.Property prop in driverConfig.Children[0].Properties)
                {
                    if (prop.Key.StartsWith("hardware/MacAddress/"))
                    {
                        serialNumber = prop.Value;
                    }
                    else if (prop.Key.StartsWith("hardware/FirmwareVersion/"))
                    {
                        firmwareVersion = prop.Value;
                    }
                    else if (prop.Key.StartsWith("hardware/HTTPSEnabled/"))
                    {
                        // The comparison ignores case, so "Yes" and "YES" also enable HTTPS.
                        isHttpsEnabled = prop.Value.ToLower().Equals("yes");
                    }
                    else if (prop.Key.StartsWith("hardware/HTTPSPort/"))
                    {
                        // A non-numeric value throws FormatException, which is not caught here.
                        httpsPort = Int32.Parse(prop.Value);
                    }
                    else if (prop.Key.StartsWith("hardware/AuthenticationType/"))
                    {
                        if (prop.Value == "Digest")
                        {
                            securityOptions = SecurityOptions.ForceDigest;
                        }
                    }
                    else if (prop.Key.StartsWith("hardware/DetectedModelName/"))
                    {
                        modelName = prop.Value;
                    }

                    // This check runs on every iteration, so once HTTPSEnabled is "yes" the result
                    // is ForceHttps, even if a Digest authentication type is read later.
                    if (isHttpsEnabled)
                    {
                        securityOptions = SecurityOptions.ForceHttps;
                    }
                }
            }
            catch (FaultException<ServerExceptionFault> ex)
            {
                // The event is only tracked, and the fault is rethrown so that the caller's
                // handler still sees it.
                if (ex.Message.ToLower().Contains("guid"))
                {
                    Tracker.Instance.TrackEvent("Unrecognized Guid Format In GetDeviceDetails");
                }
                throw;
            }
        }
    }
}
