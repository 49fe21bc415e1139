/*
 * Setters on one Configuration API device item: coverage depth, direction and field of view passed
 * as strings, plus the enabled and recording-enabled flags as booleans.
 */
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal interface IDeviceConfigurationService
    {
        void SetCoverageDepth(ConfigurationItem deviceItem, string value);
        void SetCoverageDirection(ConfigurationItem deviceItem, string value);
        void SetCoverageFOV(ConfigurationItem deviceItem, string value);
        void SetEnabledProperty(ConfigurationItem deviceItem, bool newValue);
        void SetRecordingEnabled(ConfigurationItem deviceItem, bool value);
    }
}
