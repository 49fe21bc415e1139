/*
 * Changes a device's recording flag or enabled state through the configuration service of its base
 * class. Each change is validated, saved and read back, and the method throws when validation
 * fails or the stored value differs from the requested one.
 */
namespace GarlaLio.Options.SiteDesigner.Services
{
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.Administration;
    using System;
    using VideoOS.ConfigurationAPI;
    using VideoOS.Platform;

    /// <inheritdoc />
    /// <summary>
    /// This DeviceConfigurationService class is implementing ConfigurationService base class.
    /// </summary>
    internal class DeviceConfigurationService : BaseConfigurationService
    {
        /// <inheritdoc/>
        public DeviceConfigurationService(ServerId siteId)
            : base(siteId)
        {
        }

        public void SetRecordingEnabled(ConfigurationItem deviceItem, bool value)
        {
            // bool.ToString() sends the property as "True" or "False".
            SetDeviceProperty(deviceItem, DeviceProperties.RecordingEnabled, value.ToString());
        }

        public void SetEnabledProperty(ConfigurationItem deviceItem, bool newValue)
        {
            // Only a real change reaches the server; asking for the current value makes no call
            // and only writes a log entry.
            if (deviceItem.EnableProperty.Enabled != newValue)
            {
                deviceItem.EnableProperty.Enabled = newValue;

                var validationResult = ConfigurationService.ValidateItem(deviceItem);

                // A failed validation is thrown; the local item still holds the new value.
                if (validationResult.ValidatedOk)
                {
                    // Replacing the local reference with the returned item makes the check below
                    // read the server's saved state instead of the value just set locally.
                    deviceItem = ConfigurationService.SetItem(deviceItem).ResultItem;

                    if (deviceItem == null || !deviceItem.EnableProperty.Enabled.Equals(newValue))
                    {
                        throw new Exception($"{nameof(deviceItem.EnableProperty.Enabled)} property could not be set");
                    }
                }
                else
                {
                    throw new Exception($"{nameof(deviceItem.EnableProperty.Enabled)} property could not be set: {validationResult}");
                }
            }
            else
            {
                Log.Error("New value is the same as old value");
            }
        }

        private void SetDeviceProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            // A missing key is not ignored here: it reaches the final else and throws.
            var prop = ConfigApiUtilityService.GetProperty(configItem, propertyKey);
            if (prop != null)
            {
                // The value is written into the caller's item before validation, so it remains
                // changed if a later step throws.
                prop.Value = newValue;
                var validationResult = ConfigurationService.ValidateItem(configItem);

                if (validationResult.ValidatedOk)
                {
                    configItem = ConfigurationService.SetItem(configItem).ResultItem;
                    prop = ConfigApiUtilityService.GetProperty(configItem, propertyKey);

                    if (prop.Value != newValue)
                    {
                        throw new Exception($"{propertyKey} could not be set");
                    }
                }
                else
                {
                    throw new Exception($"{propertyKey} could not be set: {validationResult}");
                }
            }
            else
            {
                throw new Exception($"Property with key {propertyKey} could not be found");
            }
        }
    }
}
