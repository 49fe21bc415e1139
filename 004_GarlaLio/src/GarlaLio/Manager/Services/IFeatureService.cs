/*
 * Declares async operations to read a device's installed features, either for one device or keyed
 * by device for a list. It also reduces several feature lists to the common ones, installs or
 * uninstalls user features, and toggles any feature on or off.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvonex.DeviceBrowser;
using GarlaLio.Manager.Data;

namespace GarlaLio.Manager.Services
{
    internal interface IFeatureService
    {
        Task<List<BaseOscFeature>> GetInstalledFeaturesAsync(Device device);
        Task<Dictionary<Device, List<BaseOscFeature>>> GetInstalledFeaturesAsync(List<Device> deviceList);
        List<BaseOscFeature> GetCommonInstalledFeatures(List<List<BaseOscFeature>> features);
        Task InstallCustomFeatureAsync(Device device, PostinstalledOscFeature feature);
        Task UninstallCustomFeatureAsync(Device device, PostinstalledOscFeature feature);
        Task ToggleFeatureAsync(Device device, BaseOscFeature feature, bool enable);
    }
}
