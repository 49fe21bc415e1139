/*
 * Writes single properties and the enabled state of a device configuration item back to the
 * server. Each public setter turns its value into text and passes it to SetDeviceProperty. That
 * method finds the property by key through the utility service, changes it on the item, validates
 * the item through the inherited ConfigurationService, saves it and then checks the saved result.
 * SetEnabledProperty follows the same validate-then-save order for the enable flag. Any failed
 * step throws ConfigApiClientConfigurationException.
 */
using Telvonex.OptimizerCommon.Administration;
using VideoOS.Platform;
using VideoOS.ConfigurationAPI;

namespace GarlaLio.Options.SiteDesigner.Services.Private
{
    internal class DeviceConfigurationService : BaseConfigurationService, IDeviceConfigurationService
    {
        private readonly IConfigApiUtilityService configApiUtilityService;

        public DeviceConfigurationService(ServerId siteId) : base(siteId)
        {
            // The first time any utility service is constructed, it creates its shared static
            // client from the master site's host name and port.
            configApiUtilityService = new ConfigApiUtilityService();
        }

        public void SetCoverageFOV(ConfigurationItem deviceItem, string value)
        {
            SetDeviceProperty(deviceItem, DeviceProperties.CoverageFieldOfView, value.ToString());
        }
        public void SetCoverageDepth(ConfigurationItem deviceItem, string value)
        {
            SetDeviceProperty(deviceItem, DeviceProperties.CoverageDepth, value.ToString());
        }
        public void SetCoverageDirection(ConfigurationItem deviceItem, string value)
        {
            SetDeviceProperty(deviceItem, DeviceProperties.CoverageDirection, value.ToString());
        }
        public void SetRecordingEnabled(ConfigurationItem deviceItem, bool value)
        {
            // bool.ToString gives "True" or "False", and that exact text is compared against the
            // saved value.
            SetDeviceProperty(deviceItem, DeviceProperties.RecordingEnabled, value.ToString());
        }

        /// <remarks>
        /// This will set the property on db level when called.
        /// </remarks>
        /// <exception cref="ConfigApiClientConfigurationException"/>
        public void SetEnabledProperty(ConfigurationItem deviceItem, bool newValue)
        {
            // When the flag already matches, nothing is validated or saved.
            if (deviceItem.EnableProperty.Enabled != newValue)
            {
                // The item is changed in place before validation, so the caller's item holds the
                // new flag even if validation fails.
                deviceItem.EnableProperty.Enabled = newValue;
                var validateResult = ConfigurationService.ValidateItem(deviceItem);
                if (validateResult.ValidatedOk)
                {
                    // Only the local parameter is replaced by the saved result; the caller keeps
                    // the item that was changed before saving.
                    deviceItem = ConfigurationService.SetItem(deviceItem).ResultItem;

                    if (deviceItem == null || deviceItem.EnableProperty.Enabled != newValue)
                    {
                        throw new ConfigApiClientConfigurationException($"Enabled property could not be set");
                    }
                }
                else
                {
                    throw new ConfigApiClientConfigurationException($"Enabled property could not be validated: {validateResult}");
                }
            }
            else
            {
                // No need to set the current value.
            }
        }

        private void SetDeviceProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            // The lookup matches keys exactly and takes the first match, so a missing key throws
            // below without touching the server.
            if (configApiUtilityService.TryGetProperty(configItem, propertyKey, out Property property))
            {
                property.Value = newValue;
                var validateResult = ConfigurationService.ValidateItem(configItem);
                if (validateResult.ValidatedOk)
                {
                    ConfigurationItem resultItem = ConfigurationService.SetItem(configItem).ResultItem;
                    // This throws only when the saved item still has the key and its value
                    // differs. A saved item without the key passes the check.
                    if (configApiUtilityService.TryGetProperty(resultItem, propertyKey, out property) && property.Value != newValue)
                    {
                        throw new ConfigApiClientConfigurationException($"{propertyKey} could not be set");
                    }
                }
                else
                {
                    throw new ConfigApiClientConfigurationException($"{propertyKey} could not be validated: {validateResult}");
                }
            }
            else
            {
                throw new ConfigApiClientConfigurationException($"Property with key {propertyKey} could not be found");
            }
        }
    }
}
