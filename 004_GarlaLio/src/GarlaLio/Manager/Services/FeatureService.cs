using Telvonex.Osc.Data;
using Telvonex.Osc.Api;
using Telvonex.DeviceBrowser;
using GarlaLio.Client;
using GarlaLio.Manager.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.DriverCommands;
using System;
using VideoOS.Platform;

namespace GarlaLio.Manager.Services
{
    internal class FeatureService : IFeatureService
    {
        private IApiService apiService = new ApiService();

        /// <summary>
        /// Gets the installed features for a single camera.
        /// </summary>
        public async Task<List<BaseOscFeature>> GetInstalledFeaturesAsync(Device device)
        {
            IDeviceDriver driver = GetDeviceDriver(device);
            FeatureGroup featureGroupRoot = await apiService.RequestFeaturesAsync(driver, "en-us", true, CancellationToken.None);
            return GetAllOscFeatures(featureGroupRoot);
        }

        /// <summary>
        /// Gets the installed features for all cameras.
        /// </summary>
        public async Task<Dictionary<Device, List<BaseOscFeature>>> GetInstalledFeaturesAsync(List<Device> deviceList)
        {
            // Cameras whose request throws are left out of the result, so the dictionary can hold
            // fewer entries than the input list; an empty list gives an empty dictionary.
            Dictionary<Device, List<BaseOscFeature>> allFeatures = new Dictionary<Device, List<BaseOscFeature>>();
            foreach (Device device in deviceList)
            {
                try
                {
                    List<BaseOscFeature> featuresFromSingleCamera =
                        await GetInstalledFeaturesAsync(device);
                    allFeatures.Add(device, featuresFromSingleCamera);
                }
                catch (Exception)
                {
                }
            }

            return allFeatures;
        }

        /// <summary>
        /// Initially determines the status of a feature on the selected device(s)
        /// If the feature is enabled on all cameras, it is enabled
        /// If the feature is enabled on none of the cameras, it is disabled
        /// If the feature is enabled on some of the cameras, it is undetermined.
        /// </summary>
        public List<BaseOscFeature> GetCommonInstalledFeatures(List<List<BaseOscFeature>> featuresPerCamera)
        {
            // The camera count is the denominator for every feature, so a custom feature present
            // on only some cameras cannot come out Enabled.
            int cameraCount = featuresPerCamera.Count();

            // Distinct per camera stops a duplicate on one camera from being counted twice, so
            // with 3 cameras a feature enabled on 2 yields Undetermined.
            return featuresPerCamera
                .SelectMany(f => f.Distinct())
                .Where(f => IsPreinstalledOnAllCamerasOrIsCustom(f, featuresPerCamera))
                .GroupBy(f => f.Id)
                .Select(f =>
                {
                    // The first instance is reused and its Status overwritten, so the returned
                    // object is one of the input features, not a copy.
                    BaseOscFeature tempInstance = f.First();
                    tempInstance.Status = GetGroupStatus(f.ToList(), cameraCount);
                    return tempInstance;
                }).ToList();
        }

        /// <summary>
        /// Adds a user feature to the camera as a feature group of its own, named after the
        /// feature, so it can later be removed by that name.
        /// </summary>
        public async Task InstallCustomFeatureAsync(Device device, PostinstalledOscFeature feature)
        {
            var featureGroup = new FeatureGroup { Name = feature.Name, NiceName = feature.NiceName };
            featureGroup.Features.Add(feature.Feature);
            await apiService.AddFeatureGroupAsync(GetDeviceDriver(device), featureGroup, CancellationToken.None);
        }

        /// <summary>
        /// Removes the feature group that InstallCustomFeatureAsync added for the feature.
        /// </summary>
        public async Task UninstallCustomFeatureAsync(Device device, PostinstalledOscFeature feature)
        {
            var featureGroup = new FeatureGroup { Name = feature.Name };
            await apiService.RemoveFeatureGroupAsync(GetDeviceDriver(device), featureGroup, CancellationToken.None);
        }

