/*
 * Copies names, descriptions, camera coverage and map positions from Site Designer onto the VMS
 * configuration items of devices that are paired between the two systems. SetupDeviceInfo first
 * gathers the installation points from every map into one list. For each paired device, it writes
 * the hardware item's name and description. It then does the same for each sub-item of that
 * hardware, together with geolocation and coverage. For multi-channel cameras, a camera sub-item's
 * Channel property selects which element of the design's Cameras list supplies the data. All
 * writes go through the shared configApiUtilityService, and a sub-item whose channel cannot be
 * used throws, which ends the whole run.
 */
using Telvonex.LoggerRegistryConfig;
using GarlaLio.Options.SiteDesigner.Api;
using GarlaLio.Options.SiteDesigner.Services.Private;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services
{
    internal class SiteDesignerDeviceInfoConfigService : ISiteDesignerDeviceInfoConfigService
    {
        /// <summary>
        /// Reads hardware sub-items and writes properties for every method here; it is built in the
        /// constructor rather than passed in.
        /// </summary>
        private readonly IConfigApiUtilityService configApiUtilityService;

        public SiteDesignerDeviceInfoConfigService()
        {
            this.configApiUtilityService = new ConfigApiUtilityService();
        }

        /// <summary>
        /// Sets the names, descriptions and GIS-location of the devices to match what is in the site designer
        /// </summary>
        /// <param name="pairedDevices">Devices that exist in both VMS and Site Designer</param>
        /// <param name="maps">Maps from Site Designer</param>
        public void SetupDeviceInfo(List<PairedDevice> pairedDevices, List<SdMap> maps)
        {
            // All maps are flattened so an item id can be found on any map; if an id appears on
            // several maps, the first one in map order is used.
            List<SdInstallationPoint> installationPoints = new List<SdInstallationPoint>();
            foreach (var map in maps)
            {
                installationPoints.AddRange(map.InstallationPoints);
            }

            // An exception from either helper leaves the remaining devices untouched, but items
            // already written keep their new values.
            foreach(PairedDevice device in pairedDevices)
            {
                // SET HARDWARE INFO
                SetNameAndDescription(device.Design, device.Hardware);

                // SET ALL SUB-DEVICE INFO (i.e. camera, audio, input, output)
                var hardwareItem = device.Vms.UserData as ConfigurationItem;
                // Only the hardware name and description are set when the VMS device carries no
                // ConfigurationItem in UserData.
                if (hardwareItem != null)
                {
                    List<ConfigurationItem> allSubDevicesInfo = configApiUtilityService.GetSubItemsForHardware(hardwareItem, false);
                    foreach (ConfigurationItem subConfigItem in allSubDevicesInfo)
                    {
                        // Each sub-item gets its name before its location, so a channel parse
                        // failure throws before any coverage or geolocation is written.
                        SetNameAndDescription(device.Design, subConfigItem);
                        SetGeolocation(device.Design, subConfigItem, installationPoints);
                    }
                }
            }
        }

        private void SetGeolocation(SdItem sdItem, ConfigurationItem subConfigItem, List<SdInstallationPoint> installationPoints)
        {
            SdGeoLocation geoLocation = null;
            // The same channel text drives two things: the per-channel camera lookup and the image
            // sensor lookup below.
            string channelString = subConfigItem.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value;

            var multiSensorCam = sdItem as SdMultiChannelCamera;
            // Non-camera sub-items of a multi-channel design, such as audio or inputs, fall
            // through to the parent design item's location.
            if (multiSensorCam != null && subConfigItem.ItemType == "Camera")
            {
                int channel;
                // With 4 cameras in the design, channels 0 to 3 are accepted; a channel of "4" or
                // non-numeric text throws.
                if (Int32.TryParse(channelString, out channel) && channel >= 0 && channel < multiSensorCam.Cameras.Count())
                {
                    geoLocation = GetGeoLocationForSdItem(installationPoints, multiSensorCam.Cameras.ElementAt(channel));
                }
                else
                {
                    throw new System.Exception("Could not parse channel for multi-sensor camera or channel is out of bounds");
                }
            }
            else
            {
                geoLocation = GetGeoLocationForSdItem(installationPoints, sdItem);
            }

            // Image sensors are always looked up on the parent design item's installation point,
            // even for a per-channel camera.
            List<SdImageSensor> imageSensors = GetImageSensorsForSdItem(installationPoints, sdItem);

            if (imageSensors.Any())
            {
                int channel;
                SdImageSensor imageSensor = null;
                if(imageSensors.Count >= 1 && int.TryParse(channelString, out channel))
                {
                    // Sensor indexes start at 1 while VMS channels start at 0, so channel "0"
                    // selects the sensor with Index 1.
                    imageSensor = imageSensors.FirstOrDefault(sI => sI.Index == channel+1);
                } 
                if(imageSensor != null)
                {
                    // Invariant culture keeps a period as the decimal separator whatever the
                    // machine locale.
                    configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.CoverageDepth, imageSensor.TargetDistance.ToString(CultureInfo.InvariantCulture));
                    // Degrees are stored as a fraction of a full turn: a rotation of 90 becomes
                    // 0.25, and a field of view of 60 becomes about 0.1667.
                    configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.CoverageDirection, (imageSensor.Rotation/360d).ToString(CultureInfo.InvariantCulture));
                    configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.CoverageFieldOfView, (imageSensor.HorizontalFov/360d).ToString(CultureInfo.InvariantCulture));
                }
            }

            // Geolocation is calculated from the WMS Api using the mercator projected x and y as the lat and long so this is what we need to
            // store in the property if we want to see the icon in the right position on the map in the Video Management System client
            if (geoLocation != null)
            {

                var lat = geoLocation.Latitude.ToString(CultureInfo.InvariantCulture);
                var lon = geoLocation.Longitute.ToString(CultureInfo.InvariantCulture);
                // Longitude comes first, matching x-then-y point text: longitude 10.5 and latitude
                // 55.2 give "POINT (10.5 55.2)".
                var geoPointString = $"POINT ({lon} {lat})";

                configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.GisPoint, geoPointString);

                Log.Debug($"Set location of {subConfigItem.DisplayName}");
            }
        }

        private void SetNameAndDescription(SdItem sdItem, ConfigurationItem vmsItem)
        {
            string name;
            string description;

            // Hardware takes the design's name and description verbatim, with no channel suffix.
            if (vmsItem.ItemType == "Hardware")
            {
                name = sdItem.Name;
                description = sdItem.Description;
            }
            else
            {
                var multiSensorCam = sdItem as SdMultiChannelCamera;
                if (multiSensorCam != null && vmsItem.ItemType == "Camera")
                {
                    int channel;
                    if (Int32.TryParse(vmsItem.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel)?.Value, out channel) && channel >= 0 && channel < multiSensorCam.Cameras.Count())
                    {
                        // The per-channel design camera's name gets the item type and a 1-based
                        // channel: channel 1 of a camera named "North" becomes "North - Camera 2".
                        name = $"{multiSensorCam.Cameras.ElementAt(channel).Name} {$"- {vmsItem?.ItemType} {channel+1}"}";
                        description = multiSensorCam.Cameras.ElementAt(channel).Description;
                    }
                    else
                    {
                        throw new System.Exception("Failed to set name and description on multi-sensor camera");
                    }
                }
                else
                {
                    int channel;
                    // Any parseable channel is accepted here without a range check; an Input on
                    // channel 0 of design item "Door" becomes "Door - Input 1".
                    if (Int32.TryParse(vmsItem.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel)?.Value, out channel))
                    {
                        name = $"{sdItem.Name} - {vmsItem.ItemType} {channel+1}";
                        description = sdItem.Description;
                    }
                    else
                    {
                        // Any sub-item without a numeric Channel property stops the run here.
                        throw new System.Exception($"Failed to set name and description on {vmsItem?.ItemType} type");
                    }
                }
            }

            // Both properties are written on every call, even when the values are unchanged.
            configApiUtilityService.SetProperty(vmsItem, DeviceProperties.Name, name);
            configApiUtilityService.SetProperty(vmsItem, DeviceProperties.Description, description);
        }

        private SdGeoLocation GetGeoLocationForSdItem(List<SdInstallationPoint> installationPoints, SdItem sdItem)
        {
            // Returns null when no installation point carries the item's id, which makes
            // SetGeolocation skip the GIS point.
            SdInstallationPoint installationPoint = installationPoints.FirstOrDefault(point => point.ItemId.Equals(sdItem.Id));
            return installationPoint?.Location;
        } 

        private List<SdImageSensor> GetImageSensorsForSdItem(List<SdInstallationPoint> installationPoints, SdItem sdItem)
        {
            SdInstallationPoint installationPoint = installationPoints.FirstOrDefault(point => point.ItemId.Equals(sdItem.Id));
            // An empty list stands in for a missing point or missing sensors, so callers can call
            // Any without a null check.
            return installationPoint?.ImageSensors ?? new List<SdImageSensor>();
        }
    }
}