        /// <summary>
        /// Enables or disables the feature's group on the camera and, when the camera accepts it,
        /// records the new status on the feature.
        /// </summary>
        public async Task ToggleFeatureAsync(Device device, BaseOscFeature feature, bool enable)
        {
            FeatureGroup featureGroup = (feature as PreinstalledOscFeature)?.FeatureGroup ?? new FeatureGroup { Name = feature.Name };
            IDeviceDriver driver = GetDeviceDriver(device);
            if (enable)
            {
                await apiService.EnableFeatureGroupAsync(driver, featureGroup, CancellationToken.None);
            }
            else
            {
                await apiService.DisableFeatureGroupAsync(driver, featureGroup, CancellationToken.None);
            }

            feature.Status = enable ? OscFeatureStatus.Enabled : OscFeatureStatus.Disabled;
        }

        private List<BaseOscFeature> GetAllOscFeatures(FeatureGroup rootGroup)        
        {
            List<BaseOscFeature> oscList = new List<BaseOscFeature>();

            // A null result means the root had no subgroups; only then is nothing preinstalled
            // added.
            List<BaseOscFeature> preinstalledFeatures = GetPreinstalledOscList(rootGroup);

            if (preinstalledFeatures != null)
            {
                oscList.AddRange(preinstalledFeatures);
            }

            // The postinst subgroup holds custom features; every other subgroup counts as one
            // preinstalled feature.
            FeatureGroup customOscGroup = rootGroup?.FeatureGroups?.FirstOrDefault(fg => fg.Name == "postinst");

            if (customOscGroup != null)
            {
                //If the Postinst folder is found
                List<BaseOscFeature> customFeatures = GetCustomOscList(customOscGroup);
                oscList.AddRange(customFeatures);
            }

            return oscList;
        }

        private List<BaseOscFeature> GetPreinstalledOscList(FeatureGroup group)
        {
            // Each top-level subgroup other than postinst becomes a single preinstalled feature;
            // null propagates when there are no subgroups.
            return group.FeatureGroups?.Where(fg => fg.Name != "postinst")
                ?.Select(fg => new PreinstalledOscFeature(fg) as BaseOscFeature)?.ToList();
        }

        private List<BaseOscFeature> GetCustomOscList(FeatureGroup group)
        {
            // Recursion collects features from every nested subgroup, so custom features at any
            // depth end up in one flat list.
            List<BaseOscFeature> oscList = new List<BaseOscFeature>();

            if (group.Features.Any())
            {
                oscList.AddRange(group.Features.Select(f => new PostinstalledOscFeature(f)));
            }

            if (group.FeatureGroups.Any())
            {
                foreach (FeatureGroup fg in group.FeatureGroups)
                {
                    oscList.AddRange(GetCustomOscList(fg));
                }
            }

            return oscList;
        }

        private OscFeatureStatus GetGroupStatus(List<BaseOscFeature> featureInstances, int camerasInGroup)
        {
            int enabledCount = featureInstances.Count(f => f.Status == OscFeatureStatus.Enabled);

            // Compared with the camera count, not the instance count, so a feature missing on some
            // cameras is never Enabled.
            if (enabledCount == camerasInGroup)
                return OscFeatureStatus.Enabled;

            return enabledCount <= 0 ? OscFeatureStatus.Disabled : OscFeatureStatus.Undetermined;
        }

        private bool IsPreinstalledOnAllCamerasOrIsCustom(BaseOscFeature feature, List<List<BaseOscFeature>> featuresPerCamera)
        {
            // Custom features pass regardless of presence; preinstalled ones must be found on
            // every camera, using the feature's own equality.
            return feature is PostinstalledOscFeature ||
                   featuresPerCamera.All(fList => fList.Contains(feature));
        }

        private IDeviceDriver GetDeviceDriver(Device device)
        {
            // The device's UserData is expected to carry the FQID the driver commands are sent to.
            return new OscDeviceDriver(new DriverCommandSender(device.UserData as FQID));
        }
    }
}
